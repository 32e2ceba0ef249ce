/*
 * Each Update counts the tweens in the hierarchy whose tweenFactor is below 1 and destroys the
 * object once none remain. An object without tweeners is destroyed on its first Update.
 */
using UnityEngine;

/// <summary>
/// アニメーション
/// </summary>
/// <remarks>
/// Tween系アニメーションが終了と同時に破棄される
/// </remarks>

public class AnimationTweenOneShot : MonoBehaviour
{
	int activeCount=0;
	
	void Start ()
	{
	}
	
	void Update()
	{
		activeCount=0;
		traverseCheck(gameObject);
		
		if(activeCount<=0) {
			Destroy(gameObject);
		}
	}
	
	void traverseCheck(GameObject obj)
	{
		// GetComponent returns only the first UITweener on each object.
		UITweener tween = obj.GetComponent<UITweener>();
		if (tween != null && tween.tweenFactor < 1f) {
			++activeCount;
		}
		
		int childCount = obj.transform.childCount;
		for(int i=0; i<childCount; i++) {
			traverseCheck(obj.transform.GetChild(i).gameObject);
		}
	}
}
