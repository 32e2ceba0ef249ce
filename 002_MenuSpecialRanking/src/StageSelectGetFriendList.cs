using System.Collections.Generic;
using UnityEngine;

// Puts a face icon of each friend's diver on the quest map, at the furthest stage that friend has
// cleared (SCAPI_StageInfo). Busy until the icons are placed.
public class StageSelectGetFriendList
{
	public Dictionary<int, GameObject> posList;

	private bool busy = true;

	// The map screen the icons belong to; they are placed under its stage anchors (posList).
	public StageSelectGetFriendList(GameObject stageSelect)
	{
	}

	public void Update()
	{
		if (!busy || SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
			return;
		}
		busy = false;
		if (SCAPI_StageInfo.Data == null) {
			return;
		}
		GameObject prefab = Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject;
		foreach (SCAPI_StageInfo._GAME_FRIEND_STAGE_DATA friend in SCAPI_StageInfo.Data.GAME_FRIEND_STAGE_DATA) {
			if (!posList.ContainsKey(friend.user_stage_clear)) {
				continue;
			}
			GameObject icon = NGUITools.AddChild(posList[friend.user_stage_clear], prefab);
			FaceIconSimpleObject face = icon.GetComponent<FaceIconSimpleObject>();
			DiversData.DiverData data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[friend.diver_id];
			face.SetFaceIcon(data.image_id);
			face.SetAttribute((ELEMENT)friend.diver_attribution);
			face.SetRarity(friend.diver_rarity);
		}
	}

	public bool IsBusy()
	{
		return busy;
	}
}
