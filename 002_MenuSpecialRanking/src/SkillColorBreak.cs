/*
 * Breaks blocks of one element as a diver skill. StartSkill arms the skill and, when no element
 * was given, takes the element of the diver at Index. Update then runs over several frames: it
 * idles until textures load, starts the cut-in and sound tag on one frame, and on the next marks
 * the target blocks as skill-reserved and returns FIELD so the field processes them. A positive
 * num picks that many random matching blocks, and zero marks every unlocked match.
 */
using UnityEngine;

// 属性を破壊
public class SkillColorBreak : Skill {
	bool b_Active = false;
	bool b_Ready = false;

	/// <summary>
	/// 破壊対象の色
	/// </summary>
	ELEMENT	elemRm;
	/// <summary>
	/// A positive value is the number of random picks; zero or less selects all matching blocks.
	/// </summary>
	int	num;			// 個数

	public SkillColorBreak(int skillID, int imageID, int elementID, ELEMENT elemRm, int num){
		this.Id = skillID;
		this.ElementID = elementID;
		this.createCutin( skillID, imageID, elementID);
		this.elemRm = elemRm;
		this.num = num;
	}

	~SkillColorBreak() {
	}
	
	public override void StartSkill(){
		this.b_Active = true;
		this.b_Ready = false;
		if (this.elemRm == ELEMENT.NONE)
		{
			this.elemRm = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(this.Index).Element;
		}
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
			SingletonMonoBehaviour<GameSystem>.Instance.field.SetSkillSETag( "dvrskl_wallbreak" );
			this.b_Ready = true;
			return Skill.RESULT.IDLE;
		}
	
		this.b_Active = false;


		GameFieldObject	field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		BlockObject.BLOCK_STATUS	blk_stat;

		// ジェムかアイテムブロックか
		blk_stat = (ElementUtil.IsGem(elemRm)) ? BlockObject.BLOCK_STATUS.BLOCK_GEM : BlockObject.BLOCK_STATUS.BLOCK_ITEM;

		// RandomPosStatusStart is called once, before all picks. A failed pick is simply skipped,
		// so fewer than num blocks can end up reserved.
		if(this.num >0){
			// 個数を指定したときはランダム
			field.GemManager.RandomPosStatusStart();
			int x = 0;
			int y = 0;
			for(int i=0;i<this.num;i++){
				if( field.GemManager.RandomPosStatusElem(ref x, ref y, blk_stat, elemRm) == true){
					BlockObject blk = getBlock(x, y);
					blk.Set(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE);
				}
			}
		}
		else{
			// 個数が0のときは、属性一致ですべて指定
			int	w,h;
		 	w = GlobalDefine.fieldX;
		 	h = GlobalDefine.fieldY + 1;
		 	// h is fieldY + 1 and the loop stops at h - 1, so rows 0 to fieldY - 1 are scanned.
		 	for (int y=0; y < h-1; y++) {
		 		for (int x=0; x < w; x++) {
					if( (field.GemManager.fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK) == false)
						&& (field.GemManager.fieldBlocks[x, y].getElement() == elemRm)){
						BlockObject blk = getBlock(x, y);
						blk.Set(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE);
					}
		 		}
			}
		}

		return Skill.RESULT.FIELD;
	}

}
