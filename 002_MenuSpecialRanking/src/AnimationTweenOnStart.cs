/*
 * Each time the object is enabled, walks its whole hierarchy and restarts every UITweener from its
 * beginning, playing forward.
 */
using UnityEngine;

/// <summary>
/// アニメーション
/// </summary>
/// <remarks>
/// 生成時にTween系アニメを最初から再生するコンポーネント
/// </remarks>

public class AnimationTweenOnStart : MonoBehaviour
{
	void Start ()
	{
	}
	
	void Update()
	{
	}
	
	void traverseReset(GameObject obj)
	{
		// GetComponents returns every tweener on an object, not only the first.
		UITweener[] tweenlist = obj.GetComponents<UITweener>();
		foreach(UITweener tween in tweenlist) {
			tween.ResetToBeginning();
			tween.PlayForward();
		}
		
		int childCount = obj.transform.childCount;
		for(int i=0; i<childCount; i++) {
			traverseReset(obj.transform.GetChild(i).gameObject);
		}
	}
	
	/**
	 * GameObject再度表示時の処理
	 */
	void OnEnable()
	{
		traverseReset(gameObject);
	}
}
