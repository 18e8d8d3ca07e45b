using UnityEngine;

namespace EggRun
{
    /// <summary>
    /// The object the run's drags come from: its DragRecognizer turns the fingers into drag
    /// gestures, which InputDirector hands to GameController. Tutorials find it through
    /// GameController.InputTarget.
    /// </summary>
    [RequireComponent(typeof(DragRecognizer))]
    public class EggRunInputContoller : MonoBehaviour
    {
    }
}
