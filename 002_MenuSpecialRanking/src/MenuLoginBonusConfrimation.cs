/*
 * Shows the login-bonus calendar. Start fills the total-login label, then either lays out bonus
 * images at once or, if the bonus item list is empty, requests it and lays them out once a
 * coroutine sees the request end without error. SetLoginBonusImages picks the next day in an
 * 18-day cycle from the consecutive-login count, points the animator and particle at that frame,
 * and fills day frames 0 to 17. It then copies that day's reward into the extra last frame.
 * BackCallback leaves for another menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MenuLoginBonusConfrimation : MonoBehaviour
{
	/// <summary>
	/// There are 19 frames: indices 0 to 17 are days, and index 18 is the extra frame for the
	/// highlighted reward.
	/// </summary>
	private const int FRAME_MAX = 19;

	[SerializeField] private GameObject m_faceIcon = null;
	[SerializeField] private GameObject[] m_itemObjects = new GameObject[FRAME_MAX];
	[SerializeField] private GameObject[] m_itemImages = new GameObject[FRAME_MAX];
	[SerializeField] private GameObject[] m_faceIconImages = new GameObject[FRAME_MAX];
	[SerializeField] private Transform m_particle = null;
	[SerializeField] private UILabel m_totalLoginLabel = null;
	[SerializeField] private UILabel m_tomorrowItemLabel = null;
	[SerializeField] private Animator m_animator = null;

	void Start()
	{
		m_totalLoginLabel.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "menu_login_bonus_total_login"), 
		                                       SCAPI_Login.Data.LOGIN_COUNT.accu, SCAPI_UserProfile.Data.USER_PROFILE.login_count_day_cons);
		if (SCAPI_LoginBonusList.Data.GAME_DATA.gameDataLoginBonusItem.Count == 0) {
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.LOGIN_BONUS_LIST);
			StartCoroutine(Connecting());
		} else {
			SetLoginBonusImages();
		}
	}

	void SetLoginBonusImages()
	{
		int max_frame_image = FRAME_MAX - 1;
		// Example with an 18-day cycle: cons 1 gives frame 2 and spin 1; cons 17 gives frame 18
		// and spin 17; cons 18 wraps to frame 1 and spin 0; cons 19 gives frame 2 again.
		int frame_number = (SCAPI_Login.Data.LOGIN_COUNT.cons - 1) % max_frame_image + 1;
		frame_number = (frame_number == max_frame_image) ? 1 : frame_number + 1;
		int spin_number = frame_number - 1;

		m_animator.SetInteger(Animator.StringToHash("item_num"), frame_number);
		Vector3 diff_position = m_itemObjects[spin_number].transform.localPosition;
		// The particle takes that frame's x and y and keeps its own z.
		m_particle.localPosition = new Vector3(diff_position.x, diff_position.y, m_particle.localPosition.z);
		
		// The cap of 18 keeps the loop off the extra frame; with fewer listed days, the later
		// frames are left unfilled.
		int login_day_lists_count = Mathf.Min(max_frame_image, SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusDayLists.Count);
		for (int i = 0; i < login_day_lists_count; ++i) {
			SetItemImages(i, i);
		}
		SetItemImages(spin_number, max_frame_image);

		// spin_number must be a valid index into the day list.
		m_tomorrowItemLabel.text = SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusDayLists[spin_number].subject;
	}

	void SetItemImages(int target, int index)
	{
		// target indexes the day list, and index picks the frame slot that receives it.
		ServerClientDB.LoginBonusInfo login_bonus_day_list = SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusDayLists[target];
		
		GameObject item = m_itemObjects[index];
		if(login_bonus_day_list.category != "card") {
			m_faceIconImages[index].SetActive(false);
			string sprite_name = SaveData.GetIconSpriteName(login_bonus_day_list.item_icon);
			// An empty sprite name leaves the item image in whatever state it already had.
			if(!string.IsNullOrEmpty(sprite_name))
			{
				m_itemImages[index].SetActive(true);
				MenuUtil.SetItemIcon(item, "item_img", sprite_name, SaveData.GetIconFrameSpriteName(login_bonus_day_list.item_icon), 
					SaveData.GetIconBGSpriteName(login_bonus_day_list.item_icon), SaveData.GetIconSpriteColor(login_bonus_day_list.item_icon), 15, 128);
			}
		} else {
			m_itemImages[index].SetActive(false);
			m_faceIconImages[index].SetActive(true);
			DiversData.DiverData diver_data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[login_bonus_day_list.item_id];
			// For card rewards, a face-icon child is added and configured from the diver data
			// found by item_id.
			GameObject face_icon = NGUITools.AddChild(m_faceIconImages[index], m_faceIcon);
			FaceIconSimpleObject face_icon_simple_object = face_icon.GetComponent<FaceIconSimpleObject>();
			face_icon_simple_object.SetFaceIcon(diver_data.image_id);
			face_icon_simple_object.SetAttribute((ELEMENT)diver_data.attribution);
			face_icon_simple_object.SetSubAttribute((ELEMENT)diver_data.attribution_sub);
			face_icon_simple_object.SetRarity(diver_data.rarity);
		}
	}

	IEnumerator Connecting()
	{
		// Polls once per frame until the request ends; on error no images are laid out.
		while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
			yield return null;
		}

		if (!SingletonMonoBehaviour<ServerClient>.Instance.IsError()) {
			SetLoginBonusImages();
		}
	}

	public void BackCallback()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		Menu.MenuSubRoot.ChangeMenu(43, false, 20);
	}
}
