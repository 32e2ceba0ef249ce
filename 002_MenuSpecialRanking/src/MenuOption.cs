/*
 * Runs the option settings screen. InitOptionSelect wires the back button, lets MenuSystem fill
 * the sliders and flick switch, and sets up the Lobi recording switch, leaving SubSeq at 1. After
 * that, each Update hands the controls to MenuSystem.UpdateOptionButton.
 */
using UnityEngine;

public class MenuOption : MonoBehaviour
{
	GameObject optionFlickObj;
	FlickButtonObject flick;
	/// <summary>
	/// MenuSystem.InitOptionButton fills this by ref, together with optionFlickObj and flick.
	/// </summary>
	UISlider[] slider = new UISlider[3];


  GameObject m_lobiObject;

	int SubSeq;
	bool tap;



	void Awake()
	{
		SubSeq = 0;
	}

	void Start()
	{
		InitOptionSelect();
	}

	void Update()
	{
		UpdateOptionSelect();
	}

	void InitOptionSelect()
	{
		Transform t = gameObject.transform;
		
		ButtonObject btn = t.Find("btn_back").GetComponent<ButtonObject>();
		if (btn != null)
		{
			btn.callBackParam = (int)SELECT_CALLBACK.BACK;
			btn.callBack = selectCallback;
			btn.enableBack();
		}
		
		
		SingletonMonoBehaviour<MenuSystem>.Instance.InitOptionButton(ref slider, ref optionFlickObj, ref flick, gameObject, "pos");
		// An existing flick callback is kept; only an unset one is routed to selectCallbackFlick.
		if (flick != null && flick.callBack == null)
		{
			flick.callBack = selectCallbackFlick;
		}


    m_lobiObject = t.Find("pos/Lobi").gameObject;
    // When recording is unavailable the Lobi row is hidden. Otherwise its switch is tagged
    // FLICK_OPTION and drawn to match SaveData.Data.canLobiRecord.
    if (!SingletonMonoBehaviour<GameSystem>.Instance.m_lobi.CanUseRecord())
    {
      m_lobiObject.SetActive(false);
    }
    else if (m_lobiObject != null)
    {
      UnityEngine.Transform tg = m_lobiObject.transform.Find("switch");
      if (tg != null)
      {
        FlickButtonObject f = tg.GetComponent<FlickButtonObject>();
        if (f != null)
        {
          f.callBackParam = (int)SELECT_CALLBACK.FLICK_OPTION;
          SingletonMonoBehaviour<MenuSystem>.Instance.SwitchOptionButton(SaveData.Data.canLobiRecord, m_lobiObject);
        }
      }
    }

		SubSeq++;
	}


  /// <summary>
  /// Flips the saved Lobi recording setting, redraws the switch and plays the OK sound. Does
  /// nothing when recording can't be used.
  /// </summary>
  public void OnButton()
  {
    if (!SingletonMonoBehaviour<GameSystem>.Instance.m_lobi.CanUseRecord())
    {
      return;
    }

    SaveData.Data.canLobiRecord = !SaveData.Data.canLobiRecord;
    SingletonMonoBehaviour<MenuSystem>.Instance.SwitchOptionButton(SaveData.Data.canLobiRecord, m_lobiObject);

    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
  }

	enum SELECT_CALLBACK
	{
		BACK = -1,
		FLICK_OPTION = 0,
	}

	void selectCallback(int idx, int param)
	{

		switch (param)
		{
		case (int)SELECT_CALLBACK.BACK:
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_MENUSELECT);

			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			break;
		}

	}
	

	/// <summary>
	/// Passes the flick direction and time to MenuSystem.Check for the flick option; any other
	/// param is ignored.
	/// </summary>
	void selectCallbackFlick(int dir, int param, float time)
	{
		switch (param)
		{
		case (int)SELECT_CALLBACK.FLICK_OPTION:
			SingletonMonoBehaviour<MenuSystem>.Instance.Check(dir, time, optionFlickObj);
			break;
		}
	}


	void UpdateOptionSelect()
	{
		// Step 0 runs setup, which moves SubSeq to 1. Step 1 updates the controls every frame.
		switch (SubSeq)
		{
		case 0:
			InitOptionSelect();
			break;
		case 1:
			SingletonMonoBehaviour<MenuSystem>.Instance.UpdateOptionButton(slider, optionFlickObj, flick);
			break;
		}
	}
}
