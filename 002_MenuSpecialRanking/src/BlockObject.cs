/*
 * Holds the state of one cell on a block grid: status bit flags, a second set of field flags,
 * element, positions, links to other cells, and the Unity GameObjects attached to the cell. Status
 * is read and changed through the Test, Set, Clear and Equal pairs. Attached objects are owned by
 * one cell at a time. Copy and MoveBindObject hand them to this instance and drop the source's
 * references, while Release destroys them before resetting the fields. Grid coordinates can be
 * packed into a single int and unpacked again.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlockObject
{
	/// <summary>
	/// Each of bits 0 through 29 belongs to exactly one named flag, and the list is not in bit
	/// order. BLOCK_GEM is an alias with the same value as BLOCK_IDLE (2). BLOCK_SKILL combines two
	/// flags (128 | 256 = 384), so testing it matches either skill state.
	/// </summary>
	public enum BLOCK_STATUS : int
	{
		ZERO            = 0,
		BLOCK_NONE      = 1 << 0,
		BLOCK_IDLE      = 1 << 1,
		BLOCK_MOVE      = 1 << 2,
		BLOCK_DELETE    = 1 << 3,
		BLOCK_NOBLOCK   = 1 << 4,
		BLOCK_SKILL_SELECT =   1 << 7,
		BLOCK_SKILL_RESERVE =  1 << 8,
		BLOCK_ITEM =           1 << 9,
		BLOCK_CONNECT =        1 << 10,
		BLOCK_SELECTED =       1 << 11,
		BLOCK_ENEMY_HEAL =     1 << 12,
		BLOCK_ENEMY_ATTACK =   1 << 13,
		BLOCK_LOCK =           1 << 20,
		BLOCK_GUARD =          1 << 21,
		BLOCK_POWER_UP =       1 << 22,
		BLOCK_POISON =         1 << 23,
		BLOCK_CANNON =         1 << 24,
		BLOCK_CANT_BREAK =     1 << 25,
		BLOCK_BLACKHOLE =      1 << 26,
		// 主に対象外のマスの判定に使う状態
		BLOCK_FIXED =          1 << 5,
		BLOCK_ATTACK =         1 << 6,
		BLOCK_SP =             1 << 14,
		BLOCK_ANIM =           1 << 15,
		BLOCK_GATE =           1 << 16,
		BLOCK_BREAK =          1 << 17,
		BLOCK_DROP =           1 << 18,
		BLOCK_ORBIT =          1 << 19,
		STEALTH =              1 << 27,
		BLOCK_DAMAGE =         1 << 28,
		BLOCK_BIND =           1 << 29,
		BLOCK_GEM =            BLOCK_IDLE,
		BLOCK_SKILL =          BLOCK_SKILL_SELECT | BLOCK_SKILL_RESERVE,
	}

	/// <summary>
	/// A flag word kept apart from the block status in fstat, so marking a cell never disturbs its
	/// block bits.
	/// </summary>
	public enum FIELD_STATUS : int
	{
		ZERO            = 0,
		MARKED          = 1 << 0,
		RANGE           = 1 << 1,
	}

	public FIELD_STATUS fstat;
	public BLOCK_STATUS stat = BLOCK_STATUS.BLOCK_NONE;
	public ELEMENT element		= ELEMENT.NONE;
	public Vector2 position		= new Vector2( 0.0f, 0.0f );
	public Vector2 offset		= new Vector2 (0.0f,0.0f);
	public Vector2 position2D	= new Vector2( 0.0f, 0.0f );
	public Vector3 position3D	= new Vector3( 0.0f, 0.0f, 0.0f );
	public int dir		= 0;
	public BlockObject reserved = null;
	public BlockObject moveTo = null;
	/// <summary>
	/// Holds at most one effect object per runtime type. The EnemyAttack overloads key on
	/// GetType(), so each attack subclass gets its own slot.
	/// </summary>
	private Dictionary<System.Type, GameObject> effect = new Dictionary<System.Type, GameObject>();
	public GameObject item		= null;
	public float vel,mov;
	public int dirSwitch;

	public int findFlag = 0;
	public int on_count = 0;

	public float bound_v = 0.0f;
	public float bound_l = 0.0f;
	public int bound_se = 0;
	
	public int uid = -1;
	
	// Enemy parameter.
	public int enemy_power = 0;
	public int enemy_guid = -1;
	public int hit_count = 0;
	public int hit_turn = 0;
	
	// Power up element. it would be gem's element.
	public int specialPow = 0;

	// Enemy sp attack element.
	public ELEMENT enemy_element = ELEMENT.NONE;

	public int select_dx = 0;
	public int select_dy = 0;

	public int select_count = 0;

	public int fixed_count = 0;

	public GameObject gem_effect = null;

	public GameObject combo_number = null;
	public GameObject connect_number = null;
	public delegate void callbackBreak(int x, int y);
	public callbackBreak cbBreak;
	
	public System.Action playDamageSE = null;


	public GameFieldEffectManager.EFFECT_ID attackEffect = GameFieldEffectManager.EFFECT_ID.PTCL_A;



	public BlockObject ()
	{
		stat		= BLOCK_STATUS.BLOCK_NONE;
		element		= ELEMENT.NONE;
		position	= new Vector2( 0, 0 );
		offset		= new Vector2 (0.0f, 0.0f);
		dir			= 0;
		reserved	= null;
		moveTo		= null;
		effect.Clear();
		item		= null;
		vel = mov = 0.0f;
		dirSwitch = 0;
		gem_effect = null;
		combo_number = null;
		connect_number = null;
		cbBreak = null;
		specialPow = 0;	
	}

	~BlockObject ()
	{
	}
	
	/// <summary>
	/// Readies a cell as an idle block at pos and resets its per-block counters. Unlike InitParam,
	/// it leaves element, effects and uid untouched.
	/// </summary>
	public void Init( Vector2 pos )
	{
		stat = BLOCK_STATUS.BLOCK_IDLE;
		position = pos;
		reserved = null;
		moveTo = null;
		fixed_count = 0;
		select_count = 0;
		hit_count = 0;
		hit_turn = 0;
		specialPow = 0;
	}
	
	public void InitStat()
	{
		stat = BLOCK_STATUS.BLOCK_IDLE;
		fstat = FIELD_STATUS.ZERO;
	}
	
	/// <summary>
	/// Returns the cell to BLOCK_NONE with uid -1. It clears effect and item without destroying
	/// them, so Release runs ReleaseBindObject first.
	/// </summary>
	public void InitParam()
	{
		stat		= BLOCK_STATUS.BLOCK_NONE;
		element		= ELEMENT.NONE;
		offset		= new Vector2(0.0f, 0.0f);
		dir			= 0;
		reserved	= null;
		moveTo		= null;
		effect.Clear();
		item		= null;
		vel = mov = 0.0f;
		bound_v = 0.0f;
		bound_l = 0.0f;
		bound_se = 0;
		uid = -1;
		
		enemy_guid = -1;

		specialPow = 0;
		
		fixed_count = 0;
		select_count = 0;
		hit_count = 0;
		hit_turn = 0;
	}

	/// <summary>
	/// Copies the source's values but keeps this cell's own position. The effect, item, gem_effect,
	/// cbBreak and combo_number are then moved, and the source's references are cleared. The
	/// dictionary is rebuilt as a new instance so that clearing obj.effect afterwards leaves this
	/// copy intact.
	/// </summary>
	public void Copy( BlockObject obj )
	{
		stat	= obj.stat;
		element	= obj.element;
		offset	= obj.offset;
		dir		= obj.dir;
		reserved= obj.reserved;
		moveTo	= obj.moveTo;
		vel		= obj.vel;
		mov		= obj.mov;
		bound_v 	= obj.bound_v;
		bound_l 	= obj.bound_l;
		bound_se 	= obj.bound_se;
		uid = obj.uid;
		
		enemy_guid = obj.enemy_guid;
		specialPow = obj.specialPow;


		fixed_count = obj.fixed_count;
		select_count = obj.select_count;

		hit_count = obj.hit_count;
		hit_turn = obj.hit_turn;
		
		effect		= new Dictionary<System.Type, GameObject>(obj.effect);
		item		= obj.item;
		gem_effect   = obj.gem_effect;
		cbBreak = obj.cbBreak;
		combo_number = obj.combo_number;
		
		obj.effect.Clear();
		obj.item	= null;
		obj.gem_effect = null;
		obj.cbBreak = null;
		obj.combo_number = null;		
	}
	
	/// <summary>
	/// Order matters here. InitParam alone would drop the item and effect references without
	/// destroying the objects they point to.
	/// </summary>
	public void Release()
	{
		ReleaseBindObject();
		InitParam();
	}
	
	public void ReleaseBindObject()
	{
		ClearEffect();
		
		if( item != null ) GameObject.Destroy( item );
		if( gem_effect != null ) GameObject.Destroy(gem_effect);
		if( combo_number != null ) GameObject.Destroy(combo_number);
		if( connect_number != null ) GameObject.Destroy(connect_number);

		hit_count = 0;
		hit_turn = 0;
		specialPow = 0;
		gem_effect = null;
		effect.Clear();
		item		= null;

		playDamageSE = null;
		attackEffect = GameFieldEffectManager.EFFECT_ID.PTCL_A;
		cbBreak = null;
	}
	
	/// <summary>
	/// Takes over the attached objects the same way Copy does and also copies hit_count. The
	/// source's hit_count is left as it was.
	/// </summary>
	public void MoveBindObject( BlockObject obj )
	{
		effect		= new Dictionary<System.Type, GameObject>(obj.effect);
		item		= obj.item;
		gem_effect   = obj.gem_effect;
		cbBreak = obj.cbBreak;
		combo_number = obj.combo_number;
		hit_count = obj.hit_count;
		
		obj.effect.Clear();
		obj.item	= null;
		obj.gem_effect = null;
		obj.cbBreak = null;
		obj.combo_number = null;
	}
		
	public void Show( bool bShow )
	{
	}

	public Vector2 GetOffset()
	{
		return offset;
	}

	public void SetOffset(Vector2 offset)
	{
		this.offset = offset;
	}
	
	public Vector2 GetPosition()
	{
		return position;
	}
	
	/// <summary>
	/// The cast truncates toward zero, so a position of 2.7 gives 2.
	/// </summary>
	public int GetX()
	{
		return (int)position.x;
	}
	
	public int GetY()
	{
		return (int)position.y;
	}

	public ELEMENT getElement()
	{
		return element;
	}

	public void setElement(ELEMENT element)
	{
		this.element = element;
	}

	public BLOCK_STATUS getStatus()
	{
		return stat;
	}

	public void setStatus(BLOCK_STATUS status)
	{
		this.stat = status;
	}

	public int getDir()
	{
		return dir;
	}

	public void setDir(int dir)
	{
		this.dir = dir;
	}

	public BlockObject getReserved()
	{
		return reserved;
	}

	public void setReserved(BlockObject obj )
	{
		reserved = obj;
	}

	public BlockObject getMoveTo()
	{
		return moveTo;
	}

	public void setMoveTo(BlockObject obj )
	{
		moveTo = obj;
	}

	/// <summary>
	/// True if any bit in the argument is set. For example, with stat = BLOCK_IDLE | BLOCK_LOCK,
	/// Test(BLOCK_LOCK) is true but Equal(BLOCK_IDLE) is false, because Equal needs the whole word
	/// to match.
	/// </summary>
	public bool Test( BLOCK_STATUS stat )
	{
		return ( stat & this.stat) != 0? true:false;
	}

	public bool Equal( BLOCK_STATUS stat )
	{
		return stat == this.stat ? true : false;
	}

	public bool Equal( ELEMENT elem )
	{
		return elem == element ? true : false;
	}

	public void Set( BLOCK_STATUS stat )
	{
		this.stat |= stat;
	}

	/// <summary>
	/// Clears every bit in the argument, so Clear(BLOCK_SKILL) removes both skill flags at once.
	/// </summary>
	public void Clear( BLOCK_STATUS stat )
	{
		this.stat &= ~stat;
	}

	public bool Test( FIELD_STATUS stat )
	{
		return ( stat & fstat) != 0? true:false;
	}
	
	public bool Equal( FIELD_STATUS stat )
	{
		return stat == this.fstat ? true : false;
	}
	
	public void Set( FIELD_STATUS stat )
	{
		fstat |= stat;
	}

	public void Clear( FIELD_STATUS stat )
	{
		fstat &= ~stat;
	}
	
	public GameObject GetEffect(EnemyAttack enemyAttack)
	{
		return GetEffect(enemyAttack.GetType());
	}
	
	public GameObject GetEffect(System.Type type)
	{
		if(!effect.ContainsKey(type))
			return null;
		
		return effect[type];
	}
	
	public void SetEffect(EnemyAttack enemyAttack, GameObject obj, bool isReplace = false)
	{
		SetEffect(enemyAttack.GetType(), obj, isReplace);
	}
	
	/// <summary>
	/// A null obj removes the existing effect of that type and destroys it. If the slot is already
	/// taken, the old object is kept unless isReplace is set, in which case the old object is
	/// destroyed first.
	/// </summary>
	public void SetEffect(System.Type type, GameObject obj, bool isReplace = false)
	{
		if(obj == null)
		{
			RemoveEffect(type, true);
			return;
		}

		if(effect.ContainsKey(type))
		{
			if(!isReplace)
				return;
			
			RemoveEffect(type, true);
		}
		
		effect.Add(type, obj);
	}
	
	public void RemoveEffect(EnemyAttack enemyAttack, bool isDestroy = true )
	{
		RemoveEffect(enemyAttack.GetType(), isDestroy);
	}
	
	/// <summary>
	/// When isDestroy is false, the entry is only dropped from the dictionary and the caller keeps
	/// responsibility for the object.
	/// </summary>
	public void RemoveEffect(System.Type type, bool isDestroy = true )
	{
		if(!effect.ContainsKey(type))
			return;
	
		if(isDestroy)
			GameObject.Destroy(GetEffect(type));
		
		effect.Remove(type);
	}
	
	public void ClearEffect()
	{
		foreach(KeyValuePair<System.Type, GameObject> pair in effect)
		{
			GameObject.Destroy(pair.Value);
		}
		effect.Clear();
	}
	
	/// <summary>
	/// Moves every effect, the gem_effect and the item to the same local position.
	/// </summary>
	public void MoveEffect(Vector2 position)
	{
		foreach(KeyValuePair<System.Type, GameObject> pair in effect)
		{
			if(pair.Value != null)
				pair.Value.transform.localPosition = position;
		}
		
		if(gem_effect != null)
			gem_effect.transform.localPosition = position;

		if(item != null)
			item.transform.localPosition = position;
	}
	/// <summary>
	/// Expects every direct child of gem_effect to carry a Renderer. GetComponent returns null
	/// otherwise, and setting enabled would then throw.
	/// </summary>
	public void ActiveEffect(bool Active)
	{
		if(gem_effect != null)
		{
			foreach(Transform child in gem_effect.transform)
				child.GetComponent<Renderer>().enabled = Active;
		}
	}
	
	public int GetEffectCount()
	{
		return effect.Count;
	}
	
	/// <summary>
	/// False when the BLOCK_NONE or BLOCK_NOBLOCK bit is set, whatever other bits are present.
	/// </summary>
	public bool IsBlock()
	{
		return Test( BLOCK_STATUS.BLOCK_NONE | BLOCK_STATUS.BLOCK_NOBLOCK ) ? false : true;
	}
	
	/// <summary>
	/// Needs all three: a normal element as judged by ElementUtil, no effects and no item.
	/// </summary>
	public bool IsNormal()
	{
		if(ElementUtil.IsNormal(element) == false)
			return false;
		
		if(effect.Count > 0)
			return false;
	
		if(item != null)
			return false;
		
		return true;
	}
	
	/// <summary>
	/// The element check alone is not enough. The cell must also be idle or hold an item.
	/// </summary>
	public bool IsEnemySp()
	{
		if(ElementUtil.IsEnemySp(element) == false)
			return false;
		
		if( Test( BLOCK_STATUS.BLOCK_IDLE | BLOCK_STATUS.BLOCK_ITEM ) == false )
			return false;
		
		return true;
	}
	
	/// <summary>
	/// True if any effect is attached or the element is PURPLE.
	/// </summary>
	public bool IsTrapBlock()
	{
		if(effect.Count > 0 || ElementUtil.Equal(element, ELEMENT.PURPLE))
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Only the BLOCK_POISON bit decides this, and ResetBreakBlock clears that bit.
	/// </summary>
	public bool IsBreakAttackAfterBlock()
	{
		return !Test( BLOCK_STATUS.BLOCK_POISON );
	}

	public void ResetBreakBlock()
	{
		Clear( BLOCK_STATUS.BLOCK_POISON );
	}

	public int PackedXY()
	{
		return PackedXY( GetX(), GetY() );
	}

	/// <summary>
	/// x must lie in 0..65535, since a larger or negative x would spill into the y bits. For
	/// example, x = 3 and y = 5 give 3 | 327680 = 327683.
	/// </summary>
	public static int PackedXY( int x, int y )
	{
		return x | (y << 16);
	}
	
	static public int  UnPackedX( int xy )
	{
		return   xy& 0xffff;
	}
	
	static public int UnPackedY( int xy )
	{
		// Masking after the shift keeps y at 16 bits even when the packed value is negative. For
		// example, 327683 >> 16 gives 5.
		return   (xy >> 16) & 0xffff;
	}

	static public void UnPackedXY( int xy, ref int x, ref int y )
	{
		x = UnPackedX(xy);
		y = UnPackedY(xy);
	}

}
