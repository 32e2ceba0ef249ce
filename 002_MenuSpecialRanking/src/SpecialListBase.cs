/*
 * Common base for special-list entries: positions the entry, returns its Inspector-assigned child
 * objects by index and wires its button.
 */
using UnityEngine;

public class SpecialListBase : MonoBehaviour
{
	[SerializeField]
	protected Transform m_transform;

	[SerializeField]
	protected GameObject[] m_objects;

	[SerializeField]
	protected ButtonObject m_button;

	public void SetPosition(Vector3 position)
	{
		m_transform.localPosition = position;
	}

	public GameObject GetObject(int index)
	{
		// A null array or an index at or past the end returns null; the index must not be
		// negative.
		if(m_objects != null && index < m_objects.Length)
		{
			return m_objects[index];
		}

		return null;
	}

	public void SetButton(ButtonObject.callbackButton callback, int param)
	{
		m_button.callBackParam = param;
		m_button.callBack = callback;
	}
}
