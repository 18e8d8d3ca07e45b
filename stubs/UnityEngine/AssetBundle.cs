// Stand-in for the Unity engine (AssetBundle): a downloaded bundle; nothing in it is unpacked, so it has no
// main asset. Unload destroys the bundle object, as the engine does.
namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        internal AssetBundle(string name)
        {
            this.name = name;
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
