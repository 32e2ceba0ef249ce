/// <summary>
/// 敵の攻撃 睡眠
/// </summary>
public class EnemyAttackHypnosis : EnemyAttackDiverStatusChange
{
    public EnemyAttackHypnosis()
    {
        // pfEffectGen is a one-time effect added when sleep starts, and pfEffect is the status
        // effect that stays on the diver's face icon.
        pfEffectGen = UnityEngine.Resources.Load("INGame/FX_DM_Sleep") as UnityEngine.GameObject;
        pfEffect = UnityEngine.Resources.Load("INGame/FX_Status_Sleep_01") as UnityEngine.GameObject;
        applySEName = "hypnosis";
        // Whenever the field raises OnDiverDamaged, Cancel is called, so damage to a diver ends
        // this status.
        SingletonMonoBehaviour<GameSystem>.Instance.field.OnDiverDamaged += () => Cancel();
    }

    ~EnemyAttackHypnosis()
    {
    }

    public override bool UpdateField()
    {
        // Diverの状態を操作しているため
        return false;
    }

    //-------------------------------------------------------------------------
    //ステータスが入るときのダイバーとエフェクトの操作
    //-------------------------------------------------------------------------
    protected override void setEffect(DiverObject diver,
        EnemyAttackDiverStatusChange.BadStatusInfo info)
    {

        UnityEngine.GameObject iconObject = diver.GetFaceIconObject();

        // The status effect is placed under the face icon, so it follows the icon.
        UnityEngine.GameObject statusEffect
            = NGUITools.AddChild(iconObject, this.pfEffect);

        {
            UnityEngine.GameObject targetEffectObj
                = this.pfEffect.transform.Find("01_Smork").gameObject;

            UnityEngine.GameObject effectObj
                = statusEffect.transform.Find("01_Smork").gameObject;

            if (effectObj != null)
            {
                // Each instance child gets the layer of the matching prefab child, which keeps the
                // smoke and "Zzz" parts on the layer the prefab defines.
                MenuUtil.SetLayer(effectObj, targetEffectObj.layer);
            }
        }

        {
            UnityEngine.GameObject targetEffectObj
                = this.pfEffect.transform.Find("02_Zzz").gameObject;

            UnityEngine.GameObject effectObj
                = statusEffect.transform.Find("02_Zzz").gameObject;

            if (effectObj != null)
            {
                MenuUtil.SetLayer(effectObj, targetEffectObj.layer);
            }
        }

        diver.StatusEffect = statusEffect;
        // LOCK is the status set while asleep, and StatusEffect holds the looping effect for the
        // diver.
        diver.Status = DiverObject.STATUS.LOCK;

        // The start effect is added next to the status effect and is not stored anywhere.
        NGUITools.AddChild(iconObject, this.pfEffectGen);
    }
}
