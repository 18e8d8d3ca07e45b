using UnityEngine;

/// <summary>
/// Per-column values of one page shape (BookSetup.CalculateCacheValues), worked out once and shared by
/// every row of the page: where the column lies across the page, its bend angle, the page normal
/// there, the step to the next column and the half thickness to each side.
/// </summary>
class BookPageMeshCachedValues
{
    public readonly float[] pointProgress;
    public readonly float[] angleAtPoint;
    public readonly Vector3[] normalsCached;
    public readonly Vector3[] nextPointOffset;
    public readonly Vector3[] otherSideOffset;

    public BookPageMeshCachedValues(int columnsCount)
    {
        pointProgress = new float[columnsCount];
        angleAtPoint = new float[columnsCount];
        normalsCached = new Vector3[columnsCount];
        nextPointOffset = new Vector3[columnsCount];
        otherSideOffset = new Vector3[columnsCount];
    }
}
