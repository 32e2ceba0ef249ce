/*
 * Loads effect prefabs from Resources and spawns copies of them under the game's root object. Load
 * fills three kinds of table: pfEffect, indexed by EFFECT_ID; seven-entry arrays of
 * block-to-diver, diver-to-enemy and gem-break prefabs, indexed by element; and two single
 * enemy-to-life prefabs. CreateEffect maps an ID to its prefab and instantiates it.
 * CreateEffectToTarget also sets the movement target and finish callback, and CreateEffect3D
 * instantiates any given prefab at a 2D position. Load has to run before the create methods, since
 * the tables start empty.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class GameFieldEffectManager : SingletonMonoBehaviour<GameFieldEffectManager>
{
    /// <summary>
    /// Index into pfEffect. BLOCK_TO_DIVER, DIVER_TO_ENEMY and ENEMY_TO_LIFE are instead resolved
    /// to the element or single prefabs in CreateEffect, and MAX sizes the table.
    /// </summary>
    public enum EFFECT_ID
    {
        PTCL_A = 0,
        PTCL_ENEMY_POISON,
        PTCL_DIVER_POISON,
        COMBO,
        CONNECT,
        RAINBOW_DROP,
        CHANGE,
        BOX,
        COMBO_ADD,
        ENEMY_GUARD_GEM,
        ENEMY_GUARD_BREAK,
        GEM_CHANGE_DUST,
		GEM_LOCK,
		GEM_LOCK_ON,
		GEM_LOCK_BREAK,
        BLOCK_TO_DIVER,
        DIVER_TO_ENEMY,
        ENEMY_TO_LIFE,

        MAX
    }

    private GameObject effectEtoL;
	/// <summary>
	/// Loaded and exposed through EffectEtoLForBlock, but not chosen by CreateEffect.
	/// </summary>
	private GameObject effectEtoLForBlock;

    private GameObject[] pfEffect = new GameObject[(int)EFFECT_ID.MAX];

    /// <summary>
    /// Indexed by (int)ELEMENT, so element values must lie from 0 to 6.
    /// </summary>
    private GameObject[] effectBtoD = new GameObject[7];

    private GameObject[] effectDtoE = new GameObject[7];

    public GameObject[] effectBreak = new GameObject[7];

    public GameObject[] PfEffect { get { return pfEffect; } }
    public GameObject[] EffectBtoD { get { return effectBtoD; } }
    public GameObject[] EffectDtoE { get { return effectDtoE; } }
    public GameObject[] EffectBreak { get { return effectBreak; } }
    public GameObject EffectEtoL { get { return effectEtoL; } }
	public GameObject EffectEtoLForBlock{get {return effectEtoLForBlock; }}


	void Start()
	{
	}

	void Update()
	{
	}

    /// <summary>
    /// Each call reloads every entry, replacing the previous references.
    /// </summary>
    public void Load()
    {
        pfEffect[(int)EFFECT_ID.PTCL_A] = Resources.Load("ptcl/PtclMoveTargetA") as GameObject;
        pfEffect[(int)EFFECT_ID.PTCL_ENEMY_POISON] = Resources.Load("INGame/Enemy_attack_poison") as GameObject;
        pfEffect[(int)EFFECT_ID.PTCL_DIVER_POISON] = Resources.Load("INGame/PtclMoveAttack_poison") as GameObject;
        pfEffect[(int)EFFECT_ID.COMBO] = Resources.Load("combo_time") as GameObject;
        pfEffect[(int)EFFECT_ID.RAINBOW_DROP] = Resources.Load("INGame/Effect_Gem_Rainbow_Drop") as GameObject;
        pfEffect[(int)EFFECT_ID.CHANGE] = Resources.Load("INGame/FX_Gem_Change_01") as GameObject;
        pfEffect[(int)EFFECT_ID.BOX] = Resources.Load("INGame/get_treasure_root") as GameObject;
        pfEffect[(int)EFFECT_ID.COMBO_ADD] = Resources.Load("INGame/fx_combogem_add") as GameObject;
        pfEffect[(int)EFFECT_ID.ENEMY_GUARD_GEM] = Resources.Load("chara/osawari_gem_fx") as GameObject;
        pfEffect[(int)EFFECT_ID.ENEMY_GUARD_BREAK] = Resources.Load("INGame/fx_osawari_br") as GameObject;
        pfEffect[(int)EFFECT_ID.GEM_CHANGE_DUST] = Resources.Load("INGame/Effect_GemChangeDust_001") as GameObject;
        pfEffect[(int)EFFECT_ID.GEM_LOCK] = Resources.Load("INGame/Gem_Lock_Obj") as GameObject;
		pfEffect[(int)EFFECT_ID.GEM_LOCK_ON] = Resources.Load("INGame/FX_GemLock_ON") as GameObject;
		pfEffect[(int)EFFECT_ID.GEM_LOCK_BREAK] = Resources.Load("INGame/FX_GemLock_Break") as GameObject;

        // Entry order must follow the ELEMENT integer values, since CreateEffect indexes by them.
        effectBtoD[0] = Resources.Load("INGame/PtclMoveTarget_w") as GameObject;
        effectBtoD[1] = Resources.Load("INGame/PtclMoveTarget_r") as GameObject;
        effectBtoD[2] = Resources.Load("INGame/PtclMoveTarget_b") as GameObject;
        effectBtoD[3] = Resources.Load("INGame/PtclMoveTarget_g") as GameObject;
        effectBtoD[4] = Resources.Load("INGame/PtclMoveTarget_p") as GameObject;
		effectBtoD[5] = Resources.Load("INGame/PtclMoveTarget_h") as GameObject;
		effectBtoD[6] = Resources.Load("INGame/PtclMoveTarget_7") as GameObject;

        effectDtoE[0] = Resources.Load("INGame/PtclMoveAttack_w") as GameObject;
        effectDtoE[1] = Resources.Load("INGame/PtclMoveAttack_r") as GameObject;
        effectDtoE[2] = Resources.Load("INGame/PtclMoveAttack_b") as GameObject;
        effectDtoE[3] = Resources.Load("INGame/PtclMoveAttack_g") as GameObject;
        effectDtoE[4] = Resources.Load("INGame/PtclMoveAttack_p") as GameObject;
		effectDtoE[5] = Resources.Load("INGame/PtclMoveAttack_h") as GameObject;
		effectDtoE[6] = Resources.Load("INGame/PtclMoveAttack_7") as GameObject;

        effectBreak[0] = Resources.Load("INGame/FX_Gem_Break_w") as GameObject;
        effectBreak[1] = Resources.Load("INGame/FX_Gem_Break_r") as GameObject;
        effectBreak[2] = Resources.Load("INGame/FX_Gem_Break_b") as GameObject;
        effectBreak[3] = Resources.Load("INGame/FX_Gem_Break_g") as GameObject;
        effectBreak[4] = Resources.Load("INGame/FX_Gem_Break_p") as GameObject;
		effectBreak[5] = Resources.Load("INGame/FX_Gem_Break_h") as GameObject;
		effectBreak[6] = Resources.Load("INGame/FX_Gem_Break_m") as GameObject;

      	effectEtoL = Resources.Load("INGame/PtclMoveTarget_en") as GameObject;
  		effectEtoLForBlock = Resources.Load("INGame/PtclMoveTarget_en_Block") as GameObject;
    }

    /// <summary>
    /// Element only matters for the two element-indexed IDs and defaults to BLUE.
    /// </summary>
    public GameObject CreateEffect(EFFECT_ID EffectId, Vector3? StartPos = null, ELEMENT Element = ELEMENT.BLUE)
    {
        GameObject res = null;
        GameObject effect = null;
        switch (EffectId)
        {
            case EFFECT_ID.BLOCK_TO_DIVER:
                res = effectBtoD[(int)Element];
                break;
            case EFFECT_ID.DIVER_TO_ENEMY:
                res = effectDtoE[(int)Element];
                break;
            case EFFECT_ID.ENEMY_TO_LIFE:
                res = effectEtoL;
                break;
            // Every other ID reads pfEffect, which holds null for any slot Load does not fill,
            // such as CONNECT.
            default:
                res = PfEffect[(int)EffectId];
                break;
        }

        // A null prefab makes the method return null without instantiating anything.
        if (res != null)
        {
            effect = (GameObject)GameObject.Instantiate(res, Vector3.zero, Quaternion.identity);
            // Parenting before positioning means the final world position is StartPos, or the
            // origin when none is given.
            effect.transform.parent = GameSystem.Instance.RootGameObject.transform;
            effect.transform.position = StartPos.HasValue ? StartPos.Value : Vector3.zero;
        }
        return effect;
    }

    public PtclMoveTarget CreateEffectToTarget(EFFECT_ID EffectId, Vector3 StartPos, Vector3 TargetPos, ELEMENT Element = ELEMENT.BLUE, Action FinishCallback = null)
    {
        // TargetPos and FinishCallback are set right after spawning, on the PtclMoveTarget
        // component the prefab carries.
        GameObject effect = CreateEffect(EffectId, StartPos, Element);
        PtclMoveTarget ptcl = effect.GetComponent<PtclMoveTarget>();
        ptcl.TargetPos = TargetPos;
        ptcl.FinishCallback = FinishCallback;
        return ptcl;
    }

    /// <summary>
    /// Instantiates the given prefab rather than a table entry, parents it under the root, and
    /// moves it to pos in x and y only.
    /// </summary>
    public GameObject CreateEffect3D(Vector3 pos, GameObject eff)
    {
        GameObject effect = (GameObject)GameObject.Instantiate(eff, Vector3.zero, Quaternion.identity);
		effect.transform.parent = GameSystem.Instance.RootGameObject.transform;
		// z is kept from the instance, so callers cannot move the effect in depth through pos.
		effect.transform.position = new Vector3(pos.x, pos.y, effect.transform.position.z);
        return effect;
    }
}
