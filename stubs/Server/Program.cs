// Replaces the app's servers at www.recipesync.example: the SOAP services, the protobuf API and the
// files they hand out (recipe images, the parser package, share pages, sync-log uploads), keeping
// each account's data in the data folder named on the command line. It listens on 127.0.0.1 and is
// also the device's HTTP proxy: a CONNECT is answered by TLS under a self-signed certificate for
// www.recipesync.example, made with openssl in the data folder on first start.
//
//     mono Server.exe [--port N] DATA-FOLDER
//
// With no port, or 0, it takes a free one. Its first line says the proxy address to use.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Tornelio.Shared.Services.Sync;

namespace Tornelio.Server
{
	public class Response
	{
		public int Status = 200;
		public string Type = "text/plain; charset=utf-8";
		public byte[] Body = new byte[0];
	}

	public static class Program
	{
		public const string Host = "www.recipesync.example";
		public const string Base = "https://" + Host;
		const string Password = "tornelio";
		static X509Certificate2 Certificate;

		public static int Main(string[] args)
		{
			int port = 0;
			string data = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--port" && i + 1 < args.Length)
					port = int.Parse(args[++i]);
				else
					data = args[i];
			}
			if (data == null)
			{
				Console.Error.WriteLine("usage: mono Server.exe [--port N] DATA-FOLDER");
				return 2;
			}
			Directory.CreateDirectory(data);
			Certificate = MakeCertificate(data);
			Store.Load(data);
			Api.Load(data);

			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("http_proxy=http://127.0.0.1:{0}", ((IPEndPoint)listener.LocalEndpoint).Port);
			Console.WriteLine("certificate: {0}", Path.GetFullPath(Path.Combine(data, Host + ".pem")));
			while (true)
			{
				var client = listener.AcceptTcpClient();
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		}

		/// <summary>The certificate for the host, made on first start (PKCS#12 with the legacy PBE that Mono reads).</summary>
		static X509Certificate2 MakeCertificate(string data)
		{
			string pem = Path.Combine(data, Host + ".pem"), key = Path.Combine(data, Host + ".key"), p12 = Path.Combine(data, Host + ".p12");
			if (!File.Exists(p12))
			{
				OpenSsl(string.Format("req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN={0} -addext subjectAltName=DNS:{0} -keyout \"{1}\" -out \"{2}\"", Host, key, pem));
				OpenSsl(string.Format("pkcs12 -export -in \"{0}\" -inkey \"{1}\" -out \"{2}\" -passout pass:{3} -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1", pem, key, p12, Password));
			}
			return new X509Certificate2(p12, Password);
		}

		static void OpenSsl(string arguments)
		{
			using (var process = Process.Start(new ProcessStartInfo("openssl", arguments) { UseShellExecute = false, RedirectStandardError = true }))
			{
				string error = process.StandardError.ReadToEnd();
				process.WaitForExit();
				if (process.ExitCode != 0)
					throw new Exception("openssl " + arguments + ": " + error);
			}
		}

		#region HTTP

		static void Serve(TcpClient client)
		{
			using (client)
			{
				try
				{
					Stream stream = client.GetStream();
					while (Serve(ref stream))
					{
					}
				}
				catch (IOException)
				{
				}
				catch (Exception ex)
				{
					Console.WriteLine("connection: " + ex);
				}
			}
		}

		/// <summary>Answers one request; false when the connection is done. After a CONNECT the stream is the TLS one.</summary>
		static bool Serve(ref Stream stream)
		{
			string line = ReadLine(stream);
			if (string.IsNullOrEmpty(line))
				return false;
			string[] parts = line.Split(' ');
			var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			for (string h; !string.IsNullOrEmpty(h = ReadLine(stream));)
				headers[h.Substring(0, h.IndexOf(':')).Trim()] = h.Substring(h.IndexOf(':') + 1).Trim();
			string value;
			if (parts[0] == "CONNECT")
			{
				Write(stream, "HTTP/1.1 200 Connection established\r\n\r\n");
				var tls = new SslStream(stream);
				tls.AuthenticateAsServer(Certificate, false, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
				stream = tls;
				return true;
			}
			if (headers.TryGetValue("Expect", out value) && value.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
				Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
			var body = new MemoryStream();
			if (headers.TryGetValue("Transfer-Encoding", out value) && value.Equals("chunked", StringComparison.OrdinalIgnoreCase))
			{
				for (int n; (n = Convert.ToInt32(ReadLine(stream).Split(';')[0].Trim(), 16)) > 0; ReadLine(stream))
					Copy(stream, body, n);
				while (!string.IsNullOrEmpty(ReadLine(stream)))
				{
				}
			}
			else if (headers.TryGetValue("Content-Length", out value))
			{
				Copy(stream, body, int.Parse(value));
			}

			string path = parts[1].StartsWith("http", StringComparison.OrdinalIgnoreCase) ? new Uri(parts[1]).AbsolutePath : parts[1].Split('?')[0];
			Response response;
			lock (Store.Lock)
				response = Route(parts[0], Uri.UnescapeDataString(path), body.ToArray());
			string reason = response.Status == 200 ? "OK" : response.Status == 404 ? "Not Found" : "Internal Server Error";
			Write(stream, string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\n\r\n", response.Status, reason, response.Type, response.Body.Length));
			stream.Write(response.Body, 0, response.Body.Length);
			stream.Flush();
			return !(headers.TryGetValue("Connection", out value) && value.Equals("close", StringComparison.OrdinalIgnoreCase));
		}

		static string ReadLine(Stream stream)
		{
			var line = new List<byte>();
			for (int b; (b = stream.ReadByte()) != '\n';)
			{
				if (b < 0)
					return line.Count == 0 ? null : Encoding.ASCII.GetString(line.ToArray());
				if (b != '\r')
					line.Add((byte)b);
			}
			return Encoding.ASCII.GetString(line.ToArray());
		}

		static void Copy(Stream from, Stream to, int count)
		{
			var buffer = new byte[8192];
			for (int n; count > 0 && (n = from.Read(buffer, 0, Math.Min(count, buffer.Length))) > 0; count -= n)
				to.Write(buffer, 0, n);
		}

		static void Write(Stream stream, string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}

		#endregion

		static Response Route(string method, string path, byte[] body)
		{
			string[] segments = path.Trim('/').Split('/');
			if (path.StartsWith("/services/"))
				return Soap.Handle(segments.Last(), body);
			if (path.StartsWith("/api/v1/"))
				return Api.Handle(path.Substring("/api/v1/".Length), body);
			if (method == "PUT" && segments.Length == 2 && segments[0] == "synclog" && Api.PutSyncLog(segments[1], body))
				return new Response();
			if (method == "GET" && segments.Length == 2 && segments[0] == "parser" && segments[1] == Path.GetFileName(Api.PackagePath))
				return new Response { Type = "application/octet-stream", Body = File.ReadAllBytes(Api.PackagePath) };

			int id, recipe;
			var account = segments.Length == 3 && int.TryParse(segments[1], out id) ? Store.ById(id) : null;
			if (method == "GET" && account != null && segments[0] == "img")
			{
				string file = Path.Combine(account.Folder, "images", Path.GetFileName(segments[2]));
				if (File.Exists(file))
					return new Response { Type = "image/jpeg", Body = File.ReadAllBytes(file) };
			}
			if (method == "GET" && account != null && segments[0] == "share" && int.TryParse(segments[2], out recipe))
			{
				var row = Operations.Live(account.Recipes, recipe, r => r.Delete);
				if (row != null)
					return new Response { Type = "text/html; charset=utf-8", Body = Encoding.UTF8.GetBytes(SharePage(row.Item)) };
			}
			return new Response { Status = 404, Body = Encoding.UTF8.GetBytes("Not found: " + path) };
		}

		/// <summary>The page a share link shows: the recipe, readable.</summary>
		static string SharePage(RecipeSync r)
		{
			Func<string, string> h = WebUtility.HtmlEncode;
			var page = new StringBuilder();
			page.AppendFormat("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>{0}</title></head><body>\n<h1>{0}</h1>\n", h(r.Title));
			if (!string.IsNullOrEmpty(r.ImageUrl))
				page.AppendFormat("<img src=\"{0}\" alt=\"\">\n", h(r.ImageUrl));
			foreach (var text in new[] { r.Description, r.Yield, r.ActiveTime, r.TotalTime, r.Source }.Where(t => !string.IsNullOrEmpty(t)))
				page.AppendFormat("<p>{0}</p>\n", h(text));
			page.Append("<h2>Ingredients</h2>\n");
			foreach (var g in r.Ingredients.OrderBy(g => g.DisplayOrder))
				page.AppendFormat("<h3>{0}</h3>\n<ul>\n{1}</ul>\n", h(g.Title ?? ""), string.Concat(g.Ingredients.OrderBy(i => i.DisplayOrder).Select(i => "<li>" + h((i.Quantity + " " + i.Text).Trim()) + "</li>\n")));
			page.Append("<h2>Directions</h2>\n");
			foreach (var g in r.Directions.OrderBy(g => g.DisplayOrder))
				page.AppendFormat("<h3>{0}</h3>\n<ol>\n{1}</ol>\n", h(g.Title ?? ""), string.Concat(g.Directions.OrderBy(d => d.DisplayOrder).Select(d => "<li>" + h(d.Text) + "</li>\n")));
			if (!string.IsNullOrEmpty(r.Note))
				page.AppendFormat("<p>{0}</p>\n", h(r.Note));
			return page.Append("</body></html>\n").ToString();
		}
	}
}
