/*
 * Runs an in-game pause popup that also contains an options page. On start it loads the saved ATB
 * flag and the three volume settings into the controls, fills the stage and battle-wave labels,
 * and pauses sound. An animator switches between the pause and option views while displayMode
 * records which one is showing. The back button therefore either returns to the pause view, or
 * plays the end animation, destroys the popup after half a second and resumes sound. Slider
 * changes are written straight to save data, and each slider spans zero to twice the sound
 * manager's default volume.
 */
using System.Collections;
using UnityEngine;

public class PopupInGamePause : PopupInGame2Btn
{
	public enum DisplayMode
	{
		Pause,
		Option
	}

	private DisplayMode displayMode;

	[SerializeField]
	protected UILabel labelWave;

	[SerializeField]
	protected UISlider sliderMusicVolume;

	[SerializeField]
	protected UISlider sliderSeVolume;

	[SerializeField]
	protected UISlider sliderVoiceVolume;

	[SerializeField]
	protected UICompositeToggle toggleAtb;

	[SerializeField]
	private Animator animator;

	public EventDelegate.Callback onClose;

	public EventDelegate.Callback onGiveUp;

	public PopupInGamePause()
	{
	}

	protected override void Start()
	{
		base.Start();
		// The toggle shows the inverse of the saved HIDE_ATB flag, and OnClick_SwitchAtb keeps the
		// two in step.
		toggleAtb.booleanValue = !SaveData.TestFlag(SaveData.SYSTEM_FLAG.HIDE_ATB);
		this.animator.SetTrigger("start");
		sliderMusicVolume.value = GetVolume(SaveData.VOLUME_ID.BGM);
		sliderSeVolume.value = GetVolume(SaveData.VOLUME_ID.SE);
		sliderVoiceVolume.value = GetVolume(SaveData.VOLUME_ID.VOICE);
		GlobalParamObject instance = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		EnemyManager enemy_manager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
		if (instance != null && instance.stageInfo != null && enemy_manager != null)
		{
			// Special stages (SpecialStageType above zero) show the chapter title and others show
			// "Stage N". If any of the three sources is null, all labels keep their prefab text.
			labelTitle.text = ((instance.SpecialStageType > 0) ? instance.stageInfo.info.chapter_title : string.Format("Stage {0}", instance.stageNo));
			labelMessage.text = instance.stageInfo.info.stage_name;
			// The wave number is shown one-based: EnemyWaveCountDisp 0 with a max of 3 reads
			// BATTLE 1/3.
			labelWave.text = string.Format("BATTLE {0}/{1}", enemy_manager.EnemyWaveCountDisp + 1, enemy_manager.EnemyWaveCountMaxDisp);
		}
		ButtonObject component = buttonNo.GetComponent<ButtonObject>();
		component.callBack = delegate(int index, int param)
		{
			EventDelegate.Execute(buttonNo.onClick);
		};
		component.enableBack();
		SingletonMonoBehaviour<SoundManager>.Instance.Pause(true);
	}

	public void OnClick_GiveUp()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		MessageData instance = SingletonMonoBehaviour<MessageData>.Instance;
		// Giving up is confirmed twice. The first popup's yes opens a second give-up popup, and
		// only that popup's yes closes this one and calls onGiveUp. Either no does nothing, and
		// the text is set on the first popup only.
		PopupInGame2Btn popupInGame2Btn = SingletonMonoBehaviour<GameFieldUIManager>.Instance.OpenPopupGiveUp(delegate
		{
			SingletonMonoBehaviour<GameFieldUIManager>.Instance.OpenPopupGiveUp(delegate
			{
				StartCoroutine(CoClose());
				if (onGiveUp != null)
				{
					onGiveUp();
				}
			}, delegate
			{
			});
		}, delegate
		{
		});
		popupInGame2Btn.SetText(instance.Get("menu", "pause_yn_t"), instance.Get("menu", "pause_yn"));
	}

	public void OnClick_Back()
	{
		switch (displayMode)
		{
		case DisplayMode.Pause:
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			StartCoroutine(CoClose(onClose));
			SingletonMonoBehaviour<SoundManager>.Instance.Pause(false);
			break;
		case DisplayMode.Option:
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			animator.SetTrigger("pause");
			displayMode = DisplayMode.Pause;
			break;
		}
	}

	/// <summary>
	/// The parameter hides the onClose field. OnClick_GiveUp passes nothing, so only the back path
	/// runs the close callback before the object is destroyed.
	/// </summary>
	private IEnumerator CoClose(EventDelegate.Callback onClose = null)
	{
		animator.SetTrigger("end");
		yield return new WaitForSeconds(0.5f);
		if (onClose != null)
		{
			onClose();
		}
		Object.Destroy(gameObject);
	}

	public void OnClick_Option()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		animator.SetTrigger("option");
		displayMode = DisplayMode.Option;
	}

	public void OnClick_SwitchAtb()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		toggleAtb.booleanValue = !toggleAtb.booleanValue;
		if (!toggleAtb.booleanValue)
		{
			SaveData.SetFlag(SaveData.SYSTEM_FLAG.HIDE_ATB);
		}
		else
		{
			SaveData.ClearFlag(SaveData.SYSTEM_FLAG.HIDE_ATB);
		}
	}

	public void OnSliderValueChanged()
	{
		SetVolume(SaveData.VOLUME_ID.BGM, sliderMusicVolume.value);
		SetVolume(SaveData.VOLUME_ID.SE, sliderSeVolume.value);
		SetVolume(SaveData.VOLUME_ID.VOICE, sliderVoiceVolume.value);
	}

	private void SetVolume(SaveData.VOLUME_ID id, float value)
	{
		float volumeDefault = SingletonMonoBehaviour<SoundManager>.Instance.GetVolumeDefault(id);
		float num = volumeDefault * 2f;
		// The 0..1 slider maps linearly onto 0..2×default and is stored as an integer percentage.
		// With default 0.5 and slider 0.5, the range is 1.0, the lerp gives 0.5, and 50 is saved.
		float num2 = Mathf.Lerp(0f, num, value);
		SaveData.SetVolume(id, (int)(num2 * 100f));
	}

	private float GetVolume(SaveData.VOLUME_ID id)
	{
		float volumeDefault = SingletonMonoBehaviour<SoundManager>.Instance.GetVolumeDefault(id);
		float num = volumeDefault * 2f;
		int volume = SaveData.GetVolume(id);
		// This reverses SetVolume: with a stored 50 and default 0.5 it returns 0.5 / 1.0 = 0.5.
		return volume * 0.01f / num;
	}
}
