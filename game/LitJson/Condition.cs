/*
 * Internal LitJson enum of five conditions: in an array, in an object, not a property, property,
 * or value.
 */
namespace LitJson {
	internal enum Condition {
		InArray,
		InObject,
		NotAProperty,
		Property,
		Value
	}
}
