// Stand-in for NGUI's RealTime: the engine's unscaled clock.
using UnityEngine;

public class RealTime : MonoBehaviour
{
	static public float time { get { return Time.unscaledTime; } }
}
