/*
 * Delegates that write a value through a JsonWriter: one is internal and untyped, the other is
 * public and generic.
 */
namespace LitJson {
	internal delegate void ExporterFunc (object obj, JsonWriter writer);
	public delegate void ExporterFunc<T> (T obj, JsonWriter writer);
}
