/*
 * Holds references to a scroll list's view, widget, bar and grid, which MenuDiverSelect hands out
 * through its getters.
 */
using UnityEngine;

/// <summary>
/// ダイバースクロールリストの構成要素
/// </summary>
public class MenuDiverScroll : MonoBehaviour
{
	public UIScrollView scrollView;
	public UIWidget widget;
	public GameObject scrollViewObject;
	public GameObject scrollBarObject;
	public GameObject gridObject;
}
