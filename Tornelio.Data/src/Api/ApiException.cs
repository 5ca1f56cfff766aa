/*
 * Protobuf-serializable message and stack trace of an exception, copied from a live exception or
 * filled in by deserialization.
 */
using System;
using ProtoBuf;

namespace Tornelio.Api
{
	[ProtoContract]
	public class ApiException
	{
		[ProtoMember(1)]
		public String Message { get; set; }
		
		[ProtoMember(2)]
		public String Stacktrace { get; set; }

		public ApiException()
		{
		}

		public ApiException(Exception ex) 
		{
			this.Message = ex.Message;
			this.Stacktrace = ex.StackTrace;
		}
	}
}
