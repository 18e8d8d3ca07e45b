// Stand-in for the Unity engine (Shader): a named shader asset; nothing is compiled or run.
namespace UnityEngine
{
    public sealed class Shader : Object
    {
    }
}
