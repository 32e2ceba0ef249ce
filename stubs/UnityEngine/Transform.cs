// Stand-in for UnityEngine.Transform: parent/children, sibling order, Find by path (with ".."), local and world position/rotation/scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos = Vector3.zero, localScl = Vector3.one;
		Quaternion localRot = Quaternion.identity;

		internal Transform() { }

		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Quaternion localRotation { get => localRot; set => localRot = value; }
		public Vector3 localScale { get => localScl; set => localScl = value; }
		public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

		public Vector3 position {
			get => parentT is null ? localPos : parentT.TransformPoint(localPos);
			set => localPos = parentT is null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => parentT is null ? localRot : parentT.rotation * localRot;
			set => localRot = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		internal Vector3 lossyScale => parentT is null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);

		Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localRot * Vector3.Scale(localScl, p) + localPos;
			return parentT is null ? v : parentT.TransformPoint(v);
		}
		Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentT is not null) p = parentT.InverseTransformPoint(p);
			p = Quaternion.Inverse(localRot) * (p - localPos);
			return new Vector3(Div(p.x, localScl.x), Div(p.y, localScl.y), Div(p.z, localScl.z));
		}
		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);

		public Transform parent { get => parentT; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentT)) return;
			for (Transform t = p; t is not null; t = t.parentT)
				if (ReferenceEquals(t, this)) return;
			bool was = go.activeInHierarchy;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			Detach();
			go.prefab = false;
			Attach(p, -1);
			if (worldPositionStays) {
				position = wp;
				rotation = wr;
				Vector3 ps = p is null ? Vector3.one : p.lossyScale;
				localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			if (was != go.activeInHierarchy) EngineLoop.ActiveChanged(go, !was);
		}

		internal void Attach(Transform p, int index)
		{
			parentT = p;
			List<Transform> list = Siblings;
			if (index < 0 || index > list.Count) list.Add(this);
			else list.Insert(index, this);
		}
		internal void Detach()
		{
			Siblings.Remove(this);
			parentT = null;
		}
		List<Transform> Siblings => parentT is not null ? parentT.children : EngineLoop.roots;

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
		public void SetSiblingIndex(int index)
		{
			if (go.prefab && parentT is null) return;
			List<Transform> list = Siblings;
			list.Remove(this);
			list.Insert(System.Math.Clamp(index, 0, list.Count), this);
		}

		// Finds inactive children too; "a/b" paths and ".."; an empty or null path is the transform itself (as in the engine version the game was made for). A missing plain name becomes a blank placeholder child;
		// a missing "(Clone)" name or ".." above the root gives null.
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string s in (n ?? "").Split('/')) {
				if (s.Length == 0) continue;
				if (s == "..") {
					t = t.parentT;
					if (t is null) return null;
					continue;
				}
				Transform c = t.children.Find(x => x.go.name == s);
				if (c is null) {
					if (s.Contains("(Clone)")) return null;
					c = new GameObject(s, t, false) { placeholder = true }.transform;
				}
				t = c;
			}
			return t;
		}
		public Transform FindChild(string n) => Find(n);
	}
}
