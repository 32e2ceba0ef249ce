/*
 * Replaces {name} placeholders in a URL, either only within its query or fragment through
 * UriBuilder, or anywhere in the string by plain text replacement.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using UnityEngine;

public static class URLReplace
{
	public enum ReplaceTarget
	{
		Fragment,
		Query,
	}
	
	/// <summary>
	/// URLを置換します
	/// </summary>
	/// <param name="url">URL</param>
	/// <param name="target_place">置換する部分（Fragment、Queryの何れか）</param>
	/// <param name="old">検索文字列</param>
	/// <param name="new">置換文字列</param>
	/// <returns>置換した後のURL</returns>
	public static string TargetChange(string url, ReplaceTarget target_place, string old, string @new)
	{
		UriBuilder builder = new UriBuilder(url);
		// Enum member names are used as UriBuilder property names, so each member must match a
		// property such as Query or Fragment.
		PropertyInfo property = builder.GetType().GetProperty( Enum.GetName( typeof(ReplaceTarget), target_place ) );
		string target = (string)property.GetValue(builder, null);
		// The leading '?' or '#' that these properties include is dropped; for ?id={uid}, with old
		// set to uid and new set to 42, the query becomes id=42.
		target = Uri.UnescapeDataString(target.Remove(0, 1));
		property.SetValue(builder, target.Replace("{" + old + "}", @new), null);
		
		return Uri.UnescapeDataString(builder.Uri.AbsoluteUri);
	}
	
	/// <summary>
	/// URLを書き換えます。
	/// </summary>
	/// <param name="url">URL</param>
	/// <param name="changes">検索文字列と置換文字列が並んだDictionary</param>
	/// <returns>引数で渡されたURL</returns>
	public static string ForceChange(string url, Dictionary<string, string>changes)
	{
		foreach (KeyValuePair<string, string> item in changes)
		{
			// Each key is replaced, in dictionary order, throughout the whole URL.
			url = url.Replace("{"+item.Key+"}", item.Value);
		}
		
		return url;
	}
}
