/*
 * Converters from a value read from JSON to a target type; the internal form is untyped.
 */
namespace LitJson
{
	public delegate TValue ImporterFunc<TJson, TValue> (TJson input);
	internal delegate object ImporterFunc (object input);
}
