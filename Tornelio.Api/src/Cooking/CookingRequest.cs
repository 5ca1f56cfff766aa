/*
 * Protobuf-net contracts for starting or resuming a cooking session. CookingRequest carries items,
 * start time and device details, while both response types return session data using the same
 * CookingRequestItem. Constructors start every Items list empty.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Tornelio.Api.Cooking
{
	[ProtoContract]
	public class CookingRequest
	{
		[ProtoMember(1)]
		public string UserToken { get; set; }
		[ProtoMember(2)]
		public List<CookingRequestItem> Items { get; set; }
		[ProtoMember(3)]
		public DateTime StartedUTC { get; set; }
		[ProtoMember(4)]
		public CookingDeviceType DeviceType { get; set; }
		[ProtoMember(5)]
		public string DeviceIdentifier { get; set; }

		public CookingRequest()
		{
			this.Items = new List<CookingRequestItem>();
		}
	}

	[ProtoContract]
	public class CookingResponse
	{
		[ProtoMember(1)]
		public bool Success { get; set; }
		[ProtoMember(2)]
		public int SessionId { get; set; }
		[ProtoMember(3)]
		public List<CookingRequestItem> Items { get; set; }
		[ProtoMember(4)]
		public DateTime? SessionStartedUTC { get; set; }

		public CookingResponse()
		{
			this.Items = new List<CookingRequestItem>();
		}
	}

	[ProtoContract]
	public class CookingSessionResponse
	{
		[ProtoMember(1)]
		public int? SessionId { get; set; }
		[ProtoMember(2)]
		public List<CookingRequestItem> Items { get; set; }
		[ProtoMember(3)]
		public byte[] TimerData { get; set; }
		/// <summary>
		/// Tag 4 is not used in this class, so tags need not run in order. Changing an existing tag
		/// number would stop messages written with the old number from being read.
		/// </summary>
		[ProtoMember(5)]
		public DateTime? SessionStartedUTC { get; set; }

		public CookingSessionResponse()
		{
			this.Items = new List<CookingRequestItem>();
		}
	}
}
