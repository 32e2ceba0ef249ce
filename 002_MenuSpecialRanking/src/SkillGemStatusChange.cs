/*
 * Removes enemy attack blocks of the given type from the board, either on every cell or only on
 * cells whose block element matches elemSrc. Activation takes two Update passes: the cut-in first,
 * then the clearing pass, which returns DIRECT.
 */
using UnityEngine;

// ディールブロックのステータスを変化させる
public class SkillGemStatusChange : Skill
{
	bool b_Active;
	bool b_Ready;
	string type;
	ELEMENT elemSrc = ELEMENT.NONE;

	//コンストラクタ
	//
	public SkillGemStatusChange ( int skillID, int imageID, int elementID, ELEMENT elemSrc, string type ) {
		Id = skillID;
		ElementID = elementID;
		createCutin( skillID, imageID, elementID );
		this.type = type;
		// elemSrc stays NONE unless the given element passes IsLessMulti, and NONE makes the pass
		// cover the whole board.
		if (elemSrc.IsLessMulti ()) {
			this.elemSrc = elemSrc;
		}
	}

	//デストラクタ
	~SkillGemStatusChange (){
	}
	
	
	public override void StartSkill (){
		b_Active = true;
		b_Ready = false;
	}

	public override Skill.RESULT Update(){
		if( !b_Active )return Skill.RESULT.IDLE;
		if( !IsLoadTexture ){
			return Skill.RESULT.IDLE;
		}
		
		//発動ロジック
		if( !b_Ready ){
			//発動準備
			b_Ready = true;
			startCutin();
		}else{
			b_Active = false;
			GameFieldObject fieldObj = SingletonMonoBehaviour<GameSystem>.Instance.field;
			int Width = 7;
			int Height = 9;
			if (ElementUtil.IsNone(elemSrc))
			{
				// Rows 0 to 7 and columns 0 to 6 are visited, so row index 8 is never cleared.
				for (int y = 0; y < Height - 1; y++)
				{
					for (int x = 0; x < Width; x++)
					{
						ClearEnemyAtkBlock(x, y, type);	// 指定属性のエネミーアタックブロックを解除する
					}
				}
			}
			else
			{
				for (int y = 0; y < Height - 1; y++)
				{
					for (int x = 0; x < Width; x++)
					{
						// Only cells whose block element equals elemSrc are cleared in this
						// branch.
						if (fieldObj.GemManager.fieldBlocks [x, y].getElement () == elemSrc)	// 指定属性と一致する
						{
							ClearEnemyAtkBlock(x, y, type);	// 指定属性のエネミーアタックブロックを解除する
						}
					}
				}
			}
			return Skill.RESULT.DIRECT;
		}
		return Skill.RESULT.IDLE;
	}
	
	// 指定座標にエネミーアタックブロックがあったら解除
	// （指定タイプ）
	void ClearEnemyAtkBlock(int x, int y, string type) {
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y, type);
	}
}
