/*
 * Exception whose Details hold the ApiException decoded from a server error response.
 */
using System;
using Tornelio.Api;

namespace Tornelio.Api
{
	public class RemoteApiException: Exception
	{
		public ApiException Details { get; private set; }
		
		public RemoteApiException(ApiException ex): base()
		{
			this.Details = ex;
		}
	}
}
