/*
 * A titled timer with an end time that can be passed in Android parcels. Remaining,
 * TimeSinceExpiration and Expired are worked out from EndTime against the clock on each read, so
 * they change over time without any update. Identity is the Id that Create takes from a static
 * counter; Equals and GetHashCode use only that Id, so collections still find a timer after its
 * end time changes. A parcel holds Id, Title and EndTime as a round-trip string, and the exported
 * CREATOR reads them back in the same order.
 */
using System;
using Android.OS;
using Android.Runtime;
using Java.Lang;

namespace Tornelio.Timers
{
	[Preserve(AllMembers=true)]
	[Serializable]
	public class CookingTimer : Java.Lang.Object, IParcelable
	{
		/// <summary>
		/// Shared by all timers in the process; Create increments it first, so the first id handed
		/// out is 1.
		/// </summary>
		private static int _NextId = 0;

		public int Id { get; set; }
		public string Title { get; set; }
		public string EndTimeString { get; set; }
		public DateTime EndTime { get; set; }

		public int describeContents()
		{
			return 0;
		}

		public TimeSpan Remaining
		{
			get
			{
				return EndTime - DateTime.Now;
			}
		}

		public TimeSpan TimeSinceExpiration
		{
			get
			{
				return DateTime.Now - EndTime;
			}
		}

		public bool Expired
		{
			// A timer counts as expired at exactly zero remaining time as well.
			get { return Remaining.TotalMilliseconds <= 0; }
		}

		/// <summary>
		/// Leaves Id at 0; a parameterless constructor is also required by the new() constraint on
		/// GenericParcelableCreator.
		/// </summary>
		public CookingTimer()
		{
		}

		public static CookingTimer Create()
		{
			_NextId++;
			var timer = new CookingTimer();
			timer.Id = _NextId;
			return timer;
		}

		public override bool Equals(object obj)
		{
			if (obj is CookingTimer)
			{
				return Id.Equals(((CookingTimer)obj).Id);
			}
			return false;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}


		// Android Parcelable
		[Java.Interop.ExportField("CREATOR")]
		public static GenericParcelableCreator<CookingTimer> GetCreator()
		{
			return _creator;
		}
		/// <summary>
		/// Exported as the Java CREATOR field that Android looks up to rebuild CookingTimer objects
		/// from a parcel.
		/// </summary>
		private static readonly GenericParcelableCreator<CookingTimer> _creator = new GenericParcelableCreator<CookingTimer>((parcel) => new CookingTimer(parcel));

		public CookingTimer(Android.OS.Parcel parcel)
		{
			Id = parcel.ReadInt();
			Title = parcel.ReadString();
			EndTimeString = parcel.ReadString();
			// Parses the "o" round-trip text written by WriteToParcel, which keeps the DateTime
			// kind.
			EndTime = DateTime.Parse(EndTimeString);
		}

		public int DescribeContents()
		{
			return 0;
		}

		public void WriteToParcel(Android.OS.Parcel dest, ParcelableWriteFlags flags)
		{
			dest.WriteInt(Id);
			dest.WriteString(Title);
			// EndTimeString is refreshed only here and when reading a parcel, so at other times it
			// may not match EndTime.
			EndTimeString = EndTime.ToString("o");
			dest.WriteString(EndTimeString);
		}
	}

	/// <summary>
	/// CreateFromParcel hands the parcel to the given function, and NewArray returns a typed array
	/// of nulls of the requested size.
	/// </summary>
	public sealed class GenericParcelableCreator<T> : Java.Lang.Object, IParcelableCreator where T : Java.Lang.Object, new()
	{
		private readonly Func<Android.OS.Parcel, T> _createFunc;

		public GenericParcelableCreator(Func<Android.OS.Parcel, T> createFromParcelFunc)
		{
			_createFunc = createFromParcelFunc;
		}

		public Java.Lang.Object CreateFromParcel(Android.OS.Parcel source)
		{
			return _createFunc(source);
		}

		public Java.Lang.Object[] NewArray(int size)
		{
			var array = new T[size];
			return array;
		}
	}
}
