/*
 * Moves the object from startPos to endPos by linear interpolation over activeFrame Update calls
 * and then destroys it. Every ParticleSystem in its hierarchy is switched off at Start and back on
 * at the first Update.
 */
using UnityEngine;

/// <summary>
/// アニメーション
/// </summary>
/// <remarks>
/// 指定の座標から別の座標へ移動し、指定のフレーム数で移動終了と同時に破棄される
/// </remarks>

public class AnimationMoveToOneShot : MonoBehaviour
{
	public Vector3 endPos = new Vector3(0f, 0f, 0f);
	public Vector3 startPos = new Vector3(0f, 0f, 0f);
	int frame = 0;
	public int activeFrame = 60;

	void traversePtcl(GameObject obj, bool bActive)
	{
		ParticleSystem ptcl = obj.GetComponent<ParticleSystem>();
		if(ptcl!=null) {
			ptcl.gameObject.SetActive(bActive);
		}
		
		int childCount = obj.transform.childCount;
		for(int i=0; i<childCount; i++) {
			traversePtcl(obj.transform.GetChild(i).gameObject, bActive);
		}
	}
	
	void Start ()
	{
		frame=0;
		transform.localPosition = startPos;
		traversePtcl(gameObject, false);
	}
	
	void Update ()
	{
		if(frame==0) {
			traversePtcl(gameObject, true);
		}
		// Counting is per frame, not per second: with activeFrame 60, the last position set is
		// 59/60 of the way, because the 60th Update destroys the object first.
		if((++frame)>=activeFrame) {
			Destroy(gameObject);
			return;
		}
		float tween = (float)frame/(float)activeFrame;
		transform.localPosition = Vector3.Lerp(startPos, endPos, tween);
	}
}
