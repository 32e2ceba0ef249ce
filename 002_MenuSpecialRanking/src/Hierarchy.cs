/*
 * Clones a component's whole GameObject under the same parent with the same local transform,
 * optionally moves it to the front of its siblings, and passes source and clone to a callback
 * before returning the clone's component.
 */
using UnityEngine;

/// <summary>
/// ヒエラルキー操作用の拡張メソッド
/// </summary>
public static class Hierarchy
{
	/// <summary> 複製したオブジェクトを兄弟のどこに置くか </summary>
	public enum Sibling
	{
		First,
		Last,
	}

	/// <summary>
	/// オブジェクトを同じ親の下に複製する
	/// </summary>
	/// <param name="_object">複製元</param>
	/// <param name="_sibling">兄弟内での配置</param>
	/// <param name="_act">複製元と複製先を受け取る処理</param>
	public static T CopyObject<T>( this T _object, Sibling _sibling = Sibling.Last, System.Action<T, T> _act = null ) where T : Component
	{
		GameObject go = Object.Instantiate<GameObject>( _object.gameObject );
		go.name = _object.name;

		Transform source = _object.transform;
		Transform dest = go.transform;
		// Assigning parent keeps the world pose, so the local values are copied afterwards to
		// match the source.
		dest.parent = source.parent;
		dest.localScale = source.localScale;
		dest.localPosition = source.localPosition;
		dest.localRotation = source.localRotation;

		if( _sibling == Sibling.First )
		{
			dest.SetAsFirstSibling();
		}

		T copy = go.GetComponent<T>();
		if( _act != null )
		{
			_act( _object, copy );
		}
		return copy;
	}
}
