using System.Text;
using UnityEngine;

/// <summary>
/// Helpers on GameObject: its path for logs, components found or added, children made or instantiated
/// under it, layers and colours set on a whole hierarchy.
/// </summary>
public static class GameObjectExtensions
{
	/// <summary>
	/// The path from the root, e.g. "Level/Switchers/Switch 1".
	/// </summary>
	public static string Hierarchy(this GameObject go)
	{
		StringBuilder sb = new StringBuilder(go.name);
		for (Transform t = go.transform.parent; t != null; t = t.parent)
		{
			sb.Insert(0, t.name + "/");
		}
		return sb.ToString();
	}

	public static T GetOrAddComponent<T>(this GameObject go) where T : Component
	{
		T component = go.GetComponent<T>();
		if (component == null)
		{
			component = go.AddComponent<T>();
		}
		return component;
	}

	/// <summary>
	/// The first T on the object itself or on one of its parents, nearest first; null if none has one.
	/// </summary>
	public static T GetComponentInParents<T>(this GameObject go) where T : Component
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T component = t.GetComponent<T>();
			if (component != null)
			{
				return component;
			}
		}
		return null;
	}

	/// <summary>
	/// A copy of prefab under parent. Each flag set puts the local position, rotation or scale back to
	/// zero, identity or one; a flag not set keeps the prefab's own value as the local one. No prefab
	/// gives no copy (null), as for a skin without extras.
	/// </summary>
	public static GameObject InstantiateAsChild(this GameObject parent, GameObject prefab, bool resetPosition = true, bool resetRotation = true, bool resetScale = true)
	{
		if (prefab == null)
		{
			return null;
		}
		GameObject go = (GameObject)Object.Instantiate(prefab);
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = resetPosition ? Vector3.zero : prefab.transform.localPosition;
		t.localRotation = resetRotation ? Quaternion.identity : prefab.transform.localRotation;
		t.localScale = resetScale ? Vector3.one : prefab.transform.localScale;
		return go;
	}

	/// <summary>
	/// A new child carrying a T, at the parent's origin.
	/// </summary>
	public static T InstantiateAsChild<T>(this GameObject parent) where T : Component
	{
		return parent.CreateChild(typeof(T).Name).AddComponent<T>();
	}

	/// <summary>
	/// A new empty child at the parent's origin.
	/// </summary>
	public static GameObject CreateChild(this GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		return go;
	}

	public static void SetLayerRecursively(this GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
		{
			child.gameObject.SetLayerRecursively(layer);
		}
	}

	public static void SetLayerRecursively(this GameObject go, string layerName)
	{
		go.SetLayerRecursively(LayerMask.NameToLayer(layerName));
	}

	/// <summary>
	/// Whether go is parent or lies under it; an object counts as its own child, as with
	/// Transform.IsChildOf.
	/// </summary>
	public static bool IsChildOf(this GameObject go, GameObject parent)
	{
		return go.transform.IsChildOf(parent.transform);
	}

	/// <summary>
	/// The child at the path under go, or null when there is none.
	/// </summary>
	public static GameObject FindOrNull(this GameObject go, string path)
	{
		Transform t = go.transform.Find(path);
		return t != null ? t.gameObject : null;
	}

	public static void SetColor(this GameObject go, Color color, MathUtils.ColorChangeType type)
	{
		MathUtils.SetColor(go, color, type);
	}
}
