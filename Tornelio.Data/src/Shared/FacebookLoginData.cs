/*
 * Holds a social-login access token and its UTC expiry time.
 */
using System;

namespace Tornelio.Shared
{
	public class FacebookLoginData
	{
		public string AccessToken { get; set; }
		public DateTime TokenExpirationUTC { get; set; }
	}
}
