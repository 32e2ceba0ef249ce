/*
 * Tracks one drag: onTouch stores the pointer position, Update then reports the offset from it to
 * callBackTouch every frame with touch true, and onRelease sends the final offset with touch false
 * and stops the reports. Example: pressed at (100, 200) and now at (130, 180), the offset has x 30
 * and y -20.
 */
using UnityEngine;

//--
//マルチ画面の下3分の２の領域のタッチ管理
//--
public class TouchInfoObject : MonoBehaviour
{
	//デリゲートクラス
	[SerializeField][HideInInspector]
	public delegate void callbackTouchInfo(bool touch, Vector3 dir, int param);

	//パラメータ
	[HideInInspector][SerializeField]
	public int callBackParam;
	[SerializeField][HideInInspector]
	public callbackTouchInfo callBackTouch;
	
	bool bTouch;				//タッチフラグ
	Vector3 startPos = new Vector3(0, 0, 0);
	Vector3 dirPos = new Vector3(0, 0, 0);
	
	// Use this for initialization
	private void Start()
	{
		bTouch = false;
		startPos = new Vector3(0, 0, 0);
		dirPos = new Vector3(0, 0, 0);
	}
	
	// Update is called once per frame
	private void Update()
	{
		if (bTouch) {
			dirPos = Input.mousePosition - startPos;
			
			if (callBackTouch != null) {
				callBackTouch(bTouch, dirPos, callBackParam);
			}
		}
	}
	
	//NGUIのUIButtonMessageから指定　（OnHover使うと音が鳴るのでそれと差別化する為のOnTap）
	public void onTouch()
	{
		bTouch = true;
		startPos = Input.mousePosition;	//onTap()時のTouch Ｘ座標
		dirPos = new Vector3(0, 0, 0);
	}
	
	//NGUIのUIButtonMessageから指定
	public void onRelease()
	{
		// No check that a touch started, so a release without onTouch measures from the last start
		// position, or from the origin before any touch.
		bTouch = false;			//タッチ感知画面外でリリースした際に値を"false"にして監視を要求
		dirPos = Input.mousePosition - startPos;
		
		if (callBackTouch != null) {
			callBackTouch(bTouch, dirPos, callBackParam);
		}
	}
	
	//タッチ中判定
	public bool IsTouch()
	{
		return bTouch;
	}
	
	//タッチ中方向取得
	public Vector3 getDir()
	{
		return dirPos;
	}
}
