/*
 * Shows per-tab footer decorations: a numeric badge, an animated label and an exclamation mark.
 */
using UnityEngine;

public class FooterParts : MonoBehaviour {
    [SerializeField] private UILabel badgeLabel;
    [SerializeField] private UILabel animLabel;
    [SerializeField] private GameObject exclamationObj;

    public void SetBadge(int value) {
        // Counts above 99 display as 99, so 150 shows "99". Zero or negative values hide the
        // badge.
        int count = value > 99 ? 99 : value;

        if (count > 0) {
            badgeLabel.gameObject.SetActive(true);
            badgeLabel.text = count.ToString();
        }
        else {
            badgeLabel.gameObject.SetActive(false);
        }
    }

    public void SetAnimLabel(string str) {
        // Null or empty text hides the label.
        if (string.IsNullOrEmpty(str)) {
            animLabel.gameObject.SetActive(false);
        }
        else {
            animLabel.gameObject.SetActive(true);
            animLabel.text = str;
        }
    }

    public void ActiveExclamation(bool flag) {
        exclamationObj.SetActive(flag);
    }

}
