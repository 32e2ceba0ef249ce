/*
 * Shows the logo object for showCount frames, switches it off, waits fadeCount more frames, then
 * asks RootViewController to load the MpTitle scene. Before that, Awake creates the SdkRoot prefab
 * at the origin and an MtScreenShoot object.
 */
using UnityEngine;

public class Logo : MonoBehaviour
{
	private SEQ seq;
	private int seqCount;
	public int showCount = 150;
	public int fadeCount = 30;
	
	GameObject	logo_root;

	/// <summary>
	/// Starts in IDLE so Update does nothing until Start switches the logo on and enters SHOW.
	/// </summary>
	void Awake()
	{
		seq = SEQ.IDLE;
		logo_root = GameObject.Find("free_buy");

		{
			GameObject	cls_sdk_prefab = Resources.Load("SdkRoot") as GameObject;
			GameObject	cls_ins_sdk = (GameObject)Instantiate(cls_sdk_prefab);
			
			if(cls_ins_sdk != null){
				Transform	transform;
				transform = cls_ins_sdk.transform;
				transform.localPosition = Vector3.zero;
				transform.localRotation = Quaternion.identity;
				transform.localScale = Vector3.one;
			}
		}
		
		// ロゴ表示後にキャプチャを取るようにしておく
		{
			GameObject gameObj = new GameObject();
			gameObj.name = "MtScreenShoot";
			gameObj.AddComponent<MtScreenShoot>();
		}

	}
	
	void Start()
	{
		MenuUtil.SetBool(logo_root, null, "switch", true);
		seqCount = showCount;
		seq = SEQ.SHOW;
	}

	void Update()
	{
		switch(seq){
		case SEQ.SHOW:
			// Counts Update calls, not seconds. With the defaults of 150 and 30, the scene change
			// is requested on the 180th Update after Start.
			seqCount--;
			if(seqCount <= 0){
				MenuUtil.SetBool(logo_root, null, "switch", false);
				seqCount = fadeCount;
				seq = SEQ.FADE;
			}
			break;
		case SEQ.FADE:
			seqCount--;
			if(seqCount <= 0){
				// IDLE is set first so that the scene change is requested only once.
				seq = SEQ.IDLE;
				SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpTitle", false);
			}
			break;
		}
	}

	private enum SEQ {
		IDLE,
		SHOW,
		FADE,
	}
}
