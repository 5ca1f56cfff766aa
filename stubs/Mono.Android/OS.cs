// Stands in for Mono.Android's Android.OS, Android.Runtime and the framework's own Android.Resource:
// bundles, parcels, and the one UI thread whose queue Handler, Looper and RunOnUiThread post to.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Android
{
	public sealed class Resource
	{
		public sealed class Id
		{
			public const int Home = 16908332;
		}

		public sealed class Attribute
		{
			public const int AlertDialogIcon = 16843605;
		}
	}
}

namespace Android.Runtime
{
	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class PreserveAttribute : System.Attribute
	{
		public bool AllMembers;
		public bool Conditional;
	}

	public static class ResourceIdManager
	{
		public static void UpdateIdValues()
		{
		}
	}
}

namespace Android.OS
{
	public enum ParcelableWriteFlags
	{
		None = 0,
		ReturnValue = 1
	}

	public interface IBinder
	{
	}

	public interface IParcelable
	{
		int DescribeContents();
		void WriteToParcel(Parcel dest, ParcelableWriteFlags flags);
	}

	public interface IParcelableCreator
	{
		Java.Lang.Object CreateFromParcel(Parcel source);
		Java.Lang.Object[] NewArray(int size);
	}

	/// <summary>Values written in order and read back in the same order.</summary>
	public sealed class Parcel : Java.Lang.Object
	{
		readonly Queue<object> _Values = new Queue<object>();

		public void WriteInt(int value) { _Values.Enqueue(value); }
		public void WriteString(string value) { _Values.Enqueue(value); }
		public int ReadInt() { return (int)_Values.Dequeue(); }
		public string ReadString() { return (string)_Values.Dequeue(); }
	}

	public static class Build
	{
		public static string Model
		{
			get { return System.Environment.GetEnvironmentVariable("DEVICE_MODEL") ?? "generic"; }
		}
	}

	/// <summary>Typed values by key; parcelables are kept as the objects themselves.</summary>
	public sealed class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, object> _Values = new Dictionary<string, object>();

		internal IEnumerable<string> Keys { get { return _Values.Keys; } }

		T Value<T>(string key, T defaultValue)
		{
			object value;
			return _Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}

		internal void Put(string key, object value) { _Values[key] = value; }
		public void PutString(string key, string value) { _Values[key] = value; }
		public void PutInt(string key, int value) { _Values[key] = value; }
		public void PutIntArray(string key, int[] value) { _Values[key] = value; }
		public void PutBoolean(string key, bool value) { _Values[key] = value; }
		public void PutLong(string key, long value) { _Values[key] = value; }
		public void PutParcelable(string key, IParcelable value) { _Values[key] = value; }
		public string GetString(string key) { return Value<string>(key, null); }
		public string GetString(string key, string defaultValue) { return Value(key, defaultValue); }
		public int GetInt(string key) { return Value(key, 0); }
		public int GetInt(string key, int defaultValue) { return Value(key, defaultValue); }
		public int[] GetIntArray(string key) { return Value<int[]>(key, null); }
		public bool GetBoolean(string key) { return Value(key, false); }
		public long GetLong(string key, long defaultValue) { return Value(key, defaultValue); }
		public Java.Lang.Object GetParcelable(string key) { return Value<Java.Lang.Object>(key, null); }
		public bool ContainsKey(string key) { return _Values.ContainsKey(key); }

		public Java.Lang.Object Get(string key)
		{
			object value;
			if (!_Values.TryGetValue(key, out value))
				return null;
			if (value is string)
				return (string)value;
			if (value is int)
				return (int)value;
			if (value is bool)
				return new Java.Lang.Boolean((bool)value);
			return value as Java.Lang.Object;
		}
	}

	/// <summary>A thread's message queue. The main looper's queue is run by the UI thread.</summary>
	public sealed class Looper : Java.Lang.Object
	{
		internal static readonly Looper Main = new Looper();

		readonly BlockingCollection<Action> _Queue = new BlockingCollection<Action>();
		int _Pending;
		internal Thread Thread { get; private set; }

		internal bool IsCurrentThread
		{
			get { return Thread == Thread.CurrentThread; }
		}

		/// <summary>Nothing is queued or running.</summary>
		internal bool Idle
		{
			get { return Volatile.Read(ref _Pending) == 0; }
		}

		internal void Post(Action action)
		{
			Interlocked.Increment(ref _Pending);
			_Queue.Add(action);
		}

		/// <summary>Makes the calling thread this looper's thread and runs its queue until Quit; what is posted
		/// through the thread's SynchronizationContext (BackgroundWorker's completions) comes back to it, as on Android.</summary>
		internal void Loop()
		{
			Thread = Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext(new LooperContext(this));
			foreach (Action action in _Queue.GetConsumingEnumerable())
				Run(action);
		}

		/// <summary>Runs what is queued now on the calling thread, which becomes this looper's thread.</summary>
		internal int RunPending()
		{
			Thread = Thread.CurrentThread;
			int count = 0;
			Action action;
			while (_Queue.TryTake(out action))
			{
				Run(action);
				count++;
			}
			return count;
		}

		/// <summary>An uncaught exception is printed as the crash it would be; the queue goes on.</summary>
		void Run(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				StandIn.Device.Log("[crash] " + e);
			}
			finally
			{
				Interlocked.Decrement(ref _Pending);
			}
		}

		internal void Quit()
		{
			_Queue.CompleteAdding();
		}
	}

	/// <summary>Posts to its looper's queue.</summary>
	internal sealed class LooperContext : SynchronizationContext
	{
		readonly Looper _Looper;

		internal LooperContext(Looper looper)
		{
			_Looper = looper;
		}

		public override void Post(SendOrPostCallback d, object state)
		{
			_Looper.Post(() => d(state));
		}

		public override SynchronizationContext CreateCopy()
		{
			return this;
		}
	}

	public class Handler : Java.Lang.Object
	{
		readonly Looper _Looper;

		public Handler(Looper looper)
		{
			_Looper = looper;
		}

		public bool Post(Action action)
		{
			_Looper.Post(action);
			return true;
		}
	}
}
