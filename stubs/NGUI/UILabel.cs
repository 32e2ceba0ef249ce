// Stand-in for NGUI's UILabel: keeps its text and text settings; nothing is measured or drawn.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	[SerializeField] string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public string processedText { get { return mText; } }
	public Overflow overflowMethod { get; set; }
	public int maxLineCount { get; set; }
	public Color effectColor { get; set; } = Color.black;
	public Color gradientTop { get; set; } = Color.white;
	public Color gradientBottom { get; set; } = new Color(0.7f, 0.7f, 0.7f);
	public NGUIText.SymbolStyle symbolStyle { get; set; } = NGUIText.SymbolStyle.Normal;
}
