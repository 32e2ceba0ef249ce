/*
 * Shows a combo rate on its label with one decimal place, so 2.46 appears as 2.5.
 */
using UnityEngine;

public class prd_combo : MonoBehaviour
{
	[SerializeField]
	private UILabel rateTextUILabel;
	void Start(){
	}
	void Update(){
	}
	public void SetComboRate(float comboValue)
	{
		this.rateTextUILabel.text = comboValue.ToString("f1");
	}
}
