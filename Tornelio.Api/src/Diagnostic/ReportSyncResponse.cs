using ProtoBuf;

namespace Tornelio.Api.Diagnostic
{
	[ProtoContract]
	public class ReportSyncResponse
	{
		[ProtoMember(1)]
		public bool ShouldReport { get; set; }

		[ProtoMember(2)]
		public string AccessToken { get; set; }
		
	}
}
