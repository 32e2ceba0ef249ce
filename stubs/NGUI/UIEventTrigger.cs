// Stand-in for NGUI's UIEventTrigger: runs its onClick list when it gets OnClick; onPress is kept (no press input exists here).
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onPress = new List<EventDelegate>();

	void OnClick () { EventDelegate.Execute(onClick); }
}
