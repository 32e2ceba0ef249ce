using System.Collections.Generic;
using UnityEngine;

// The page view inside the web view prefab. No browser runs here: it keeps the page address, the
// request headers and the visibility it was given. A page link reports through callback.
public class WebViewController : MonoBehaviour
{
	// msg: the link text; id: the SUB_MENU screen to open, -1 only closes; param: extra value.
	public delegate void Callback(string msg, int id, int param);

	public Callback callback;

	public string url;
	public bool visible = true;
	public Dictionary<string, string> headers = new Dictionary<string, string>();

	public void LoadUrl(string url)
	{
		this.url = url;
	}

	public void ClearHeader()
	{
		headers.Clear();
	}

	public void AddHeader(string key, string value)
	{
		headers[key] = value;
	}

	public void SetVisibility(bool visible)
	{
		this.visible = visible;
	}
}
