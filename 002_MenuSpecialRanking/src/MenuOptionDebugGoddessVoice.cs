/*
 * Debug screen for hearing each goddess's voice lines. The constructor maps each voice id to a
 * selector that reads that line's file name from a GoddessData. Start loads the master data,
 * selects the first goddess and adds one button per id. The add and sub buttons step through the
 * goddesses with wraparound, and each id button plays that line for the current goddess.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuOptionDebugGoddessVoice : MonoBehaviour
{
    [SerializeField]
    private UILabel labelGoddessName = default;

    [SerializeField]
    private UILabel labelGoddessId = default;

    [SerializeField]
    private UILabel labelCurrentPlaying = default;

    [SerializeField]
    private UITable tableButtons = default;

    [SerializeField]
    private GameObject originalButton = default;

    private GoddessesData.GoddessData currentGoddessData = default;
    private Dictionary<int, GoddessesData.GoddessData> masterGoddessDataSets = default;
    private int currentIndex = default;
    private List<int> masterGoddessIdList = default;
    /// <summary>
    /// Each key is both the button label and the voice id handed to SoundManager. Each value reads
    /// a file name, using indices 0 to 2 of the battle, 18 and result arrays.
    /// </summary>
    private Dictionary<string, System.Func<GoddessesData.GoddessData, string>> dicGoddessVoice = default;

    public MenuOptionDebugGoddessVoice()
    {
        dicGoddessVoice = new Dictionary<string, System.Func<GoddessesData.GoddessData, string>>();
        dicGoddessVoice.Add("voice_home", (x) => x.voice_home);
        dicGoddessVoice.Add("voice_select", (x) => x.voice_select);
        dicGoddessVoice.Add("voice_18_extend", (x) => x.voice_18_extend);
        dicGoddessVoice.Add("voice_18_bye", (x) => x.voice_18_bye);
        dicGoddessVoice.Add("voice_18_battle_01", (x) => x.voice_18_battle[0]);
        dicGoddessVoice.Add("voice_18_battle_02", (x) => x.voice_18_battle[1]);
        dicGoddessVoice.Add("voice_18_battle_03", (x) => x.voice_18_battle[2]);
        dicGoddessVoice.Add("voice_18_01", (x) => x.voice_18[0]);
        dicGoddessVoice.Add("voice_18_02", (x) => x.voice_18[1]);
        dicGoddessVoice.Add("voice_18_03", (x) => x.voice_18[2]);
        dicGoddessVoice.Add("voice_result_01", (x) => x.voice_result[0]);
        dicGoddessVoice.Add("voice_result_02", (x) => x.voice_result[1]);
        dicGoddessVoice.Add("voice_result_03", (x) => x.voice_result[2]);
    }

    private void Start()
    {
        //マスターデータセット初期化
        masterGoddessDataSets = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets;
        // Ids are copied in key order so that a goddess can be picked by position.
        masterGoddessIdList = new List<int>(masterGoddessDataSets.Keys);
        OnCurrentIndexChanged(0);

        //ボタン生成
        foreach (var xKV in dicGoddessVoice)
        {
            // Copied into a loop-local so each button's delegate plays its own id.
            var voiceID = xKV.Key;
            var newButton = NGUITools.AddChild(tableButtons.gameObject, originalButton);
            newButton.SetActive(true);
            newButton.GetComponentInChildren<UILabel>().text = voiceID;
            newButton.GetComponentInChildren<UIButton>().onClick.Add(new EventDelegate(() => PlayVoice(voiceID)));
        }

        tableButtons.repositionNow = true;
    }

    public void OnClick_AddGoddessIndex()
    {
        OnCurrentIndexChanged(currentIndex + 1);
    }

    public void OnClick_SubGoddessIndex()
    {
        OnCurrentIndexChanged(currentIndex - 1);
    }

    public void OnClick_BuckButton()
    {
        Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_MENUSELECT);
    }

    /// <summary>
    /// With no goddesses, nothing changes. A negative index wraps to the last goddess, and any
    /// other index wraps by modulo: with 5 goddesses, -1 gives 4 and 5 gives 0.
    /// </summary>
    public void OnCurrentIndexChanged(int index)
    {
        var count = masterGoddessIdList.Count;

        if (count == 0)
        {
            return;
        }

        currentIndex = index < 0 ? count - 1 : index % count;

        var id = masterGoddessIdList[currentIndex];

        if (masterGoddessDataSets.ContainsKey(id))
        {
            currentGoddessData = masterGoddessDataSets[id];

            if (labelGoddessName)
            {
                labelGoddessName.text = currentGoddessData.god_name;
            }

            if (labelGoddessId)
            {
                labelGoddessId.text = id.ToString();
            }
        }
    }

    public void PlayVoice(string voiceId)
    {
        // ResetVoice runs even for an unknown id. A known id loads its file into slot 0 under
        // voiceId and plays it.
        SingletonMonoBehaviour<SoundManager>.Instance.ResetVoice();

        if (dicGoddessVoice.ContainsKey(voiceId))
        {
            var xGetVoiceFunc = dicGoddessVoice[voiceId];
            var file = xGetVoiceFunc(currentGoddessData);

            if (labelCurrentPlaying)
            {
                labelCurrentPlaying.text = file;
            }

            SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(0, voiceId, file);
            SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(0, voiceId);
        }
    }
}
