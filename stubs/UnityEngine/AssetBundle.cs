// Stand-in for the Unity engine (AssetBundle): a downloaded bundle keeps its bytes; nothing in it is
// unpacked, so it has no main asset. Unload destroys the bundle object, as the engine does.
namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        internal readonly byte[] bytes;

        internal AssetBundle(string name, byte[] bytes)
        {
            this.name = name;
            this.bytes = bytes;
        }

        public Object mainAsset
        {
            get { return null; }
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            DestroyImmediate(this);
        }
    }
}
