using UnityEngine;
using UnityEngine.Events;

// MenuUtil's helpers in the extension form that MenuDCShopRoot calls them in.
public static class GameObjectExtensions
{
	public static UILabel LabelText(this GameObject obj, string tag, string text)
	{
		return MenuUtil.LabelText(obj, tag, text);
	}

	public static void SetBool(this GameObject obj, string tag, string name, bool value)
	{
		MenuUtil.SetBool(obj, tag, name, value);
	}

	public static bool GetBool(this GameObject obj, string tag, string name)
	{
		return MenuUtil.GetBool(obj, tag, name);
	}

	public static GameObject Active(this GameObject obj, string tag, bool bActive)
	{
		return MenuUtil.Active(obj, tag, bActive);
	}

	public static void SetLayer(this GameObject obj, int layer)
	{
		MenuUtil.SetLayer(obj, layer);
	}

	public static GameObject AddChild(this GameObject parent, GameObject obj)
	{
		return MenuUtil.AddChild(parent, obj);
	}
}

// The run-time listener that MenuDCShopRoot and UIViewGachaStepupGauge add to their events.
public static class UnityEventExtensions
{
	public static void AddDynamicListener<T>(this UnityEvent<T> unityEvent, UnityAction<T> call)
	{
		unityEvent.AddListener(call);
	}
}
