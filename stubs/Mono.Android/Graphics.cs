// Stands in for Mono.Android's Android.Graphics (+ .Drawables), Android.Media, Android.Text, Android.Util and
// Android.Webkit: colors, bitmaps read from real image files, placeholder drawables, sounds and alarms that are
// printed, text helpers, logging and month arithmetic.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using StandIn;

namespace Android.Graphics
{
	public struct Color
	{
		readonly int _Argb;

		public Color(int argb)
		{
			_Argb = argb;
		}

		public static Color Argb(int alpha, int red, int green, int blue) { return new Color(alpha << 24 | red << 16 | green << 8 | blue); }
		public static Color Rgb(int red, int green, int blue) { return Argb(255, red, green, blue); }
		public static Color Black { get { return Rgb(0, 0, 0); } }
		public static Color White { get { return Rgb(255, 255, 255); } }
		public static Color LightGray { get { return Rgb(211, 211, 211); } }
		public static Color Transparent { get { return new Color(0); } }

		public static implicit operator int(Color color)
		{
			return color._Argb;
		}

		public override string ToString()
		{
			return "#" + _Argb.ToString("x8");
		}
	}

	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2
	}

	public sealed class Typeface : Java.Lang.Object
	{
		public static Typeface Serif { get; } = new Typeface();
	}

	public sealed class Rect : Java.Lang.Object
	{
	}

	/// <summary>Only rotations are asked of it.</summary>
	public sealed class Matrix : Java.Lang.Object
	{
		internal float Degrees;

		public bool PostRotate(float degrees)
		{
			Degrees = (Degrees + degrees) % 360;
			return true;
		}
	}

	/// <summary>An image file's bytes and size (read from its PNG or JPEG header).</summary>
	public sealed class Bitmap : Java.Lang.Object
	{
		internal readonly byte[] Data;

		internal Bitmap(byte[] data, int width, int height)
		{
			Data = data;
			Width = width;
			Height = height;
		}

		public int Width { get; private set; }
		public int Height { get; private set; }
		public bool IsRecycled { get; private set; }
		public void Recycle() { IsRecycled = true; }

		/// <summary>Writes the image out as it was read (there is no encoder on this device).</summary>
		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			stream.Write(Data, 0, Data.Length);
			return true;
		}

		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
		{
			bool turned = m != null && (Math.Abs(m.Degrees) == 90 || Math.Abs(m.Degrees) == 270);
			return new Bitmap(source.Data, turned ? height : width, turned ? width : height);
		}

		public enum CompressFormat
		{
			Jpeg = 0,
			Png = 1
		}
	}

	public static class BitmapFactory
	{
		public static Bitmap DecodeStream(Stream @is, Rect outPadding, Options opts)
		{
			var buffer = new MemoryStream();
			@is.CopyTo(buffer);
			byte[] data = buffer.ToArray();
			int width, height;
			if (!ReadSize(data, out width, out height))
				return null;
			int sample = opts != null && opts.InSampleSize > 1 ? opts.InSampleSize : 1;
			if (opts != null)
			{
				opts.OutWidth = width / sample;
				opts.OutHeight = height / sample;
				if (opts.InJustDecodeBounds)
					return null;
			}
			return new Bitmap(data, width / sample, height / sample);
		}

		internal static bool ReadSize(byte[] d, out int width, out int height)
		{
			width = height = 0;
			if (d.Length > 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				width = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
				height = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
				return true;
			}
			if (d.Length < 4 || d[0] != 0xff || d[1] != 0xd8)
				return false;
			for (int i = 2; i + 9 < d.Length; i += 2 + (d[i + 2] << 8 | d[i + 3]))
			{
				while (d[i] == 0xff && d[i + 1] == 0xff)
					i++;
				byte marker = d[i + 1];
				if (marker >= 0xc0 && marker <= 0xcf && marker != 0xc4 && marker != 0xc8 && marker != 0xcc)
				{
					height = d[i + 5] << 8 | d[i + 6];
					width = d[i + 7] << 8 | d[i + 8];
					return true;
				}
			}
			return false;
		}

		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; }
			public bool InPurgeable { get; set; }
			public bool InInputShareable { get; set; }
			public int OutWidth { get; internal set; }
			public int OutHeight { get; internal set; }
		}
	}
}

namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
		/// <summary>The name of the app's drawable resource it was read from, shown on the screen.</summary>
		internal string Name;
		public virtual int IntrinsicWidth { get { return -1; } }
		public virtual int IntrinsicHeight { get { return -1; } }

		/// <summary>The image file at the path, or null when it is not there or not an image.</summary>
		public static Drawable CreateFromPath(string pathName)
		{
			if (!File.Exists(pathName))
				return null;
			using (Stream stream = File.OpenRead(pathName))
			{
				Bitmap bitmap = BitmapFactory.DecodeStream(stream, null, null);
				return bitmap == null ? null : new BitmapDrawable(bitmap);
			}
		}
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable() { }
		internal BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }

		public Bitmap Bitmap { get; private set; }
		public override int IntrinsicWidth { get { return Bitmap == null ? -1 : Bitmap.Width; } }
		public override int IntrinsicHeight { get { return Bitmap == null ? -1 : Bitmap.Height; } }
	}

	public class ColorDrawable : Drawable
	{
		internal readonly Color Color;

		public ColorDrawable(Color color)
		{
			Color = color;
		}
	}

	public class AnimationDrawable : Drawable
	{
		internal bool Running;

		public void Start() { Running = true; }
	}
}

namespace Android.Media
{
	public enum Stream
	{
		Music = 3,
		Notification = 5
	}

	public enum Orientation
	{
		Undefined = 0,
		Normal = 1,
		Rotate180 = 3,
		Rotate90 = 6,
		Rotate270 = 8
	}

	/// <summary>Loads the app's raw sounds by id and prints what it plays and stops.</summary>
	public class SoundPool : Java.Lang.Object
	{
		readonly Dictionary<int, string> _Sounds = new Dictionary<int, string>();
		int _Streams;

		public SoundPool(int maxStreams, Stream streamType, int srcQuality)
		{
		}

		public int Load(Context context, int resId, int priority)
		{
			_Sounds[_Sounds.Count + 1] = Res.Name(resId).Item2;
			return _Sounds.Count;
		}

		public int Play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate)
		{
			string sound;
			if (!_Sounds.TryGetValue(soundID, out sound))
				return 0;
			Device.Log("[sound] " + sound + (loop < 0 ? " (looping)" : "") + " at volume " + leftVolume);
			return ++_Streams;
		}

		public void Stop(int streamID)
		{
			if (streamID > 0)
				Device.Log("[sound] stopped");
		}

		public void Release()
		{
			_Sounds.Clear();
		}
	}

	public class MediaPlayer : Java.Lang.Object
	{
		readonly string _Sound;
		float _Volume = 1;

		MediaPlayer(string sound)
		{
			_Sound = sound;
		}

		public static MediaPlayer Create(Context context, int resid)
		{
			return new MediaPlayer(Res.Name(resid).Item2);
		}

		public bool Looping { get; set; }
		public void SetVolume(float leftVolume, float rightVolume) { _Volume = leftVolume; }
		public void Start() { Device.Log("[sound] " + _Sound + (Looping ? " (looping)" : "") + " at volume " + _Volume); }
		public void Stop() { Device.Log("[sound] " + _Sound + " stopped"); }
		public void Release() { }
	}

	/// <summary>This device reads no EXIF tags: every tag answers its default.</summary>
	public class ExifInterface : Java.Lang.Object
	{
		public const string TagOrientation = "Orientation";

		public ExifInterface(string filename)
		{
			if (!File.Exists(filename))
				throw new FileNotFoundException(filename);
		}

		public int GetAttributeInt(string tag, int defaultValue)
		{
			return defaultValue;
		}
	}
}

namespace Android.Text
{
	[Flags]
	public enum InputTypes
	{
		ClassText = 1,
		TextFlagNoSuggestions = 524288
	}

	public interface ISpanned : Java.Lang.ICharSequence
	{
	}

	public interface IInputFilter
	{
		Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
	}

	/// <summary>Text whose markup has been taken out.</summary>
	internal sealed class Spanned : Java.Lang.Object, ISpanned
	{
		readonly string _Text;

		internal Spanned(string text)
		{
			_Text = text;
		}

		public char CharAt(int index) { return _Text[index]; }
		public override string ToString() { return _Text; }
	}

	public static class Html
	{
		public static ISpanned FromHtml(string source)
		{
			return new Spanned(WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(source, "<br */?>", "\n"), "<[^>]*>", "")));
		}
	}

	public static class TextUtils
	{
		public enum TruncateAt
		{
			Start = 0,
			Middle = 1,
			End = 2
		}
	}
}

namespace Android.Text.Method
{
	// The app imports this namespace but uses nothing from it.
	internal static class Nothing
	{
	}
}

namespace Android.Util
{
	public enum ComplexUnitType
	{
		Px = 0,
		Dip = 1,
		Sp = 2
	}

	public interface IAttributeSet
	{
	}

	/// <summary>A phone's screen: 720 pixels wide at twice the base density.</summary>
	public sealed class DisplayMetrics : Java.Lang.Object
	{
		public float Density { get { return 2f; } }
		public int WidthPixels { get { return 720; } }
	}

	/// <summary>Log lines go to the standard error stream, away from what the screen shows.</summary>
	public static class Log
	{
		public static int Debug(string tag, string msg)
		{
			Console.Error.WriteLine("D/" + tag + ": " + msg);
			return 0;
		}
	}

	/// <summary>The days of a month laid out in weeks of seven (rows from 0, columns from the week's first day).</summary>
	public class MonthDisplayHelper : Java.Lang.Object
	{
		readonly int _Offset, _DaysInMonth, _DaysInPreviousMonth;

		public MonthDisplayHelper(int year, int month, int weekStartDay = 1)
		{
			var first = new DateTime(year, month + 1, 1);
			_Offset = ((int)first.DayOfWeek + 1 - weekStartDay + 7) % 7;
			_DaysInMonth = DateTime.DaysInMonth(year, month + 1);
			DateTime previous = first.AddMonths(-1);
			_DaysInPreviousMonth = DateTime.DaysInMonth(previous.Year, previous.Month);
		}

		public int GetDayAt(int row, int column)
		{
			if (row == 0 && column < _Offset)
				return _DaysInPreviousMonth + column - _Offset + 1;
			int day = 7 * row + column - _Offset + 1;
			return day > _DaysInMonth ? day - _DaysInMonth : day;
		}

		public int[] GetDigitsForRow(int row)
		{
			var days = new int[7];
			for (int column = 0; column < 7; column++)
				days[column] = GetDayAt(row, column);
			return days;
		}

		public bool IsWithinCurrentMonth(int row, int column)
		{
			if (row < 0 || column < 0 || row > 5 || column > 6 || (row == 0 && column < _Offset))
				return false;
			return 7 * row + column - _Offset + 1 <= _DaysInMonth;
		}
	}
}

namespace Android.Webkit
{
	public class WebView : View
	{
		public WebView(Context context) : base(context) { }
		public WebView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

		internal string Url;

		public void LoadUrl(string url)
		{
			Url = url;
		}
	}
}
