/*
 * Creates an instance of prefab as a child of this object and keeps the latest one in
 * PrefabInstance; the shorter overloads fill in a zero position or identity rotation.
 */
using UnityEngine;

public class PrefabInstantiateHelper : MonoBehaviour {

	public GameObject prefab;

	public GameObject PrefabInstance { get;set; }

	void Awake () {

	}

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	public void Instantiate() {
		Instantiate( Vector3.zero, Quaternion.identity );
	}

	public void Instantiate(Vector3 v) {
		Instantiate( v, Quaternion.identity );
	}

	public void Instantiate(Quaternion q) {
		Instantiate( Vector3.zero, q );
	}

	public void Instantiate(Vector3 v, Quaternion q) {
		// After parenting, localPosition is set to zero and localScale to one, so the instance
		// sits at this object's origin whatever v was, while q remains its world rotation.
		PrefabInstance = (GameObject)Instantiate(prefab, v, q);
		PrefabInstance.transform.parent = this.transform;
		PrefabInstance.transform.localScale = Vector3.one;
		PrefabInstance.transform.localPosition = Vector3.zero;
	}
}
