/*
 * Builds an event's recollection screen, where cleared story stages can be replayed. SetEventData
 * must run before Start, which reads the root and event info it stores. Start wires the back
 * button, sets the titles and shows a random character drawn from the scenario divers of all
 * levels. It then stacks an optional opening button and one story button per level down a scroll
 * view. A cleared button records where to return, raises the recollection flags and starts the
 * "dive_special" event; an uncleared one only plays the NG sound. isBackRecollections is reset in
 * Awake and set true when a replay starts.
 */
using UnityEngine;
using System.Linq;

/*
 * イベント：回想シーン
 */
public class MenuSpecialRecollection : MonoBehaviour {
    //! 出現条件がクリアしたかどうか
    public static bool isBackRecollections {get;set;}

    //! 背景フレーム
    [SerializeField] private GameObject m_screen;
    //! スクロールビュー
    [SerializeField] private GameObject m_scrollObject;
    //! スクロールビュー
    [SerializeField] private UIScrollView m_scrollView;
    //! キャラ
    [SerializeField] private GameObject m_character;
    //! スクロール用ウィジェット
    [SerializeField] private UIWidget m_buttonWidget;
    //! ストーリーボタン
    [SerializeField] private GameObject m_sroryButton;
    //! オープニングボタン
    [SerializeField] private GameObject m_openingButton;
    //! バックボタン
    [SerializeField] private ButtonObject m_backButton; 
    //! サブタイトル
    [SerializeField] private UILabel m_subtitleLabel;
    //! 副題
    [SerializeField] private UILabel m_subjectLabel;

    //!< スペシャルルート
    private MenuSpecialRoot m_specialRoot = null;
    //!< 情報
    private MenuSpecialRoot.EventInfo m_info = null;
    //!< ステージタイプ
    private StageType m_stageType = StageType.Term;

    void Awake()
    {
        // Static, so the reset runs whenever a new screen instance wakes, and a stale true from an
        // earlier replay is cleared.
        isBackRecollections = false;
    }

    void Start()
    {
        //!< バックボタン登録
        if (m_specialRoot != null)
        {
            // The back button is wired only when SetEventData supplied a root, since its callback
            // goes to that root.
            m_backButton.callBack = (_dummy1,_dummy2)=>{m_specialRoot.RecollectionCallback();};
            m_backButton.enableBack();
        }

        // Without event info the screen keeps its titles and buttons empty.
        if(null == m_info)
        {
            return;
        }

        //!< タイトル
        m_subtitleLabel.text = m_info.master.title;
        //!< サブタイトル
        m_subjectLabel.text = m_info.master.sub_title;

        //!< キャラ名生成用
        System.Collections.Generic.List<int> divers = new System.Collections.Generic.List<int>();
        foreach (var level in m_info.levels)
        {
            if (level.scenario_divers != null && 0 < level.scenario_divers.Count)
            {
                divers.AddRange(level.scenario_divers);
            }

        }
        var target = divers.Distinct().ToArray();
        // Random.Range with ints excludes the upper bound, so any distinct diver can be chosen.
        // With no scenario divers, key 1 is used. Key 12 loads "chB_0012".
        int key = 0 < target.Length ? target[Random.Range(0,target.Length)] : 1;

        //!< キャラ画像
        MenuUtil.TextureASync(m_character, "character_image", string.Format("chB_{0:D4}", key), null, ".png");

        // Counts buttons placed so far; CreateButton turns it into the vertical slot.
        int index = 0;
        //!< オープニング生成
        if(m_info.master.opening_flag)
        {
            //!< ボタンを生成
            CreateButton(m_openingButton, m_info.master.id, 0, true);
            ++index;
        }

        //!< ストーリー生成
        for(int idx = m_info.levels.Count - 1; 0 <= idx; idx--)
        {
            //!< ボタンを生成
            CreateButton(m_sroryButton, m_info.levels[idx].stage_id, index, (0 < m_info.levels[idx].clearCount), idx);
            ++index;
        }

        // Run after all buttons are added so the scroll view is sized to the new content.
        m_scrollView.ResetPosition();
    }
    
    /*
     * イベント情報を設定
     */
    public void SetEventData(MenuSpecialRoot specialRoot, MenuSpecialRoot.EventInfo info, StageType type)
    {
        m_specialRoot = specialRoot;
        m_info = info;
        m_stageType = type;
    }

    /*
     * ボタン生成
     * buttonMaterial	: 生成元オブジェクト
     * stageId			: ステージID
     * count			: オープニング系は０．それ以外はオープニング＋ストーリー数を足した値
     * isClear			: クリアしているか
     * index			: ストーリーlevel配列Guard用のindex
     */
    private void CreateButton(GameObject buttonMaterial, int stageId, int count, bool isClear, int index = 0)
    {
        GameObject button = NGUITools.AddChild(m_scrollObject, buttonMaterial);
        // Slots are spaced by the widget height plus 30: with a height of 100, slot 2 sits at y =
        // -260, and x stays at 115.
        button.transform.localPosition = new Vector3(115.0f, count * -(m_buttonWidget.localSize.y + 30.0f), 0.0f);

        //!< 反映用コンポーネント
        RecollectionParts scenarioParts = button.GetComponent<RecollectionParts>();
        // A prefab without RecollectionParts is left placed but with no click handler or text.
        if (scenarioParts == null)
        {
            return;
        }

        //!< ボタンのクリックイベント登録
        if (scenarioParts.m_button != null)
        {
            // Each lambda captures its own isClear and stageId, so the check happens per button
            // when it is clicked.
            scenarioParts.m_button.callBack = (_dummy1,_dummy2)=>{
                if(isClear){
                    GlobalParamObject global = SingletonMonoBehaviour<GlobalParamObject>.Instance;
                    EventManager em = SingletonMonoBehaviour<EventManager>.Instance;
                    global.SetReturnTargetQuest(m_info.master.id, stageId, m_stageType);
                    global.isEventRecollectionFlag = true;
                    isBackRecollections = true;
                    em.reserveClearTrigger = "clear_special_stg";
                    // The return target and both flags are set before the event starts.
                    em.Start("dive_special", stageId, 0, 0, true);
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                }
                else{
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
                }
            };
        }

        //!< ウィジェットの表示
        //!< タイトル
        if (scenarioParts.m_title != null)
        {
            // Text comes from levels[index], the level array slot, not from the display slot
            // count; the opening passes 0 and so shows level 0's text.
            scenarioParts.m_title.text = m_info.levels[index].scenario_title;
        }
        //!< ステージ概要
        if (scenarioParts.m_description != null)
        {
            scenarioParts.m_description.text = m_info.levels[index].scenario_description;
        }
    }
}
