// Stand-in for NGUI's TweenAlpha: tweens the alpha of the widget or panel on this object (or the first one below it); with none, the value is only kept.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	bool mCached = false;
	UIRect mRect;
	float mAlpha = 1f;

	public float value {
		get {
			Cache();
			return mRect != null ? mRect.alpha : mAlpha;
		}
		set {
			Cache();
			if (mRect != null) mRect.alpha = value;
			else mAlpha = value;
		}
	}

	void Cache ()
	{
		if (mCached) return;
		mCached = true;
		mRect = GetComponent<UIRect>();
		if (mRect == null) mRect = GetComponentInChildren<UIRect>();
	}

	protected override void OnUpdate (float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	static public TweenAlpha Begin (GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		if (duration <= 0f) {
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
