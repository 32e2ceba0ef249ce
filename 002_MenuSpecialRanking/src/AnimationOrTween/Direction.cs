/*
 * Playback direction: Reverse and Forward are -1 and +1, and Toggle is zero.
 */
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Toggle	= 0,
		Forward = 1,
	}
}
