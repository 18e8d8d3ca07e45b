/*
 * Holds one trajectory marker's state and shows either the dot background or the arrow background;
 * a state set through SetState takes effect on the next LateUpdate.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pairs a dot state with a display size.
/// </summary>
[System.Serializable]
class PathDotSize
{
    public PathDot.PathDotState state;
    public float size = 0.55f;
}

/// <summary>
/// Logic for each ball in the trajectory
/// </summary>
public class PathDot : CachedObject
{
    public enum PathDotState
    {
        Dot,
        Arrow,
    }

    private float progress = -1;
    /// <summary>
    /// Starts at -1, and setting the value it already holds returns early.
    /// </summary>
    public float Progress
    {
        get
        {
            return progress;
        }
        set
        {
            if (progress == value)
                return;

            progress = value;
        }
    }


    public Color minColor = Color.black;
    public Color maxColor = Color.white;

    public MeshProgress dotProgress;
    public MeshProgress arrowProgress;
    public GameObject child;

    public GameObject dotBackground;
    public GameObject arrowBackground;

    /// <summary>
    /// The rotation is written only when it differs from the current one.
    /// </summary>
    public void SetDirection(Vector3 direction)
    {
        var lookAt = Quaternion.LookRotation(direction);
        if (child.transform.rotation != lookAt)
        {
            child.transform.rotation = lookAt;
        }
    }

    public PathDotState State
    {
        get
        {
            return currentState;
        }
    }
    private PathDotState currentState;
    public List<MeshRenderer> meshesToTint = new List<MeshRenderer>();

    public void SetState(PathDotState state)
    {
        currentState = state;
    }

    /// <summary>
    /// Exactly one of the two backgrounds is active for the current state.
    /// </summary>
    void LateUpdate()
    {
        dotBackground.SetActive(currentState == PathDotState.Dot);
        arrowBackground.SetActive(currentState == PathDotState.Arrow);
    }
}
