/*
 * Skill that, after StartSkill and texture loading, plays its cut-in on one Update call and on the
 * next breaks blocks on the 7×9 field and returns MOVE_BLOCK. The type string picks a predicate
 * over block elements: all, all but the skill's own element, all but the listed colors, only the
 * listed colors, or num random colors from the list. Each choice ends in BreakBlock, which applies
 * the predicate to every occupied cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkillAllBreak : Skill
{
	private bool b_Active = false;
	private bool b_Ready = false;
	private string type;
	private int num;
	private string rm_color;
	public SkillAllBreak(int skillID, int imageID, int elementID, string type, string rm_color, int num)
	{
		this.Id = skillID;
		this.ElementID = elementID;
		this.type = type;
		this.rm_color = rm_color;
		this.num = num;
		createCutin(skillID, imageID, elementID);
	}

	~SkillAllBreak()
	{
	}


	public override void StartSkill()
	{
		b_Active = true;
		b_Ready = false;
	}

	public override RESULT Update()
	{
		if(b_Active == false)
		{
			return RESULT.IDLE;
		}

		if(IsLoadTexture == false)
		{
			return RESULT.IDLE;
		}

		// The first active call with textures ready only starts the cut-in and returns IDLE; the
		// effect waits for the next call, which also clears b_Active so it runs once.
		if(b_Ready == false)
		{
			b_Ready = true;
			startCutin();
		}
		else
		{
			b_Active = false;

			switch (type)
			{
			case "all":
				BreakAll();
				break;
			case "self":
				this.BreakOtherTargetElement((ELEMENT)this.ElementID);
				break;
			case "other_target":
				this.BreakOtherTargetElement(this.rm_color);
				break;
			case "target":
				this.BreakTargetElement(this.rm_color);
				break;
			case "random":
				this.BreakRandomElement(this.num ,this.rm_color);
				break;
			// An unknown type breaks nothing but still returns MOVE_BLOCK.
			default:
				break;
			}

			return RESULT.MOVE_BLOCK;
		}

		return RESULT.IDLE;
	}

	/// <summary>
	/// 全色ブレイク
	/// </summary>
	private void BreakAll()
	{
		this.BreakBlock();
	}

	/// <summary>
	/// 自分のエレメント以外のブレイク
	/// </summary>
	/// <param name="element">自分のエレメント</param>
	private void BreakOtherTargetElement(ELEMENT element)
	{
		Func<ELEMENT, bool> callback = (ELEMENT elem) => { return (elem!=element);};

		this.BreakBlock(callback);
	}

	/// <summary>
	/// ターゲットのもの以外を破壊
	/// </summary>
	private void BreakOtherTargetElement(string rm_color)
	{
		// Null becomes an empty string so string2ElementList is never passed null.
		if (rm_color == null)
		{
			rm_color = string.Empty;
		}

		List<ELEMENT> elementList = this.string2ElementList(rm_color);
		this.BreakBlock(
			delegate(ELEMENT elem)
			{ 
				return (elementList.Contains(elem) == false); 
			}
		);
	}
		
	/// <summary>
	/// 指定したエレメントのブレイク
	/// </summary>
	private void BreakTargetElement(string rm_color)
	{
		if (rm_color == null)
		{
			rm_color = string.Empty;
		}

		List<ELEMENT> elementList = this.string2ElementList(rm_color);
		this.BreakBlock(
			delegate(ELEMENT elem)
			{ 
				return elementList.Contains(elem);
			}
		);
	}

	/// <summary>
	/// 指定したエレメント内からランダムにブレイク
	/// </summary>
	private void BreakRandomElement(int num, string rm_color)
	{
		if (rm_color == null)
		{
			rm_color = string.Empty;
		}
			
		List<ELEMENT> targetList = this.string2ElementList(rm_color);

		//指定したエレメント数分エレメントを生成する
		List<ELEMENT> pickUpList = new List<ELEMENT>();

		//最初のエレメントから消してしまわないようにコピーしたものを用意
		List<ELEMENT> elementList = new List<ELEMENT>();
		// Only element values 0 to 4 found in targetList become candidates, each once and in value
		// order, so repeats in rm_color do not raise an element's odds.
		for (int i=0; i < 5; i++)
		{
			var element = (ELEMENT)i;
			if (targetList.Contains(element))
			{
				elementList.Add (element);

			}
		}
			
		// Draws without replacement: with num 2 and candidates {0,1,3}, two distinct elements are
		// picked; num above the count takes all, and num 0 or less picks none, so nothing breaks.
		int max = Mathf.Min (num, elementList.Count);
		for (int i = 0; i < max; i++)
		{
			int rand = UnityEngine.Random.Range(0, elementList.Count);
			ELEMENT pu_element = elementList[rand];
			elementList.Remove (pu_element);
			pickUpList.Add (pu_element);

		}
	

		// 指定したエレメントのものを壊すようにする
		this.BreakBlock(
			delegate (ELEMENT elem) {
				return pickUpList.Contains(elem);
			}
		);


	}

	/// <summary>
	/// 条件に合うブロックのブレイク
	/// </summary>
	private void BreakBlock(Func<ELEMENT, bool> IsBreak = null)
	{
		if (IsBreak == null)
		{
			// With no predicate every occupied cell breaks.
			IsBreak = delegate(ELEMENT elem){ return true;};
		}

		GameFieldObject field = GameSystem.Instance.field;
		for(int i = 0; i < 9; ++i) {
			for(int j = 0; j < 7; ++j) {
				// Cells are read as fieldBlocks[j, i] with j below 7 and i below 9; empty cells
				// are skipped before the predicate is asked.
				if(field.GemManager.fieldBlocks[j, i].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK) == false) {
					if(IsBreak(field.GemManager.fieldBlocks[j, i].getElement()))
					{
						field.GemManager.BreakGem(j, i, true);
						field.GemManager.ReleaseBlockObject(j, i);
					}

				}
			}
		}
			
		// The sound plays once per call, even when no block matched.
		SoundManager.Instance.PlaySE("ene_break_all");
	}
}
