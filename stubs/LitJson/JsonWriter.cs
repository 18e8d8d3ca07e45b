// Stand-in for LitJson (JsonWriter, IJsonWrapper): the types that the game's own LitJson delegates name
// (ExporterFunc, WrapperFactory). The game writes nothing through them; JsonMapper does the writing.
namespace LitJson
{
    public class JsonWriter
    {
    }

    public interface IJsonWrapper
    {
    }
}
