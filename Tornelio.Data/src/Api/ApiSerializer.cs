/*
 * Thin instance wrapper over protobuf-net's static Serializer for writing and reading typed
 * messages on streams.
 */
using System.IO;
using ProtoBuf;


namespace Tornelio.Api
{
	public class ApiSerializer
	{
		public void Serialize<T>(Stream destination, T obj)
		{
			Serializer.Serialize<T>(destination, obj);
		}
	 
		public T Deserialize<T>(Stream source)
		{
			return Serializer.Deserialize<T>(source);
		}
	}
}
