/*
 * Collects battle records per turn, keyed by turn number, each holding damage entries and
 * comma-joined skill text, and converts the whole list to and from JSON with LitJson. AddScoreLog
 * and AddLog both go through CheckTurn, which finds or appends the turn entry they write to.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class ScoreLog
{
    public class TurnHistory
    {
        public int t;                       // ターン数
        public int e;                       // エンパシー状態
        public List<AttackHistory> dmg;     // ダメージ履歴
        public string c;                    // スキルごとに付与されるログ
    }

    public class AttackHistory
    {
        public string tp;                   // 攻撃タイプ
        public int d;                       // ダメージ
        public long sc;                     // 加算スコア
    }

    // ログデータ
    private List<TurnHistory> m_TurnHistory = new List<TurnHistory>();

    // コンストラクタ
    public ScoreLog() { }


    // 詳細ログの取得
    public List<TurnHistory> GetTurnHistory()
    {
        return m_TurnHistory;
    }

    // ログ作成の確認
    public TurnHistory CheckTurn(int Turn)
    {
        // Linear search by turn number. A missing turn is appended with an empty damage list and
        // empty text, so later calls for the same turn reuse that entry. Entries stay in the order
        // turns were first used, not sorted by turn.
        TurnHistory turn = m_TurnHistory.Find(x => x.t == Turn);
        if (turn == null)
        {
            turn = new TurnHistory();
            turn.t = Turn;
            turn.dmg = new List<AttackHistory>();
            turn.c = string.Empty;

            m_TurnHistory.Add(turn);
        }

        return turn;
    }

    // ダメージ履歴を追加する
    public void AddScoreLog(int Turn, int GoddessCount, ATTACK_TYPE AttackType, int Damage, long AddScore)
    {
        TurnHistory turn = CheckTurn(Turn);
        if (turn == null)
        {
            Debug.LogError("failure create new turn.");
            return;
        }

        // Overwritten on every call, so the turn keeps the GoddessCount passed with its latest
        // damage entry.
        turn.e = GoddessCount;

        AttackHistory hist = new AttackHistory();
        hist.tp = AttackType.GetAlias();
        hist.d = Damage;
        hist.sc = AddScore;
        turn.dmg.Add(hist);
    }

    // ログを追加する
    public void AddLog(int Turn, string Message)
    {
        TurnHistory turn = CheckTurn(Turn);
        if (turn == null)
        {
            Debug.LogError("failure create new turn.");
            return;
        }

        // A comma goes only between messages: "a" and then "b" give "a,b".
        turn.c += (string.IsNullOrEmpty(turn.c) ? string.Empty : ",") + Message;
    }

    // Json形式でシリアライズする
    public string JsonSerialize()
    {
        return (m_TurnHistory != null) ? JsonMapper.ToJson(m_TurnHistory) : string.Empty;
    }

    // Json形式でデシリアライズする
    public void JsonDeserialize(string Texts)
    {
        // If ToObject yields null, an empty list replaces it so the other methods can keep adding
        // to m_TurnHistory.
        m_TurnHistory = LitJson.JsonMapper.ToObject<List<TurnHistory>>(Texts);
        if (m_TurnHistory == null)
        {
            m_TurnHistory = new List<TurnHistory>();
        }
    }
}
