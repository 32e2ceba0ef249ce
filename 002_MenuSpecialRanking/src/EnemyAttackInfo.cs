/*
 * Builds and drives two overlay widgets for enemy messages: a warning banner whose two labels
 * carry the same text, and a speech balloon. The constructor instantiates both prefabs and caches
 * their labels, so SetWarning and SetBalloon only change text and the Animator "show" flags. Each
 * widget remembers which enemy last showed it, so a hide request from another enemy leaves the
 * current text up, while a negative enemy ID hides it regardless. The warning also drives a
 * "switch" flag on the score_root object.
 */
using UnityEngine;
using System;

public class EnemyAttackInfo
{
    private GameObject warning_root;
    private GameObject balloon_root;
    private GameObject[] warning_txt = new GameObject[2];
    private UILabel[] warning_label = new UILabel[2];
    private UILabel balloon_label;

    private GameObject score_root;
	int dispEnemyID;
	int dispEnemyGUID;
	int dispBalloonEnemyID;

	public EnemyAttackInfo()
	{
        // 警告ラベルのアニメーションを開始

        if (warning_root != null)
        {
            UnityEngine.Object.Destroy(warning_root);
            warning_root = null;
        }

        // Panel_Top must exist when this is constructed, and the children warning_txt_1 and
        // warning_txt_2 are looked up by name, so renaming them in the prefab breaks the Find
        // calls below.
        warning_root = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Top, Resources.Load("warning_root") as GameObject);
        warning_txt[0] = warning_root.transform.Find("warning_txt_1").gameObject;
        warning_txt[1] = warning_root.transform.Find("warning_txt_2").gameObject;
        for(int i=0;i<2;i++){
            warning_label[i] = warning_txt[i].GetComponent<UILabel>();
        }


        LabelScrollController con0 = warning_txt[0].GetComponent<LabelScrollController>();
        LabelScrollController con1 = warning_txt[1].GetComponent<LabelScrollController>();
        // The two scroll controllers are linked to each other with opposite boolean flags, so they
        // work as a pair rather than independently.
        con0.SetAnother(con1, false);
        con1.SetAnother(con0, true);

        // 台詞吹き出しのアニメーションを開始
        if (balloon_root != null)
        {
            UnityEngine.Object.Destroy(balloon_root);
            balloon_root = null;
        }
        balloon_root = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_TopBottom, Resources.Load("balloon_root") as GameObject);
        balloon_label = balloon_root.transform.Find("pos_scale/Label").gameObject.GetComponent<UILabel>();

        // Found by global name, so an object called score_root must already be in the scene;
        // SetWarning uses its Animator in both branches.
        score_root = GameObject.Find("score_root");

    }

	// 警告ラベル
	public void SetWarning(string text, int enemyID, int enemy_guid = -1)
	{
		bool show = true;
		if (string.IsNullOrEmpty(text)) {
			show = false;
		}
		if (show) {
			//警告テキストを表示
			dispEnemyID = enemyID;
			// The GUID defaults to -1, so a caller that never passes one is matched later by enemy
			// ID alone, e.g. shown as (3, -1) and cleared by SetWarning("", 3).
			dispEnemyGUID = enemy_guid;

            warning_root.GetComponent<Animator>().SetBool("show", true);

            for (int i = 0; i < 2; ++i)
            {
                warning_label[i].text = text;

                LabelScrollController labelScrollCon = warning_txt[i].GetComponent<LabelScrollController>();
                if(labelScrollCon != null){
                    labelScrollCon.SetString(text);
                    labelScrollCon.SetStopTime(1.0f);
                    labelScrollCon.Reset();
                }
            }


            score_root.GetComponent<Animator>().SetBool("switch", true);



		} else { //警告を消す
			// Only the enemy that raised the warning, with the same ID and GUID, or a negative ID
			// clears it; the score_root switch is reset to false either way.
			if ((dispEnemyID == enemyID && dispEnemyGUID == enemy_guid) 
				|| enemyID < 0) { //警告を消去すべき対象

                warning_label[0].text = string.Empty;
                warning_label[1].text = string.Empty;
				warning_root.GetComponent<Animator>().SetBool("show", false);
            }
            score_root.GetComponent<Animator>().SetBool("switch", false);
		}
	}
    // 台詞吹き出し
    public void SetBalloon(string text, int enemyID)
    {
        bool show = true;

        if (string.IsNullOrEmpty(text))
        {
            show = false;
        }
        if (show)
        {
            //台詞を表示
            dispBalloonEnemyID = enemyID;
            balloon_label.text = text;
            balloon_root.GetComponent<Animator>().SetBool("show", true);
        }
        else
        { //台詞を消す
            // Balloon ownership is tracked by enemy ID only; no GUID is compared here.
            if (dispBalloonEnemyID == enemyID
                || enemyID < 0)
            { //台詞を消去すべき対象
                balloon_label.text = string.Empty;
                balloon_root.GetComponent<Animator>().SetBool("show", false);
            }
        }
    }
}
