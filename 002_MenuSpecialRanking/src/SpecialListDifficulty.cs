/*
 * Difficulty entry of the special list, which adds an AP label to the base entry.
 */
using UnityEngine;

public class SpecialListDifficulty : SpecialListBase
{
	[SerializeField]
	private UILabel m_apText;

	public void SetAPText(string text)
	{
		m_apText.text = text;
	}
}
