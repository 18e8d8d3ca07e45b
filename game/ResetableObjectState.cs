using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The saved state of an object: an ordered stream of values. Save writes them one after another,
/// Load reads them back in the same order from the start, so every Load must mirror its Save.
/// A state can be read again after Rewind (undoing to the same checkpoint twice).
/// </summary>
public class ResetableObjectState {
    List<object> values = new List<object>();
    int position = 0;

    /// <summary>
    /// Next Load reads the first value again.
    /// </summary>
    public void Rewind() {
        position = 0;
    }

    object Next() {
        return values[position++];
    }

    public void SaveBool(bool v) {
        values.Add(v);
    }

    public bool LoadBool() {
        return (bool)Next();
    }

    public void SaveInt(int v) {
        values.Add(v);
    }

    public int LoadInt() {
        return (int)Next();
    }

    public void LoadInt(ref int v) {
        v = LoadInt();
    }

    public void SaveFloat(float v) {
        values.Add(v);
    }

    public float LoadFloat() {
        return (float)Next();
    }

    public void SaveVector(Vector3 v) {
        values.Add(v);
    }

    public Vector3 LoadVector() {
        return (Vector3)Next();
    }

    public void SaveQuat(Quaternion q) {
        values.Add(q);
    }

    public Quaternion LoadQuat() {
        return (Quaternion)Next();
    }

    /// <summary>
    /// Keeps the reference: the object itself is not saved.
    /// </summary>
    public void SaveGo(GameObject go) {
        values.Add(go);
    }

    public GameObject LoadGo() {
        return (GameObject)Next();
    }

    /// <summary>
    /// A copy is kept, and each load hands out a new copy, so later changes to the list never
    /// reach the saved state.
    /// </summary>
    public void SaveIntList(List<int> list) {
        values.Add(new List<int>(list));
    }

    public void LoadIntList(ref List<int> list) {
        list = new List<int>((List<int>)Next());
    }
}
