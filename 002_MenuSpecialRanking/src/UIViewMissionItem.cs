/*
 * Shows one mission row. Setup copies a MissionInfo into the title, reward, type and status
 * widgets, chooses which labels the blinking notice alternates, rewinds child tweens and starts
 * UpdateTimer every 5 seconds. For timed missions in progress, UpdateTimer rewrites the
 * remaining-time label. Once time runs out, it clears canDisplay, covers the row and hides the
 * status icon.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class UIViewMissionItem : MonoBehaviour {
    [SerializeField] private UILabel labelMissionTitle;
    [SerializeField] private UILabel labelMissionLimit;
    [SerializeField] private UILabel labelMissionReward;
    [SerializeField] private UICompositeToggle toggleMissionType;
    [SerializeField] private UICompositeToggle toggleMissionStatus;
    [SerializeField] protected UIViewReward viewReward;
    [SerializeField] private BlinkingObject blinkingNotice;
    [SerializeField] private GameObject goDisableCover;

    public MissionInfo info;

    protected virtual void Start() {
        
    }

    protected virtual void Update() {
        
    }

    // データセットアップ
    public virtual void Setup(MissionInfo info) {
        this.info = info;

        // タイトル
        if( labelMissionTitle ) {
            labelMissionTitle.text = info.missionTitle;
        }

        // 報酬文字列
        if( labelMissionReward ) {
            labelMissionReward.text = info.rewardTitle;
        }

        // ミッションタイプのアイコンを表示
        if( toggleMissionType ) {
            // The mission type enum value is used directly as the toggle index.
            toggleMissionType.indexValue = (int)info.missionType;
        }

        // ミッション状態・ミッション状態のアイコンを表示
        UpdateMissionStatus();

        // 報酬
        viewReward.Setup(info.rewardList.Count > 0 ? info.rewardList[0] : null);

        // 期限
        if( labelMissionLimit ) {
            labelMissionLimit.text = string.Empty;
            labelMissionLimit.gameObject.SetActive(true);
        }

        // 無効中カバー
        if( goDisableCover ) {
            goDisableCover.SetActive(false);
        }

        // 点滅
        if( blinkingNotice ) {
            // Normal missions and missions not in progress blink only the reward label; timed
            // missions still in progress alternate between the reward and the time limit.
            blinkingNotice.list = (info.missionType == MissionInfo.MissionType.NORMAL) || (info.status != MissionInfo.Status.IN_PROGRESS) ? new List<UIWidget>() { labelMissionReward } : new List<UIWidget> { labelMissionReward, labelMissionLimit };
        }

        // Tween
        foreach (UITweener tween in GetComponentsInChildren<UITweener>(true)) {
            tween.ResetToBeginning();
        }

        // 一応残り時間の更新もしておく（Tweenによる遅延はあるが、ミッションが切れる寸前に開いてしまった場合の対策）
        if (IsInvoking()) {
            // CancelInvoke clears any repeating timer left from an earlier Setup on this item, so
            // re-running Setup leaves a single 5-second UpdateTimer.
            CancelInvoke();
        }
        InvokeRepeating("UpdateTimer", 0, 5);
        
    }

    // ミッション状態・ミッション状態のアイコンを表示
    public void UpdateMissionStatus() {
        if( toggleMissionStatus ) {
            toggleMissionStatus.gameObject.SetActive(true);
            // A mission with no stored PlayerPrefs value for its ID and day counts as new, and a
            // new in-progress mission shows status icon 3 instead of its status value.
            bool missionNewMark = PlayerPrefs.GetInt(string.Format("UIViewMissionItem_{0}_{1}", info.missionId, info.missionDay), 0) == 0;
            toggleMissionStatus.indexValue = (info.status == MissionInfo.Status.IN_PROGRESS) && missionNewMark ? 3 : (int)info.status;
        }
    }

    // 残り時間の更新
    protected virtual void UpdateTimer() {
        if( !gameObject || null == info ) {
            return;
        }

        if( info.missionType == MissionInfo.MissionType.NORMAL ) {
            labelMissionLimit.gameObject.SetActive(false);
            return;
        }

        if( info.status == MissionInfo.Status.IN_PROGRESS ) {
            // The label uses the largest unit: 1 day 5 hours shows 1 day, 3 hours 40 minutes shows
            // 3 hours, and 20 seconds shows 1 minute because of Mathf.Max. Zero or less shows the
            // finished text, covers the row and hides the status icon.
            TimeSpan limitTime = info.endAt - DateTime.UtcNow;
	        info.canDisplay = (limitTime.TotalSeconds > 0);
            if( labelMissionLimit ) {
                var dataMessage = SingletonMonoBehaviour<MessageData>.Instance;
                if( limitTime.Days > 0 ) {
                    labelMissionLimit.text = string.Format(dataMessage.Get("menu","dc_sale_days"), limitTime.Days);
                }
                else if( limitTime.Hours > 0 ) {
                    labelMissionLimit.text = string.Format(dataMessage.Get("menu","dc_sale_hours"), limitTime.Hours);
                }
                else if( limitTime.Ticks > 0 ) {
                    labelMissionLimit.text = string.Format(dataMessage.Get("menu","dc_sale_minutes"), Mathf.Max(1, limitTime.Minutes));
                }
                else {
                    labelMissionLimit.text = dataMessage.Get("menu","mission_limit_finished");
                    if( goDisableCover ) {
                        goDisableCover.SetActive(true);
                    }
                    if( toggleMissionStatus ) {
                        toggleMissionStatus.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}
