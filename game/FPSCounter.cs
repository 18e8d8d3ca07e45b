/*
 * Measures frame rate in real time over two windows. A short window of m_updateInterval seconds
 * feeds the on-screen label and the static fps field. A five-second window feeds the static
 * averageFps field. Start also requests a 60 fps target.
 */
using UnityEngine;
using System.Globalization;

[AddComponentMenu("Scripts/Debug/FPSCounter")]
public class FPSCounter : MonoBehaviour
{
    public float m_updateInterval = 0.5f;
    private float averageUpdateInterval = 5;
    private float m_lastInterval;
    private int m_frames = 0;
    private float m_fps;


    public static float averageFps;
    private int averageFrames = 0;
    private float averageLastInterval = 0;

    public static float fps = 0;

    void Start()
    {
        m_lastInterval = Time.realtimeSinceStartup;
        m_frames = 0;
		
		Application.targetFrameRate = 60;
    }

    void OnGUI()
    {
        // Depth -1 draws this label in front of GUI drawn at a higher depth.
        GUI.depth = -1;

        GUI.Label(new UnityEngine.Rect(0, 0, 100, 20), "FPS: " + m_fps.ToString("f2",  CultureInfo.CurrentCulture));
    }

    void Update()
    {
        ++m_frames;
        float timeNow = Time.realtimeSinceStartup;
        if (timeNow > m_lastInterval + m_updateInterval)
        {
            // Divides frames by elapsed seconds; for example, 31 frames in 0.52 s gives about
            // 59.6.
            m_fps = m_frames / (timeNow - m_lastInterval);
            m_frames = 0;
            m_lastInterval = timeNow;

            fps = m_fps;
        }

        ++averageFrames;
        // averageLastInterval starts at 0, so the first average divides this component's frames by
        // all time since startup.
        if (timeNow > averageLastInterval + averageUpdateInterval)
        {
            averageFps = averageFrames / (timeNow - averageLastInterval);
            averageFrames = 0;
            averageLastInterval = timeNow;
        }
    }
}
