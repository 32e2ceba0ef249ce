/*
 * Converts blocks from source elements to destination elements as a diver skill. The two lists are
 * paired by index, and when one is shorter its last entry is reused, so sources RED, BLUE with the
 * single destination GREEN turn both into GREEN. Update waits for textures, starts the cut-in on
 * one frame and converts on the next, returning DIRECT. Gems are recolored through
 * ChangeBlockElementOnly, while item blocks go to ChangeItemBlock, which only rewrites the
 * fire-bomb attack when the source is ENEMY_SP.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 属性変化 ソース属性のジェムを対象属性に変化させる、source属性のアイテムブロックはターゲット
/// </summary>
public class SkillColorChange : Skill {
	bool b_Active = false;
	bool b_Ready = false;
	List<ELEMENT> elemsSrc;
	List<ELEMENT> elemsDst;
	int	num = 0;

	public SkillColorChange(int skillID, int imageID, int elementID, string elemsSrc, string elemsDst, int num){
		this.Id = skillID;
		this.ElementID = elementID;
		this.createCutin( skillID, imageID, elementID);
		this.elemsSrc = string2ElementList(elemsSrc);
		this.elemsDst = string2ElementList(elemsDst);
		// A count mismatch is only logged; the index clamp in Update then reuses the shorter
		// list's last entry.
		if (this.elemsSrc.Count != this.elemsDst.Count){
			Debug.Log(String.Format(	"<color=red>Count Error src:{0},dst:{1}</color>", 
				this.elemsSrc.Count, this.elemsDst.Count));
		}
		this.num = num;
	}

	~SkillColorChange() {
	}
	
	public override void StartSkill(){
		this.b_Active = true;
		this.b_Ready = false;
	}

	public override Skill.RESULT Update() {
		if (this.b_Active == false) {
			return Skill.RESULT.IDLE;
		}
		if (this.IsLoadTexture == false) {
			return Skill.RESULT.IDLE;
		}
		if (this.b_Ready == false) {
			// フィールド上のblockの状態を変化させる
			this.startCutin();
			this.b_Ready = true;
			return Skill.RESULT.IDLE;
		}

		bool	b_change = false;
		bool	ret = false;
	
		this.b_Active = false;

		GameFieldObject	field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		BlockObject.BLOCK_STATUS	blk_stat;

		// ジェムかアイテムブロックか
		blk_stat = (ElementUtil.IsGem(elemsSrc[0])) ? BlockObject.BLOCK_STATUS.BLOCK_GEM : BlockObject.BLOCK_STATUS.BLOCK_ITEM;

		// In random mode each pair gets num picks of blocks with that pair's source element.
		// blk_stat is chosen from the first source alone and filters the picks of every pair.
		// RandomPosStatusStart runs once, before all pairs.
		if(this.num >0){
			// 個数を指定したときはランダム

			// 色のかすれ対策
			field.GemManager.RandomPosStatusStart();
			int x = 0;
			int y = 0;
			for(int j = 0;j<Math.Max(elemsSrc.Count,elemsDst.Count);j++){
				for(int i=0;i<this.num;i++){
					// 対象と対象外の配列から優先できるようにする
					ELEMENT src = elemsSrc[Mathf.Min(elemsSrc.Count -1, j)];
					ELEMENT dst = elemsDst[Mathf.Min(elemsDst.Count -1, j)];
					ret = field.GemManager.RandomPosStatusElem(ref x, ref y, blk_stat, src);
					if (ret == true){
						this.ChangeColor(x,y,src,dst);
					}
				}
			}
		}
		else{
			// 個数が0のときは、属性一致ですべて指定

			int	w,h;
		 	w = GlobalDefine.fieldX;
		 	h = GlobalDefine.fieldY + 1;
			BlockObject blk;
			// In full mode each pair scans all fieldY rows. Every item block is passed to
			// ChangeItemBlock whatever its element, and gems matching src are recolored.
			for(int j = 0;j<Math.Max(elemsSrc.Count,elemsDst.Count);j++){
		 		for (int y=0; y < h-1; y++) {
		 			for (int x=0; x < w; x++) {
					blk = field.GemManager.fieldBlocks[x, y];
					// 対象と対象外の配列から優先できるようにする
					ELEMENT src = elemsSrc[Mathf.Min(elemsSrc.Count -1, j)];
					ELEMENT dst = elemsDst[Mathf.Min(elemsDst.Count -1, j)];
					if (blk.Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM)){
						// アイテムブロックのとき
						this.ChangeItemBlock(x,y,src,dst);
					}
					else if (blk.getElement() == src){
						// ジェム
						// ターゲットブロックにしちゃう
						field.LookBlock(x,y);
						if (field.GemManager.ChangeBlockElementOnly(x, y, dst) == true){
							b_change = true;
						}
					}
		 			}
				}
			}
		}
		
		// Only the full-field scan sets b_change, so the sound plays only in that mode. Its
		// variant depends on whether PURPLE is among the sources.
		if(b_change == true){
			// 紫から変換するか
			playConvertSE (elemsSrc.Contains( ELEMENT.PURPLE));
		}

		
		return Skill.RESULT.DIRECT;
	}

	/// <summary>
	/// 色を変化させる
	/// </summary>
	/// <returns><c>true</c>, if color was changeed, <c>false</c> otherwise.</returns>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="src">Source.</param>
	/// <param name="dst">Dst.</param>
	bool ChangeColor(int x, int y, ELEMENT src, ELEMENT dst){
		bool	b_change = false;
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		// ターゲットブロックにしちゃう
		field.LookBlock(x,y);
		// LookBlock runs before the change for both item and gem blocks.
		if (field.GemManager.fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM)){
			b_change = this.ChangeItemBlock(x,y,src,dst);
		}
		else	if (field.GemManager.ChangeBlockElementOnly(x, y, dst) == true){
			b_change = true;
		}
		return b_change;
	}
	
	bool ChangeItemBlock(int x, int y, ELEMENT src, ELEMENT dst){
		bool b_change = false;
		// アイテムブロック変更
		//enemyattank manager
		EnemyAttackManager eam;
		// Only ENEMY_SP sources act here: the fire-bomb attack, cast to EnemyAttackWitchBreathe,
		// is reset at (x, y) with dst. Any other source leaves the block untouched and returns
		// false.
		switch (src)
		{
		case ELEMENT.ENEMY_SP:
			// 攻撃範囲の書き換え
			eam = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager;
			EnemyAttackWitchBreathe atkSP = (EnemyAttackWitchBreathe)eam.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.FIRE_BOMB];
			atkSP.Reset(x,y,dst);
			b_change = true;
			break;
		default:
			break;
		}
		return b_change;
	}
}
