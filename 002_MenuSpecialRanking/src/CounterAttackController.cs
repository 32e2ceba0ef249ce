using UnityEngine;

/// <summary>
/// カウンター攻撃の外周のコントローラ
/// </summary>
public class CounterAttackController : MonoBehaviour
{
    /// <summary>
    /// アニメーター
    /// </summary>
    Animator animator = null;

    /// <summary>
    /// 残りのターン数
    /// </summary>
    public int TurnCount { get; private set; }

    /// <summary>
    /// 現在のアニメーション
    /// </summary>
    Animator myAnimator => animator ?? (animator = GetComponent<Animator>());

    /// <summary>
    /// アニメーション完了時の動作
    /// </summary>
    System.Action OnAnimationEnded = null;


    /// <summary>
    /// ターン数のテキスト
    /// </summary>
    [SerializeField] UILabel count = null;

    /// <summary>
    /// ターン数を設定する
    /// </summary>
	public void SetCount(int count)
    {
        // Returning early when the value is unchanged skips the label write. A negative count is
        // clamped only after this check, so any negative value still reaches the label as 0.
        if (TurnCount == count)
            return;

        // マイナスの場合は、0になるように設定する
        count = count < 0 ? 0 : count;

        TurnCount = count;
        this.count.text = count.ToString();
    }

    /// <summary>
    /// ターンを進める
    /// </summary>
    public void AddTurn(int addTurnCount = 1)
    {
        // A negative addTurnCount raises the count instead of lowering it. The result never goes
        // below 0, because SetCount clamps it.
        SetCount(TurnCount - addTurnCount);
    }

    /// <summary>
    /// 残りのターン数が0以下かどうかを確認する
    /// </summary>
    public bool IsTurnZero() { return TurnCount <= 0; }


    /// <summary>
    /// 開始
    /// </summary>
    public void PlayStart()
    {
        myAnimator.SetTrigger("start");
    }

    /// <summary>
    /// 終了
    /// </summary>
    public void PlayEnd(System.Action action)
    {
        myAnimator.SetTrigger("end");
        // The callback is stored after the trigger is set. It is run by AnimationEnded, and each
        // PlayEnd call replaces the one stored before.
        OnAnimationEnded = action;
    }

    /// <summary>
    /// 攻撃実行
    /// </summary>
    public void PlayExec()
    {
        myAnimator.SetBool("isAttacking", true);
    }

    /// <summary>
    /// 攻撃終了
    /// </summary>
    public void EndExec()
    {
        myAnimator.SetBool("isAttacking", false);
    }

    /// <summary>
    /// アニメーション終了の実行
    /// </summary>
    public void AnimationEnded()
    {
        // This runs the callback left by the last PlayEnd call.
        OnAnimationEnded.Exec();
    }
}
