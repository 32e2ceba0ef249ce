/*
 * Overrides two ScoreBase members: aggregation is allowed only when b18 is set, and score_rate_18
 * adds a bonus based on the goddess continue count to m_score_rate_18.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ScoreEighteen : ScoreBase
{
    /// <summary>
    /// <see cref="ScoreBase.CanAggregate(ScorePointData)"/>
    /// </summary>
    public override ObscuredBool CanAggregate(ScorePointData data = null)
    {
        return b18;
    }

    /// <summary>
    /// <see cref="ScoreBase.score_rate_18"/>
    /// </summary>
    public override ObscuredFloat score_rate_18
    {
        get
        {
            int continue_cnt = Mathf.Min(SingletonMonoBehaviour<GameSystem>.Instance.field.goddessContinueCount + 1, 18);
            // continue_cnt is goddessContinueCount + 1, capped at 18. Below the cap the bonus is
            // 0.1 per count past the first: a count of 4 gives 5, so +0.4. At the cap it becomes a
            // flat +2.0 instead of 1.7.
            ObscuredFloat bonus_f = m_score_rate_18 + ((continue_cnt == 18) ? 2.0f : ((ObscuredFloat)(continue_cnt - 1) * 0.1f));
            return bonus_f;
        }
    }
}
