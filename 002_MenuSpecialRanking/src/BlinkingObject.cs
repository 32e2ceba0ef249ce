/*
 * Shows the widgets in a list one at a time. Each time the alpha tween finishes, it calls
 * StartBlinking, which activates the next widget (counter modulo list size) and toggles the tween.
 * Assigning list resets the counter and tween, then restarts the cycle. An empty or null list
 * stops the tween and sets the widget's alpha to 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlinkingObject : MonoBehaviour {

    private UIWidget widget;

    public bool blinkOnSingle;

    [SerializeField] private TweenAlpha tween;

    public int                  currentIndex;

    public List<UIWidget>       m_List      = new List<UIWidget>();

    // リストの変更に対処
    public List<UIWidget> list {
        get { return m_List; }
        set {
            currentIndex = 0;
            tween.ResetToBeginning();
            tween.enabled = false;
            if (null != value) {
                m_List = value;
            }
            else {
                m_List.Clear();
            }
            StartBlinking();
        }
    }

    void Awake() {
	    widget = GetComponent<UIWidget>();

	    tween = tween ?? GetComponent<TweenAlpha>();
	    if( tween ) {
		    tween.ResetToBeginning();
		    tween.enabled = false;
		    tween.SetOnFinished( StartBlinking );
	    }

	    StartBlinking();
    }

	// Tween終了時
	public void StartBlinking() {
		if( null == list || list.Count == 0 ) {
			currentIndex = 0;
			if( tween ) {
				tween.ResetToBeginning();
				tween.enabled = false;
				widget.alpha = 1;
			}
			return;
		}
		
		// With 3 widgets and currentIndex 4, index is 1, so only the second widget stays active.
		int index = currentIndex % list.Count;
		if( tween && blinkOnSingle || list.Count > 1 ) {
			tween.Toggle();
		}
		else if( widget ) {
			widget.alpha = 1;
		}

		for( int i=0; i<list.Count; ++i ) {
			if( list[i] ) {
				list[i].gameObject.SetActive( i == index );
			}
		}
		currentIndex++;
	}
}
