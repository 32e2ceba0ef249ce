/*
 * Animates a step-up gacha gauge that fills once it scrolls fully into view. TweenValue is a
 * tweener that lerps a float and raises onUpdate whenever the value changes. The gauge feeds that
 * 0..1 progress into OnValueChanged, which scales it by the step ratio set in Setup. Update
 * compares the bar's corners with its panel: it starts the fill and extra tweens when the bar
 * enters, and resets them once it is fully outside.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

[Serializable]
public class TweenValueCallback : UnityEvent<float> { }
public class TweenValue : UITweener
{
	public float from, to = 1f;
	public TweenValueCallback onUpdate = new TweenValueCallback();
	/// <summary>
	/// Starts at -1, so the first value set by the tween, even 0, differs and fires onUpdate.
	/// </summary>
	private float mValue = -1;
	public float value {
		get {
			return mValue;
		} set {
			if (mValue != value) {
				mValue = value;
				onUpdate.Invoke(mValue);
			}
		}
	}
	
	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	static public TweenValue Begin (GameObject go, float duration, float value, float delay = 0)
	{
		TweenValue comp = UITweener.Begin<TweenValue>(go, duration);
		// Starts from the current value; a duration of 0 or less jumps straight to the end.
		comp.from = comp.value;
		comp.to = value;
		comp.delay = delay;

		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	public override void SetStartToCurrentValue () { from = value; }
	public override void SetEndToCurrentValue () { to = value; }
}

public class UIViewGachaStepupGauge : MonoBehaviour {
	[SerializeField] private UIProgressBar barGauge;
	[SerializeField] private TweenValue twValue;
	[SerializeField] private float targetValue;
	[SerializeField] private List<UITweener> listTween = new List<UITweener>();
	[SerializeField] private UICompositeToggle toggleIcon;
	[SerializeField] private GameObject goGaugeFlash;
	bool isOnScreen = false;
	Vector3[] panelWorldCorners = null;

	public void Start () {
		twValue = twValue ?? gameObject.AddComponent<TweenValue>();
		twValue.from = 0.0f;
		twValue.to = 1.0f;
		twValue.onUpdate.RemoveAllListeners();
		twValue.onUpdate.AddDynamicListener(OnValueChanged);
		twValue.ResetToBeginning();
		twValue.enabled = false;

		isOnScreen = false;
		listTween.ForEach(x => { if (x) { x.enabled = false; } });
	}

	private void Update () {
		// Visibility is not checked while the fill is playing.
		if (twValue.enabled) {
			return;
		}
		
		Vector3[] fWorldCorners = barGauge.foregroundWidget.worldCorners;
		Vector3[] pWorldCorners = barGauge.foregroundWidget.panel.worldCorners;
		// Entering needs the bar fully inside the panel and leaving needs it fully outside; a
		// partial overlap keeps the current state.
		bool isInParent = (pWorldCorners[0].x < fWorldCorners[0].x) &&
			(fWorldCorners[2].x < pWorldCorners[2].x) &&
			(pWorldCorners[0].y < fWorldCorners[0].y) &&
			(fWorldCorners[2].y < pWorldCorners[2].y);
		bool isOutParent =  (fWorldCorners[2].x < pWorldCorners[0].x) ||
			(pWorldCorners[2].x < fWorldCorners[0].x) ||
			(fWorldCorners[2].y < pWorldCorners[0].y) ||
			(pWorldCorners[2].y < fWorldCorners[0].y);
		
		if (!isOnScreen && isInParent) {
			isOnScreen = true;
			listTween.ForEach(x => { if (x) { x.ResetToBeginning(); x.enabled = true; } });
			twValue.ResetToBeginning();
			twValue.PlayForward();
		} else if (isOnScreen && isOutParent) {
			isOnScreen = false;
			listTween.ForEach(x => { if (x) { x.ResetToBeginning(); x.enabled = false; } });
			twValue.ResetToBeginning();
		}
	}

	public void Setup (bool isActive, int step, int max) {
	    // The gauge is hidden when inactive or when max is 0 or less, which also avoids dividing
	    // by zero below.
	    if (!isActive || 0 >= max) {
			gameObject.SetActive(false);
			return;
		} else {
			gameObject.SetActive(true);
		}
	    step = Mathf.Clamp(step, 0, max);
		// For example, step 3 of 5 gives 0.6 and icon 1, while step 7 of 5 clamps to 5, giving 1.0
		// and icon 2 with the flash.
		targetValue = (float)step / (float)max;
		isOnScreen = false;
		listTween.ForEach(x => { if (x) { x.enabled = false; } });
		twValue = twValue ?? gameObject.AddComponent<TweenValue>();
		twValue.ResetToBeginning();
	    
	    if (targetValue >= 1.0f) {
	        toggleIcon.indexValue = 2;
	        goGaugeFlash.SetActive(true);
	    } else if (targetValue > 0.0f) {
	        toggleIcon.indexValue = 1;
	        goGaugeFlash.SetActive(false);
	    } else {
	        toggleIcon.indexValue = 0;
	        goGaugeFlash.SetActive(false);
	    }
	}

	public void OnValueChanged(float value) {
		// The fill grows from 0 to targetValue as the tween runs from 0 to 1.
		barGauge.value = value * targetValue;
	}
}
