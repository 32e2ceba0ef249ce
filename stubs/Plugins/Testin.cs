// Stand-in for the Testin crash-report SDK's start-up component: does nothing.
using UnityEngine;

public class TestinInit : MonoBehaviour
{
}
