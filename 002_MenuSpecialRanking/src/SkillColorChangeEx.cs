/*
 * Turns up to num random idle blocks of one element into MULTI blocks and sets their special power
 * from multiRate. Update waits for textures and starts the cut-in. On the next frame it draws
 * non-overlapping random picks until num blocks are converted or no match is left, then returns
 * DIRECT.
 */
using UnityEngine;

/// <summary>
/// 属性変化 ソース属性のジェムを対象属性に変化させる  回復ブロックに変化させる  ベースクラスと違うので注意
/// </summary>
public class SkillColorChangeEx : Skill {
	bool b_Active = false;
	bool b_Ready = false;
	ELEMENT elem_src;
	int	num = 0;
	float multiRate = 1.0f;

	public SkillColorChangeEx(int skillID, int imageID, int elementID, ELEMENT elem_src, int num, int multiRate = 0){
		this.Id = skillID;
		this.ElementID = elementID;
		this.createCutin( skillID, imageID, elementID);
		this.elem_src = elem_src;
		// num is raised to at least 1. multiRate arrives as a percentage and is floored at 1.0, so
		// the default 0 gives 1.
		if (num < 1) {
			num = 1;
		}
		this.num = num;
		this.multiRate = Mathf.Max(1, multiRate/100f);
	}

	~SkillColorChangeEx() {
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

	
		this.b_Active = false;

		GameFieldObject	field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		// 色のかすれ対策
		field.GemManager.RandomPosStatusStart();
		int x = 0, y = 0;
		int count = 0;
		int w = GlobalDefine.fieldX;
		int h = GlobalDefine.fieldY;
		// len = fieldX * fieldY caps the number of picks at the field size. The loop ends early on
		// the first failed pick or once count reaches num, and the sound plays only in that second
		// case.
		for (int i=0, len=w*h; i<len; i++)
		{
			if (field.GemManager.RandomPosStatusElemNoOverlap(ref x, ref y,
				BlockObject.BLOCK_STATUS.BLOCK_IDLE,
				this.elem_src, invoke: false))
			{
				// ターゲットブロックにしちゃう
				field.LookBlock(x,y);
				field.GemManager.ChangeBlockElementOnly(x, y, ELEMENT.MULTI);
				// Example: multiRate 300 gives 3.0, and 3.0 - 1 = 2. With a combo rate of 0.5 the
				// power is floor(2 / 0.5) = 4.
				int rmp = (int)Mathf.Floor(Mathf.Max(0, this.multiRate-1) / SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateCombo);
				field.GemManager.fieldBlocks[x, y].specialPow = rmp;

				count++;
			}
			else{
				break;
			}
			
			if(this.num <= count){
				bool b_multi = false;
				this.playConvertSE (b_multi);
				break;
			}
		}

		return Skill.RESULT.DIRECT;
	}
}
