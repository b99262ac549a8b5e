/*
 * Serializer callbacks that write a value to a JsonWriter; the internal form takes object.
 */
namespace LitJson
{
	public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
	internal delegate void ExporterFunc (object obj, JsonWriter writer);
}
