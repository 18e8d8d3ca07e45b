using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every object the level can put back: the last shot is undone by loading the state saved
/// at the last checkpoint, and the whole level is restarted by ResetMe. The static part is the
/// registry of the level's objects and its checkpoints.
/// </summary>
public class ResetableObject : MonoBehaviour {
    /// <summary>
    /// Every object that has woken up and is not destroyed yet, in waking order.
    /// </summary>
    static List<ResetableObject> objects = new List<ResetableObject>();

    /// <summary>
    /// Checkpoints, the last one on top: for each object of the level, the stream its Save wrote.
    /// </summary>
    static List<List<KeyValuePair<ResetableObject, ResetableObjectState>>> levelStates =
        new List<List<KeyValuePair<ResetableObject, ResetableObjectState>>>();

    /// <summary>
    /// Set by StateChanged once the level has moved on from the top checkpoint (a shot, a push).
    /// </summary>
    static bool changedSinceSave = false;

    /// <summary>
    /// Checkpoints dropped by undo since RemoveLastShots last asked.
    /// </summary>
    static int undoneShots = 0;

    protected virtual void Awake() {
        objects.Add(this);
    }

    /// <summary>
    /// Once the last object is gone the level is unloaded, and its checkpoints go with it.
    /// </summary>
    protected virtual void OnDestroy() {
        objects.Remove(this);
        if(objects.Count == 0) {
            levelStates.Clear();
            changedSinceSave = false;
            undoneShots = 0;
        }
    }

    /// <summary>
    /// Puts the object back as it was when the level started.
    /// </summary>
    protected virtual void ResetMe() {
    }

    /// <summary>
    /// Writes what Load needs to put the object back; the base writes nothing.
    /// </summary>
    protected virtual void Save(ResetableObjectState s) {
    }

    protected virtual void Load(ResetableObjectState s) {
    }

    /// <summary>
    /// Makes a checkpoint of every object of the level, inactive ones too.
    /// </summary>
    public static void SaveLevelState() {
        List<KeyValuePair<ResetableObject, ResetableObjectState>> level =
            new List<KeyValuePair<ResetableObject, ResetableObjectState>>();
        foreach(ResetableObject o in objects) {
            ResetableObjectState s = new ResetableObjectState();
            o.Save(s);
            level.Add(new KeyValuePair<ResetableObject, ResetableObjectState>(o, s));
        }
        levelStates.Add(level);
        changedSinceSave = false;
    }

    /// <summary>
    /// The level has left the top checkpoint, so the next undo returns to it.
    /// </summary>
    public static void StateChanged() {
        changedSinceSave = true;
    }

    /// <summary>
    /// Loads the top checkpoint. When nothing has changed since it was made, the level is already
    /// there (e.g. the ball died where it rested), so that checkpoint is dropped and the one before
    /// it is loaded; the dropped shot is counted for RemoveLastShots. The first checkpoint is never
    /// dropped. Objects destroyed since the checkpoint, or born after it, are left alone.
    /// </summary>
    public static void UndoLevelState() {
        if(levelStates.Count == 0) return;
        if(!changedSinceSave && levelStates.Count > 1) {
            levelStates.RemoveAt(levelStates.Count - 1);
            undoneShots++;
        }
        foreach(KeyValuePair<ResetableObject, ResetableObjectState> saved in levelStates[levelStates.Count - 1]) {
            if(saved.Key == null) continue;
            saved.Value.Rewind();
            saved.Key.Load(saved.Value);
        }
        changedSinceSave = false;
    }

    /// <summary>
    /// How many shots undo has taken back since the last call, so the shot logs can drop them too.
    /// </summary>
    public static int RemoveLastShots() {
        int removed = undoneShots;
        undoneShots = 0;
        return removed;
    }

    /// <summary>
    /// Puts every object of the level back to its start.
    /// </summary>
    public static void ResetAllObjects() {
        foreach(ResetableObject o in new List<ResetableObject>(objects)) {
            o.ResetMe();
        }
    }

    /// <summary>
    /// Forgets the level's objects (the level is over): later checkpoints hold nothing, while those
    /// already made can still be loaded.
    /// </summary>
    public static void ClearObjects() {
        objects.Clear();
    }
}
