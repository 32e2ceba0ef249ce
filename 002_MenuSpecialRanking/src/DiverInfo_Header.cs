/*
 * Shows an entry's header as one visible mat variant plus a row of stars. Awake collects the
 * children of the mat and stars containers into lists, falling back to children named "mat" and
 * "stars", and then resets the header. setMatType shows only the child whose index equals the
 * type, and setStars shows the first cnt children.
 */
using UnityEngine;
using System.Collections.Generic;
using Gallerex.Sdk.Manager;
using Gallerex.GeneralUtil;
using Gallerex.Sdk.Util;
using Gallerex.Sdk.Extensions;

/// <summary>
/// ダイバースクロールリストのアイテムのヘッダスプライト
/// </summary>
public class DiverInfo_Header : MonoBehaviour {
	/// <summary>
	/// These values are used as child indices in setMatType, so their order must match the order of
	/// the mat container's children.
	/// </summary>
	public enum Type
	{
		None = 0,
		Invisible,
		Leader,
		Supporter
	};

	[SerializeField]
	private GameObject _headerObject;
	[SerializeField]
	private GameObject _matObject;
	[SerializeField]
	private GameObject _starObject;

	private List<GameObject> _matTypeList;
	private List<GameObject> _starList;

	void Awake()
	{
		// Both lists must exist before setDefault runs, because the setters iterate over them.
		initMatList();
		initStarList();
		setDefault();
	}

	private void initMatList()
	{
		if(null == _matObject)
		{
			_matObject = transform.FindChild("mat").gameObject;
		}
		_matTypeList = new List<GameObject>();
		for (int i = 0; i < _matObject.transform.childCount; i++)
		{
			_matTypeList.Add(_matObject.transform.GetChild(i).gameObject);
		}
	}
	private void initStarList()
	{
		if(null == _starObject)
		{
			_starObject = transform.FindChild("stars").gameObject;
		}
		_starList = new List<GameObject>();
		for (int i = 0; i < _starObject.transform.childCount; i++)
		{
			_starList.Add(_starObject.transform.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// 初期値をセット
	/// </summary>
	public void setDefault()
	{
		setMatType((int)Type.None);
		setStars(0);
	}

	/// <summary>
	/// マットカラーをセット
	/// </summary>
	public void setMatType(int type)
	{
		for (int i = 0; i < _matTypeList.Count; i++)
		{
			// Type 0 (None) still activates the first child. A type outside the child range leaves
			// every variant hidden.
			_matTypeList[i].SetActive(type == i ? true : false);
		}
	}

	public void setStars(int cnt)
	{
		for (int i = 0; i < _starList.Count; i++)
		{
			// For example, cnt 3 with five star children activates stars 0–2 and hides the other
			// two.
			_starList[i].SetActive(cnt > i ? true : false);
		}
	}

	public void setActive(bool flag)
	{
		_headerObject.SetActive(flag);
	}
}
