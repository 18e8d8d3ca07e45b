// Stand-in for the device's camera-flashlight plug-in. This machine has no flashlight, so nothing lights up.
public static class FlashlightController
{
    public static void init()
    {
    }

    public static void setOnForTime(float seconds, float intensity)
    {
    }
}
