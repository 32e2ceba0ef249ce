/*
 * Builds a row of page-indicator dots, one for each active child of a given parent, and marks the
 * current page by swapping sprites. initWithParents destroys the old dots, clones the indicator
 * template for each page, centres the row and returns the page count. When there are fewer than
 * two pages, the control hides itself and returns 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class GachaPageControl : MonoBehaviour {
	enum States {
		[Alias("select_num_bg")]		Enabled = 0,
		[Alias("atb_deco")]				Disabled = 1,
	}

	private static readonly int gap = 20;
	public GameObject indicator;

	int maxPage = 0;
	List<GameObject> listIndicator = new List<GameObject>();
	public int initWithParents(GameObject obj) {
		// childCount includes inactive children, so the count is checked again after only the
		// active ones are counted.
		if (2 > obj.transform.childCount) {
			gameObject.SetActive(false);
			return 1;
		}
		gameObject.SetActive(true);
		releaseObjects();
		for (int i = 0; i < obj.transform.childCount; i++) {
			if (obj.transform.GetChild(i).gameObject.activeSelf) {
				GameObject g = NGUITools.AddChild(gameObject, indicator);
				listIndicator.Add(g);
				g.SetActive(true);
				if (i == 0) {
					// Only the first child gets the enabled sprite here; the other dots keep the
					// template's sprite until setPage runs.
					MenuUtil.SpriteName(g, null, States.Enabled.GetAlias());
				}
			}
		}
		maxPage = listIndicator.Count;
		if (2 > maxPage) {
			gameObject.SetActive(false);
			return 1;
		}
		for (int i = 0; i < maxPage; i++) {
			GameObject g = listIndicator[i];
			// Centres the row around zero. With 3 pages the start is -20, giving positions -20, 0
			// and 20.
			int width = (-10 * (maxPage - 1));
			g.transform.localPosition = new Vector3(width + i * gap, 0f);
		}
		
		return maxPage;
	}

	public void setPage(int page) {
		for (int i = 0; i < listIndicator.Count; i++) {
			GameObject g = listIndicator[i];
			// page is zero-based; a value outside the range greys out every dot.
			if (page == i) {
				MenuUtil.SpriteName(g, null, States.Enabled.GetAlias());
			} else {
				MenuUtil.SpriteName(g, null, States.Disabled.GetAlias());
			}
		}
	}
	
	public void releaseObjects() {
		if (0 < listIndicator.Count) {
			for (int i = 0; i < listIndicator.Count; i++) {
				GameObject g = listIndicator[i];
				Destroy(g);
			}
			listIndicator.Clear();
		}
	}
}
