// Replaces the app's SOAP services at www.recipesync.example/services/*.asmx: reads each envelope
// with XmlSerializer, mapped from the app's own proxy method of the operation just as the proxy
// maps it (SOAP 1.1, document/literal, wrapped, namespace http://api.tornelio.com/), and answers
// with the result of the Operations method of the same name, or with a SOAP fault.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Tornelio.Shared.Services.Email;
using Tornelio.Shared.Services.Error;
using Tornelio.Shared.Services.PrivateServer;
using Tornelio.Shared.Services.Sync;

namespace Tornelio.Server
{
	public static class Soap
	{
		const string Ns = "http://api.tornelio.com/";
		const string Envelope = "http://schemas.xmlsoap.org/soap/envelope/";

		static readonly Dictionary<string, Type> Proxies = new Dictionary<string, Type>
		{
			{ "syncmanager5.asmx", typeof(SyncManager) },
			{ "emailmanager.asmx", typeof(EmailManager) },
			{ "errorreporter.asmx", typeof(ErrorReporter) },
			{ "privateserverlookup5.asmx", typeof(PrivateServerLookup) },
		};

		public static Response Handle(string service, byte[] body)
		{
			try
			{
				using (var reader = XmlReader.Create(new MemoryStream(body)))
				{
					reader.ReadToFollowing("Body", Envelope);
					reader.Read();
					reader.MoveToContent();
					string op = reader.LocalName;
					Type proxy;
					MethodInfo call = Proxies.TryGetValue(service.ToLowerInvariant(), out proxy) ? proxy.GetMethod(op) : null;
					MethodInfo answer = typeof(Operations).GetMethod(op);
					if (call == null || answer == null)
						throw new ArgumentException("Unknown operation " + service + " " + op);

					var importer = new XmlReflectionImporter();
					var parameters = call.GetParameters().Select(p => new XmlReflectionMember { MemberName = p.Name, MemberType = p.ParameterType }).ToArray();
					var result = new[] { new XmlReflectionMember { MemberName = op + "Result", MemberType = call.ReturnType } };
					var serializers = XmlSerializer.FromMappings(new XmlMapping[]
					{
						importer.ImportMembersMapping(op, Ns, parameters, true),
						importer.ImportMembersMapping(op + "Response", Ns, result, true),
					});
					var args = (object[])serializers[0].Deserialize(reader);
					object value = answer.Invoke(null, args);
					return Reply(w => serializers[1].Serialize(w, new[] { value }));
				}
			}
			catch (Exception ex)
			{
				if (ex is TargetInvocationException)
					ex = ex.InnerException;
				Console.WriteLine("soap fault: {0}: {1}", service, ex.Message);
				var response = Reply(w =>
				{
					w.WriteStartElement("soap", "Fault", Envelope);
					w.WriteElementString("faultcode", "soap:Server");
					w.WriteElementString("faultstring", ex.Message);
					w.WriteEndElement();
				});
				response.Status = 500;
				return response;
			}
		}

		static Response Reply(Action<XmlWriter> body)
		{
			var stream = new MemoryStream();
			using (var w = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
			{
				w.WriteStartElement("soap", "Envelope", Envelope);
				w.WriteStartElement("soap", "Body", Envelope);
				body(w);
				w.WriteEndElement();
				w.WriteEndElement();
			}
			return new Response { Type = "text/xml; charset=utf-8", Body = stream.ToArray() };
		}
	}
}
