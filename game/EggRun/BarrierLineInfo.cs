namespace EggRun
{
    /// <summary>
    /// The lanes left open by a barrier slot, and the part detector that takes them over when a
    /// barrier is put there.
    /// </summary>
    [System.Serializable]
    public class BarrierLineInfo
    {
        public PartLevelDetector belongPartDetector;
        public LineInfo lineInfo;
    }
}
