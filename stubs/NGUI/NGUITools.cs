// Stand-in for NGUI's NGUITools: the static helpers the scripts call.
using UnityEngine;

/// <summary>
/// Static helpers for adding, finding and destroying objects; SetDirty does nothing here, whereas
/// NGUI marks the object dirty in the editor.
/// </summary>
public static class NGUITools
{
	static public GameObject AddChild (GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate<GameObject>(prefab);
		if (go != null && parent != null) {
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	static public T FindInParents<T> (GameObject go) where T : Component
	{
		return go != null ? go.GetComponentInParent<T>() : null;
	}

	static public bool GetActive (Behaviour mb) { return mb && mb.enabled && mb.gameObject.activeInHierarchy; }

	static public void Destroy (Object obj)
	{
		if (obj == null) return;
		if (obj is GameObject go) go.transform.parent = null;
		Object.Destroy(obj);
	}

	static public void DestroyImmediate (Object obj)
	{
		if (obj != null) Object.DestroyImmediate(obj);
	}

	static public void DestroyChildren (Transform t)
	{
		while (t.childCount != 0) {
			Transform child = t.GetChild(0);
			child.parent = null;
			Object.Destroy(child.gameObject);
		}
	}

	static public void SetDirty (Object obj) { }
}
