// Stand-in for the Unity engine (Light, LightShadows): a light's settings; nothing is lit.
namespace UnityEngine
{
    public enum LightShadows { None = 0, Hard = 1 }

    public sealed class Light : Behaviour
    {
        Color lightColor = Color.white;
        float lightIntensity = 1f;
        LightShadows shadowType = LightShadows.None;

        public Color color { get { return lightColor; } set { lightColor = value; } }
        public float intensity { get { return lightIntensity; } set { lightIntensity = value; } }
        public LightShadows shadows { get { return shadowType; } set { shadowType = value; } }
    }
}
