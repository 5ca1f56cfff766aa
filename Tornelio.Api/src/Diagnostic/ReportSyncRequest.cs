using ProtoBuf;

namespace Tornelio.Api.Diagnostic
{
	[ProtoContract]
	public class ReportSyncRequest
	{
		[ProtoMember(1)]
		public string UserToken { get; set; }

	}
}
