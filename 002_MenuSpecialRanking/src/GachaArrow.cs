/*
 * Shows or hides a pair of left and right arrows by page count; arrows start collapsed, and
 * setPage tweens them open over 0.2 seconds.
 */
using UnityEngine;

public class GachaArrow : MonoBehaviour {

	public GameObject left;
	public GameObject right;
	
	private int maxPage;

	// Use this for initialization
	void Awake () {
		maxPage	=  0;
	}

	public void	 initWithPages(int pages){
		maxPage	=	pages;
		if(pages>1){
			// 矢印を表示
			gameObject.SetActive(true);
		}
		// Collapse both arrows on every call so setPage always animates them open from zero
		// height.
		releaseObjects();
		if(pages <= 1){
			// 矢印を消す
			gameObject.SetActive(false);
		}
	}

	public void setPage(int page){
		// 矢印を開く
		TweenScale.Begin(left, 0.2f, new Vector3(-1f,1f,1f));
		TweenScale.Begin(right, 0.2f, new Vector3(1f,1f,1f));

	}

	public void releaseObjects(){
		// A y scale of 0 hides the arrow; an x scale of -1 keeps the left arrow mirrored.
		left.transform.localScale = new Vector3(-1f, 0f, 1f);
		right.transform.localScale = new Vector3(1f, 0f, 1f);
	}


}
