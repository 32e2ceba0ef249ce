/*
 * Whenever the label's text changes, scales the object down on each axis so the label's local size
 * fits maxSize, leaving an axis at 1 when it fits or its limit is 0.
 */
using UnityEngine;

// 引数に渡したパラメータより大きい時テキストを縮小するスクリプト

[RequireComponent(typeof(UILabel))]
[ExecuteInEditMode]
public class UITextScale : MonoBehaviour 
{
	private string value;

	private UILabel mLabel;

	// テキストのサイズ制限用
	[SerializeField]
	Vector2 maxSize;

	void Start () 
	{
		mLabel = this.GetComponent< UILabel >();
	}
	
	void Update ()
	{	
		if(value != mLabel.text)
		{
			value = mLabel.text;
			Vector3 ts = UnityEngine.Vector3.one;

			if (0 < maxSize.x)
			{
				if(maxSize.x < mLabel.localSize.x)
				{
					// Example: a limit of 200 and a width of 250 give an x scale of 0.8.
					ts.x = (maxSize.x / mLabel.localSize.x);
				}
			}

			if(0 < maxSize.y)
			{
				if(maxSize.y < mLabel.localSize.y)
				{
					ts.y = (maxSize.y / mLabel.localSize.y);
				}
			}

			transform.localScale = ts;
		}
	}
}
