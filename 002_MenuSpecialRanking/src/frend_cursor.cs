/*
 * Holds an inspector-assigned UITexture list; the class defines no behavior.
 */
using UnityEngine;
using System.Collections.Generic;
using AnimationOrTween;

public class frend_cursor : MonoBehaviour {
  [SerializeField]
  private List<UITexture> imageList;
}
