// Stand-in for NGUI's SpringPanel: springs a panel's position toward a target (moving the clip offset with it), then runs onFinished and disables itself.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished ();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	// A spring that Begin did not start stays still (a lookup on a blank object may add one).
	void Awake () { enabled = false; }

	void Update ()
	{
		Transform t = transform;
		Vector3 before = t.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, Time.deltaTime);
		bool trigger = false;
		if ((after - target).sqrMagnitude < 0.01f) {
			after = target;
			enabled = false;
			trigger = true;
		}
		t.localPosition = after;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) {
			Vector2 cr = panel.clipOffset;
			cr.x -= after.x - before.x;
			cr.y -= after.y - before.y;
			panel.clipOffset = cr;
		}
		if (trigger && onFinished != null) onFinished();
	}

	static public SpringPanel Begin (GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
