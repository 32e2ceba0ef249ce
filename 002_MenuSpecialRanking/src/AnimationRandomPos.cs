/*
 * Adds a one-time random offset to the local position at Start. The offset lies within a disc of
 * the given radius in the XY plane for CIRCLE, within a centred width by height rectangle for BOX,
 * and is zero for NONE.
 */
using UnityEngine;

public class AnimationRandomPos : MonoBehaviour {
	
	public RandomType type;
	public float radius = 1.0f; // 最大半径
	public float width = 1.0f;  // 最大幅
	public float height = 1.0f; // 最大高さ
	
	public enum RandomType
	{
		CIRCLE,
		BOX,
		NONE,
	};
	
	void updatelocalpos() 
	{
		switch(type)
		{
		case RandomType.CIRCLE:
			// The square root of a uniform value spreads points evenly over the disc's area; a
			// draw of 0.25 puts the point at half the radius.
			transform.localPosition = transform.localPosition + Quaternion.AngleAxis(
				Random.value*360,
				Vector3.forward
				)*new Vector3(Mathf.Lerp(0, radius, Mathf.Sqrt(Random.value)),0,0);
			break;
			
		case RandomType.BOX:
			transform.localPosition = transform.localPosition + new Vector3(
				Mathf.Lerp(-width/2, width/2, Random.value),
				Mathf.Lerp(-height/2, height/2, Random.value),
				0);
			break;
		}
	}
	
	void Update() {
	
	}
	
	/**
	 * 初期化
	 */
	void Start() {
		updatelocalpos();
	}
	
	
	/**
	 * GameObject再度表示時の処理
	 */
	void OnEnable() {
	}

	
}
