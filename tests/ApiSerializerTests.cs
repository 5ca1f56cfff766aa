using System.IO;
using Tornelio.Api;
using Tornelio.Api.Shopping;
using Xunit;

namespace Tornelio.Tests
{
	public class ApiSerializerTests
	{
		[Fact]
		public void RequestModelIsWrittenAndReadBackAsApiHelperSendsIt()
		{
			var serializer = new ApiSerializer();
			var request = new GetAislesRequest { UserToken = "token", AisleToken = "aisles-7", Count = 25 };

			using (var ms = new MemoryStream())
			{
				serializer.Serialize(ms, (object)request);
				ms.Position = 0;
				var read = serializer.Deserialize<GetAislesRequest>(ms);

				Assert.Equal("token", read.UserToken);
				Assert.Equal("aisles-7", read.AisleToken);
				Assert.Equal(25, read.Count);
			}
		}

		[Fact]
		public void ServerErrorBodyIsReadAsApiException()
		{
			var serializer = new ApiSerializer();

			using (var ms = new MemoryStream())
			{
				serializer.Serialize(ms, new ApiException { Message = "Invalid token", Stacktrace = "at Server" });
				ms.Position = 0;

				var details = new RemoteApiException(serializer.Deserialize<ApiException>(ms)).Details;
				Assert.Equal("Invalid token", details.Message);
			}
		}
	}
}
