// Stand-in for NGUI's UIProgressBar, UISlider and UIScrollBar: keep the value (0..1) and bar size; the widgets are the bar's parts.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public UIWidget backgroundWidget;
	public UIWidget foregroundWidget;

	[SerializeField] float mValue = 1f;

	public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UISlider
{
	[SerializeField] float mSize = 1f;

	public float barSize { get { return mSize; } set { mSize = Mathf.Clamp01(value); } }
}
