/*
 * On Start and on every enable, when RootViewController.aspect2x3 is true, sets the local position
 * to the current x, offsetDy for y and 0 for z.
 */
using UnityEngine;

public class AspectScreenOffset : MonoBehaviour 
{
	public float offsetDy = 0f;
	
	void Start() {
		float currentX = gameObject.transform.localPosition.x;
		if (RootViewController.aspect2x3 == true) {
			gameObject.transform.localPosition = new Vector3(currentX, offsetDy, 0f);	
		}
	}
	void Update() {
	}
	void OnEnable() {
		float currentX = gameObject.transform.localPosition.x;
		if (RootViewController.aspect2x3 == true) {
			gameObject.transform.localPosition = new Vector3(currentX, offsetDy, 0f);	
		}
	}	
}
