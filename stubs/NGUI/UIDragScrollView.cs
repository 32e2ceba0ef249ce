// Stand-in for NGUI's UIDragScrollView: a marker; nothing is dragged here.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
}
