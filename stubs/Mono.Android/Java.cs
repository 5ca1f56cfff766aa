// Stands in for Mono.Android's Java.Lang, Java.Lang.Reflect, Java.Interop and Java.IO: the Java objects the app sees.
using System;
using System.Diagnostics;
using System.Reflection;

namespace Java.Lang
{
	public interface ICharSequence
	{
		char CharAt(int index);
	}

	public class Object : IDisposable
	{
		public Object()
		{
		}

		public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
		{
		}

		public Class Class
		{
			get { return new Class(GetType()); }
		}

		public virtual void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		public static implicit operator Object(string value)
		{
			return value == null ? null : new String(value);
		}

		public static implicit operator Object(int value)
		{
			return new Integer(value);
		}

		public static explicit operator int(Object value)
		{
			return ((Integer)value).Value;
		}

		public static explicit operator string(Object value)
		{
			return value == null ? null : value.ToString();
		}
	}

	public sealed class String : Object, ICharSequence
	{
		readonly string _Value;

		public String(string value)
		{
			_Value = value;
		}

		public char CharAt(int index)
		{
			return _Value[index];
		}

		public override string ToString()
		{
			return _Value;
		}

		public override bool Equals(object obj)
		{
			return obj is String s && s._Value == _Value;
		}

		public override int GetHashCode()
		{
			return _Value.GetHashCode();
		}
	}

	public sealed class Integer : Object, IConvertible
	{
		internal readonly int Value;

		public Integer(int value)
		{
			Value = value;
		}

		public override string ToString()
		{
			return Value.ToString();
		}

		public override bool Equals(object obj)
		{
			return obj is Integer i && i.Value == Value;
		}

		public override int GetHashCode()
		{
			return Value;
		}

		IConvertible C { get { return Value; } }
		public TypeCode GetTypeCode() { return TypeCode.Int32; }
		public bool ToBoolean(IFormatProvider p) { return C.ToBoolean(p); }
		public byte ToByte(IFormatProvider p) { return C.ToByte(p); }
		public char ToChar(IFormatProvider p) { return C.ToChar(p); }
		public DateTime ToDateTime(IFormatProvider p) { return C.ToDateTime(p); }
		public decimal ToDecimal(IFormatProvider p) { return C.ToDecimal(p); }
		public double ToDouble(IFormatProvider p) { return C.ToDouble(p); }
		public short ToInt16(IFormatProvider p) { return C.ToInt16(p); }
		public int ToInt32(IFormatProvider p) { return Value; }
		public long ToInt64(IFormatProvider p) { return Value; }
		public sbyte ToSByte(IFormatProvider p) { return C.ToSByte(p); }
		public float ToSingle(IFormatProvider p) { return Value; }
		public string ToString(IFormatProvider p) { return Value.ToString(p); }
		public object ToType(Type t, IFormatProvider p) { return C.ToType(t, p); }
		public ushort ToUInt16(IFormatProvider p) { return C.ToUInt16(p); }
		public uint ToUInt32(IFormatProvider p) { return C.ToUInt32(p); }
		public ulong ToUInt64(IFormatProvider p) { return C.ToUInt64(p); }
	}

	public sealed class Boolean : Object
	{
		internal readonly bool Value;

		public Boolean(bool value)
		{
			Value = value;
		}

		public override string ToString()
		{
			return Value ? "true" : "false";
		}
	}

	public sealed class Class : Object
	{
		readonly Type _Type;

		internal Class(Type type)
		{
			_Type = type;
		}

		/// <summary>The Java name: the namespace lower-cased, then the type name ("tornelio.SearchActivity").</summary>
		public string Name
		{
			get { return (_Type.Namespace ?? "").ToLowerInvariant() + "." + _Type.Name; }
		}

		public Java.Lang.Reflect.Field GetDeclaredField(string name)
		{
			FieldInfo field = _Type.GetField(name, BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (field == null)
				throw new MissingFieldException(Name, name);
			return new Java.Lang.Reflect.Field(field);
		}
	}

	public static class JavaSystem
	{
		public static long CurrentTimeMillis()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}
	}

	public sealed class Runtime : Object
	{
		public static Runtime GetRuntime()
		{
			return new Runtime();
		}

		public Process Exec(string command)
		{
			var info = new ProcessStartInfo("/bin/sh") { UseShellExecute = false, RedirectStandardOutput = true };
			info.Arguments = "-c \"" + command.Replace("\"", "\\\"") + "\"";
			return new Process(System.Diagnostics.Process.Start(info));
		}
	}

	public sealed class Process : Object
	{
		readonly System.Diagnostics.Process _Process;

		internal Process(System.Diagnostics.Process process)
		{
			_Process = process;
		}

		public System.IO.Stream InputStream
		{
			get { return _Process.StandardOutput.BaseStream; }
		}
	}
}

namespace Java.Lang.Reflect
{
	public sealed class Field : Java.Lang.Object
	{
		readonly FieldInfo _Field;

		internal Field(FieldInfo field)
		{
			_Field = field;
		}

		public bool Accessible { get; set; }

		public void SetBoolean(Java.Lang.Object obj, bool value)
		{
			_Field.SetValue(_Field.IsStatic ? null : obj, value);
		}
	}
}

namespace Java.Interop
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ExportFieldAttribute : Attribute
	{
		public ExportFieldAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}

namespace Java.IO
{
	// The app imports this namespace but uses nothing from it.
	internal static class Nothing
	{
	}
}
