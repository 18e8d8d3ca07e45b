/*
 * Delegates that convert an input into a value: an internal object-to-object form and a generic
 * public one.
 */
namespace LitJson {
	internal delegate object ImporterFunc (object input);
	public delegate TValue ImporterFunc<TJson,TValue> (TJson input);
}
