/*
 * Contract for objects that produce their own JSON text through a ToJson method.
 */
namespace LitJson {
	public interface IJsonSerializable {		
		string ToJson ();
	}
}
