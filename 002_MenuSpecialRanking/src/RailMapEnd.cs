using System.Collections;
using UnityEngine;

// The cover that closes the quest map above its top area. It sits on the top area's upper edge,
// or on its lower edge while the last stage's release effect is pending; the release slides it up.
public class RailMapEnd : MonoBehaviour
{
	// Frames the release slide takes.
	const int RELEASE_FRAMES = 60;

	private float openY;

	// Shows the closing decoration of the final area when the area data holds it.
	public void SetAreaData()
	{
		bool lastArea = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets.ContainsKey(MenuStageSelect.LAST_AREA_ID);
		MenuUtil.Active(gameObject, "last_area", lastArea);
	}

	// y: centre of the top area; halfHeight: half its height.
	public void SetPosition(float y, int halfHeight, float scale)
	{
		openY = y + halfHeight;
		transform.localPosition = new Vector3(0f, openY, 0f);
		transform.localScale = new Vector3(scale, scale, 1f);
	}

	public void SetLastPosition(float y, int halfHeight, float scale)
	{
		SetPosition(y, halfHeight, scale);
		transform.localPosition = new Vector3(0f, y - halfHeight, 0f);
	}

	public void LastStageRelease(System.Action callback)
	{
		StartCoroutine(release(callback));
	}

	private IEnumerator release(System.Action callback)
	{
		float fromY = transform.localPosition.y;
		for (int frame = 1; frame <= RELEASE_FRAMES; frame++) {
			transform.localPosition = new Vector3(0f, Mathf.Lerp(fromY, openY, (float)frame / RELEASE_FRAMES), 0f);
			yield return null;
		}
		callback();
	}
}
