using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RailMap
{
	// The popup that lists the unlock conditions of a substory. It runs until its close button
	// has been pressed and its close animation has played; the owner then calls Destroy.
	public class SubstoryPopup : MonoBehaviour
	{
		// Frames the close animation takes.
		const int CLOSE_FRAMES = 20;

		[SerializeField]
		private ButtonObject m_closeButton = null;
		[SerializeField]
		private UILabel m_title = null;
		[SerializeField]
		private UILabel m_condition = null;

		private bool running = true;

		void Start()
		{
			MenuUtil.SetBool(gameObject, null, "switch", true);
			m_closeButton.callBack = (idx, param) => {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				StartCoroutine(close());
			};
			m_closeButton.enableBack();
		}

		// The substory a quest stage unlocks (SCAPI_StageInfo).
		public void SetMasterCondition(int stageNo)
		{
			SCAPI_StageInfo._SUBSTORY_STAGE_LIST substory = SCAPI_StageInfo.Data.SUBSTORY_STAGE_LIST.First(s => s.cond_main_stage_id == stageNo);
			show(substory.stage_name, substory.stageUnlockConditionStatus);
		}

		// A level of the substory shown (SCAPI_SubstoryStageGradeList).
		public void SetLevelCondition(int stageId)
		{
			SCAPI_SubstoryStageGradeList._SUBSTORY_STAGE_GRADE_DATA level = SCAPI_SubstoryStageGradeList.Data.SUBSTORY_STAGE_GRADE_LIST_DATA.First(s => s.stage_id == stageId);
			show(level.stage_name_sub, level.stageUnlockConditionStatus);
		}

		public bool IsRunning()
		{
			return running;
		}

		public void Destroy()
		{
			Destroy(gameObject);
		}

		private void show(string title, List<SCAPI_StageInfo._stageUnlockConditionStatus> conditions)
		{
			m_title.text = title;
			m_condition.text = conditions == null ? string.Empty : string.Join("\n", conditions.Select(c => c.cond_text));
		}

		private IEnumerator close()
		{
			m_closeButton.callBack = null;
			MenuUtil.SetBool(gameObject, null, "switch", false);
			for (int i = 0; i < CLOSE_FRAMES; i++) {
				yield return null;
			}
			running = false;
		}
	}
}
