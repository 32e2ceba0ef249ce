using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 属性ユーティリティ
/// </summary>
public static class ElementUtil
{
	/// <summary>
	/// Both arrays are indexed by the ELEMENT value, so their order must follow the enum.
	/// </summary>
	static readonly string[] NAMES = { StringParser.WHITE, StringParser.RED, StringParser.BLUE, StringParser.GREEN, StringParser.PURPLE, StringParser.LIFE };
	static readonly string[] SUFFIX = { "w", "r", "b", "g", "p", "h", "m" };

	// 名前("red"...)・数値文字列("1")どちらも受け付ける、不明は NONE
	public static ELEMENT Element(string str)
	{
		if (string.IsNullOrEmpty(str)) return ELEMENT.NONE;
		int n;
		// Numbers go through Element(int). An undefined value gives NONE.
		if (int.TryParse(str, out n)) return Element(n);
		// Input is lowered before lookup, so only lower-case NAMES entries can match.
		str = str.Trim().ToLower();
		int i = Array.IndexOf(NAMES, str);
		if (i >= 0) return (ELEMENT)i;
		switch (str) {
		case "multi": return ELEMENT.MULTI;
		case "any": return ELEMENT.ANY;
		}
		return ELEMENT.NONE;
	}

	public static ELEMENT Element(int n)
	{
		return Enum.IsDefined(typeof(ELEMENT), n) ? (ELEMENT)n : ELEMENT.NONE;
	}

	// 区切り(, | & :)で並んだ属性、'S'(自身)など不明なものは除く
	public static List<ELEMENT> elements(string str)
	{
		List<ELEMENT> list = new List<ELEMENT>();
		if (string.IsNullOrEmpty(str)) return list;
		// A repeated element is kept once, at its first position.
		foreach (string s in str.Split(',', '|', '&', ':')) {
			ELEMENT e = Element(s);
			if (e != ELEMENT.NONE && !list.Contains(e)) list.Add(e);
		}
		return list;
	}

	public static string Suffix(this ELEMENT e)
	{
		// Elements outside WHITE..MULTI get an empty suffix.
		return IsGem(e) ? SUFFIX[(int)e] : string.Empty;
	}

	// 大砲の色指定 "r g b l p m"、l は光(白)
	public static ELEMENT SuffixToElement(string s)
	{
		// SUFFIX has no "l", so it is checked first. "w" also gives WHITE.
		if (s == "l") return ELEMENT.WHITE;
		int i = Array.IndexOf(SUFFIX, s);
		return i < 0 ? ELEMENT.NONE : (ELEMENT)i;
	}

	public static int ToIndex(ELEMENT e)
	{
		// MULTI and every other non-normal element map to index 0.
		return IsNormal(e) ? (int)e : 0;
	}

	// マルチはどの属性ともつながる
	public static bool Equal(ELEMENT a, ELEMENT b)
	{
		return a == b || a == ELEMENT.MULTI || b == ELEMENT.MULTI;
	}

	public static bool IsGem(ELEMENT e) { return e >= ELEMENT.WHITE && e <= ELEMENT.MULTI; }
	public static bool IsNormal(this ELEMENT e) { return e >= ELEMENT.WHITE && e <= ELEMENT.LIFE; }
	public static bool IsLessMulti(this ELEMENT e) { return e >= ELEMENT.WHITE && e < ELEMENT.MULTI; }
	public static bool IsLessThanPurpleSub(ELEMENT e) { return e >= ELEMENT.WHITE && e <= ELEMENT.PURPLE; }
	public static bool IsNone(ELEMENT e) { return e == ELEMENT.NONE; }
	public static bool IsDust(ELEMENT e) { return e == ELEMENT.PURPLE; }
	/// <summary>
	/// Covers ENEMY_SP and every value after it.
	/// </summary>
	public static bool IsEnemySp(ELEMENT e) { return e >= ELEMENT.ENEMY_SP; }
	public static bool IsWitchBreathe(ELEMENT e) { return e == ELEMENT.E_WITCH; }
	public static bool IsHeavy(ELEMENT e) { return e == ELEMENT.E_HEAVY; }
	public static bool IsMeteo(ELEMENT e) { return e == ELEMENT.E_METEO; }

	// 色反転: 白⇔紫、赤⇔緑、青⇔回復
	public static ELEMENT Inverse(ELEMENT e)
	{
		switch (e) {
		case ELEMENT.WHITE: return ELEMENT.PURPLE;
		case ELEMENT.PURPLE: return ELEMENT.WHITE;
		case ELEMENT.RED: return ELEMENT.GREEN;
		case ELEMENT.GREEN: return ELEMENT.RED;
		case ELEMENT.BLUE: return ELEMENT.LIFE;
		case ELEMENT.LIFE: return ELEMENT.BLUE;
		}
		// Any other element is returned unchanged.
		return e;
	}

	public static ELEMENT GetRandomRange(List<ELEMENT> list, ELEMENT exclude)
	{
		List<ELEMENT> l = list.FindAll(e => e != exclude);
		// Every copy of exclude is dropped. An empty result gives NONE.
		return l.Count > 0 ? l[UnityEngine.Random.Range(0, l.Count)] : ELEMENT.NONE;
	}

	public static Color GetEnemyElementColor(ELEMENT e)
	{
		return SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementColor(ToIndex(e));
	}
}
