/*
 * Shows or hides an optional no-cooperator indicator on the briefing screen, and does nothing when
 * none is assigned.
 */
using UnityEngine;

public class BriefingFriendSelect : MonoBehaviour
{
	public GameObject objNoCoop;
	public ButtonObject btnNext;

	public void showNoCooperator( bool flag )
	{
		if( null != objNoCoop )
		{
			objNoCoop.SetActive( flag );
		}
	}
}
