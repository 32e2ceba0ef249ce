/*
 * Keeps four stacked sprites (item, frame, background and mat) set up together: SetIcon picks
 * three sprite names and tints only the item, while SetDepth and SetDimensions apply to all four.
 */
using UnityEngine;

public class ItemIcon : MonoBehaviour {
	
	[SerializeField]
	private UISprite item;
	[SerializeField]
	private UISprite frame;
	[SerializeField]
	private UISprite bg;
	[SerializeField]
	private UISprite mat;
	
	// Use this for initialization
	private void Start () {
	
	}
	
	// Update is called once per frame
	private void Update () {
	
	}

	public void SetIcon( string itemName, string frameName, string bgName, Color color )
	{
		item.spriteName = itemName;
		frame.spriteName = frameName;
		bg.spriteName = bgName;

		item.color = color;
	}

	public void SetDepth( int depth )
	{
		// Gives all four sprites the same depth; the four-argument overload layers them
		// separately.
		SetDepth( depth, depth, depth, depth );
	}

	public void SetDepth( int itemDepth, int frameDepth, int bgDepth, int matDepth )
	{
		item.depth = itemDepth;
		frame.depth = frameDepth;
		bg.depth = bgDepth;
		mat.depth = matDepth;
	}

	public void SetDimensions( int w, int h )
	{
		item.SetDimensions( w, h );
		frame.SetDimensions( w, h );
		bg.SetDimensions( w, h );
		mat.SetDimensions( w, h );
	}
}
