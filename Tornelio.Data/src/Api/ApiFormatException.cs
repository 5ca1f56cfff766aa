/*
 * Exception type with an empty message that can wrap an inner cause.
 */
using System;

namespace Tornelio.Api
{
	public class ApiFormatException: Exception
	{
		public ApiFormatException():base()
		{
		}

		public ApiFormatException(Exception ex):base(string.Empty, ex)
		{
		}
	}
}
