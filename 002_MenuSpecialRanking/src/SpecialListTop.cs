/*
 * Top entry of the special list, which also exposes its schedule label for callers to fill.
 */
using UnityEngine;

public class SpecialListTop : SpecialListBase 
{
	[SerializeField]
	private UILabel m_timeSchedule;

	public UILabel GetTimeScheduleLabel()
	{
		return m_timeSchedule;
	}
}
