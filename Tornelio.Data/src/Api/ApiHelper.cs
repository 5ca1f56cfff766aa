/*
 * Sends a protobuf-encoded request as an HTTPS POST to /api/v{version}/{api}/{method} on the given
 * host and decodes the reply as T. Failures come out as ApiFormatException. The one exception is a
 * 500 response whose body decodes as ApiException, which becomes RemoteApiException carrying the
 * server's message and stack trace.
 */
using System;
using System.IO;
using System.Net;

namespace Tornelio.Api
{
	public static class ApiHelper
	{
		public static string Domain
		{
			get;
			set;
		}
		
		public static T Execute<T>(string domain, string api, string method, int version, object request)
		{
			ApiSerializer serializer = new ApiSerializer();
			
			try
			{
				HttpWebRequest req = (HttpWebRequest)WebRequest.Create(string.Format("https://{0}/api/v{1}/{2}/{3}", domain, version, api, method));
				req.Method = "POST";
				req.ContentType = "application/x-protobuf";
				
				using(MemoryStream ms = new MemoryStream())
				{
					serializer.Serialize(ms, request);

					//Ugly, but must set the content length and either return the stream object or write right here.
					byte[] b = ms.ToArray();
					ms.Dispose();
					req.ContentLength = b.Length;
	
					using(Stream s = req.GetRequestStream())
					{
						s.Write(b, 0, b.Length);
					}
				}
	
				using(HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
				{
					// Any other status that did not raise a WebException, or a body that fails to
					// decode, throws here. The outer catch(Exception) then wraps that in a second
					// ApiFormatException.
					if(resp.StatusCode == HttpStatusCode.OK)
					{
						try
						{
							return serializer.Deserialize<T>(resp.GetResponseStream());
						}
						catch
						{
							throw new ApiFormatException();
						}
					}
					else
					{
						throw new ApiFormatException();
					}
				}
			}
			catch(WebException webex)
			{
				try
				{
					HttpWebResponse respEx = webex.Response as HttpWebResponse;
					
					// Only a 500 response is read as a serialized ApiException. A body that fails
					// to decode is ignored and the code falls through to ApiFormatException.
					if(respEx != null && respEx.StatusCode == HttpStatusCode.InternalServerError)
					{	
						ApiException apiEx = null;
						
						try
						{
							apiEx = serializer.Deserialize<ApiException>(respEx.GetResponseStream());
						}
						catch
						{
						}
						
						if(apiEx != null)
							throw new RemoteApiException(apiEx);
					}
					
					throw new ApiFormatException(webex);
				}
				catch(RemoteApiException rae)
				{
					throw rae;
				}
				catch
				{
					throw new ApiFormatException(webex);
				}
				finally
				{
					// Runs on every path out of the WebException handler, so the error response is
					// always closed.
					if(webex.Response != null)
						webex.Response.Close();
				}
			}
			catch(Exception e)
			{
				throw new ApiFormatException(e);
			}
		}
	}
}
