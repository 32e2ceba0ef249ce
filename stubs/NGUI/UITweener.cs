// Stand-in for NGUI's UITweener: advances a factor from 0 to 1 (or back) over duration seconds of the engine's scaled time after delay, samples it through OnUpdate, and when a Once tween ends disables itself and runs onFinished.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public AnimationCurve animationCurve;
	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted = false;
	float mStartTime = 0f;
	float mDuration = 0f;
	float mAmountPerDelta = 1000f;
	float mFactor = 0f;
	List<EventDelegate> mTemp = null;

	public float amountPerDelta {
		get {
			if (duration == 0f) return 1000f;
			if (mDuration != duration) {
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(1f / duration) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

	public Direction direction { get { return amountPerDelta < 0f ? Direction.Reverse : Direction.Forward; } }

	void Start () { DoUpdate(); }
	void Update () { DoUpdate(); }

	protected void DoUpdate ()
	{
		// Always scaled time: NGUI tweens default to ignoreTimeScale and keep running while
		// Time.timeScale is 0, whereas these freeze.
		float delta = Time.deltaTime;
		float time = Time.time;
		if (!mStarted) {
			delta = 0f;
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime) return;

		mFactor += (duration == 0f) ? 1f : amountPerDelta * delta;
		if (style == Style.Loop) {
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		} else if (style == Style.PingPong) {
			if (mFactor > 1f) {
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			} else if (mFactor < 0f) {
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f)) {
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			// Handlers may restart this tween (Begin clears the list); those that are not one-shot stay for the next run.
			mTemp = onFinished;
			onFinished = new List<EventDelegate>();
			EventDelegate.Execute(mTemp);
			for (int i = 0; i < mTemp.Count; ++i) {
				EventDelegate ed = mTemp[i];
				if (ed != null && !ed.oneShot) EventDelegate.Add(onFinished, ed, ed.oneShot);
			}
			mTemp = null;
		} else {
			Sample(mFactor, false);
		}
	}

	public void SetOnFinished (EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }
	public void AddOnFinished (EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }

	public void Sample (float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		// NGUI first applies the tween's method easing (EaseIn, EaseOut and the like); there is
		// none here, so only the curve reshapes the factor.
		if (animationCurve != null) val = animationCurve.Evaluate(val);
		OnUpdate(val, isFinished);
	}

	public void Play () { Play(true); }
	public void PlayForward () { Play(true); }
	public void PlayReverse () { Play(false); }

	public void Play (bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		if (!enabled) {
			enabled = true;
			mStarted = false;
		}
		DoUpdate();
	}

	public void ResetToBeginning ()
	{
		mStarted = false;
		mFactor = (amountPerDelta < 0f) ? 1f : 0f;
		Sample(mFactor, false);
	}

	public void Toggle ()
	{
		if (mFactor > 0f) mAmountPerDelta = -amountPerDelta;
		else mAmountPerDelta = Mathf.Abs(amountPerDelta);
		enabled = true;
	}

	abstract protected void OnUpdate (float factor, bool isFinished);

	static public T Begin<T> (GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
		comp.style = Style.Once;
		comp.animationCurve = null;
		comp.onFinished.Clear();
		if (comp.mTemp != null) comp.mTemp.Clear();
		comp.enabled = true;
		return comp;
	}

	public virtual void SetStartToCurrentValue () { }
	public virtual void SetEndToCurrentValue () { }
}
