/*
 * Lets the player tap a block to select the group of same-element blocks linked to it, then
 * recolours that group to elem_dst. StartSkill resets the state and opens the selection panel.
 * Each Update calls selectBlock, and while updateSelPanel returns true it only watches the close
 * button. A second tap on the chosen block locks it and sets b_skill_ready. Once the panel is
 * done, a pass where Ready() holds starts the cut-in and clears that flag, and a later pass
 * converts the reserved blocks and returns DIRECT, or END if cancelled. linkPosXY holds the packed
 * positions shared by search, marking and conversion.
 */
using UnityEngine;
using System.Collections.Generic;	// List使用

public class SkillLinkColorChange : Skill
{
	BlockObject sel_block;
	bool b_Touch;
	
	bool b_Active;
	bool b_Lock;
	/// <summary>
	/// Packed block positions, unpacked with BlockObject.UnPackedX and UnPackedY; searchLink fills
	/// it and releaseSelBlock empties it.
	/// </summary>
	List<int> linkPosXY = new List<int>();
	
	ELEMENT elem_dst;

	//コンストラクタ
	//
	public SkillLinkColorChange ( int skillID, int imageID, int elementID, ELEMENT elem_dst ) {
		Id = skillID;
		ElementID = elementID;
		createCutin( skillID, imageID, elementID );
		createSelPanel();
		createTouchIcon();
		createTouchNg();
		//スキル固有フィールド初期化
		sel_block = null;
		b_Touch = false;
		// A destination element that is not a normal element falls back to the skill's own
		// element.
		if( elem_dst.IsNormal() ){
			this.elem_dst = elem_dst;	
		}else{
			this.elem_dst = (ELEMENT)ElementID;
		}
	}

	//デストラクタ
	~SkillLinkColorChange (){
	}
	
	
	public override void StartSkill (){
		Reset();
		b_Active = true;
		startSelPanel();
	}

	public override Skill.RESULT Update(){
		if( !b_Active )return Skill.RESULT.IDLE;
		if( !IsLoadTexture ){
			return Skill.RESULT.IDLE;
		}
		
		//繋がってるブロック検索
		GameFieldObject fieldObj = SingletonMonoBehaviour<GameSystem>.Instance.field;
		selectBlock();
		//選択パネルを更新
		if( !updateSelPanel() ){
			if( Ready() ){
				//発動準備
				startCutin();
				b_skill_ready = false;
				return Skill.RESULT.IDLE;
			}

			//Play!
			bool se_play = false;
			b_Active = false;
			for( int i=0; i<linkPosXY.Count; i++ ){
				int cx = BlockObject.UnPackedX( linkPosXY[i] );
				int cy = BlockObject.UnPackedY( linkPosXY[i] );
				// Only cells that still carry the reserve flag and are not items are converted;
				// cells that lost the flag after selection are skipped.
				if( fieldObj.GemManager.fieldBlocks[cx,cy].Test( BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE ) && !fieldObj.GemManager.fieldBlocks[cx,cy].Test( BlockObject.BLOCK_STATUS.BLOCK_ITEM ) ){
					fieldObj.LookBlock(cx, cy);	// ブロックの下にあるガーゼを消す
					if( fieldObj.GemManager.ChangeBlockElementOnly (cx, cy, elem_dst )) {
						se_play = true;
					}
				}
			}
			if( se_play ){
				playConvertSE( ElementID == 4 );
			}
			
			//状態リセット
			releaseSelBlock();
			
			//キャンセルされたか
			if( isCancel() ){
				return Skill.RESULT.END;
			}
			return Skill.RESULT.DIRECT;
		}
		else {
			//キャンセル
			if( isCloseButtonOn() ){
				releaseSelBlock();
				closeSelPanel();
				cancel();
			}
		}
		return Skill.RESULT.IDLE;
	}

	bool searchLink( int cx, int cy ){
		GameFieldObject fieldObj = SingletonMonoBehaviour<GameSystem>.Instance.field;
		// An enemy special block cannot start a link.
		if( fieldObj.GemManager.fieldBlocks[cx,cy].IsEnemySp() ){
			return false;
		}
		ELEMENT ele = fieldObj.GemManager.fieldBlocks[cx,cy].getElement();
		
		// もともと同じならいらない
		if (ele == elem_dst || ele == ELEMENT.MULTI )	// ELEMENT.MULTIはマジック
			return false;
		
		//探索
		fieldObj.GemManager.ClearFindFlag();
		linkPosXY.Clear();
		// Multi blocks are kept out of the traversal, and the setting is put back to true
		// afterwards; the find flags and the list are cleared first, so only this search is in the
		// result.
		fieldObj.GemManager.TraverseContainMulti( false );
		fieldObj.GemManager.TraverseSameBlock( ref linkPosXY, cx, cy, ele );
		fieldObj.GemManager.TraverseContainMulti( true );
		
		return true;
	}
	
	public bool selectBlock(){
		// After the choice is locked, touches are ignored until Reset clears the lock.
		if( b_Lock ){
			return false;
		}
		
		//タップしたブロックと繋がってるブロックを検索
		if ( Input.GetMouseButtonDown(0) ) {
			b_Touch = true;
		}
		
		if( Input.GetMouseButtonUp(0) ){
			//タッチを定義
			b_Touch = false;

			Vector2 touch_pos = SingletonMonoBehaviour<GameSystem>.Instance.param.getScreenToBlockPos( Input.mousePosition );
			int tx = (int)touch_pos.x;
			int ty = (int)touch_pos.y;
			
			// Both checks are inclusive, so columns 0 to 6 and rows 0 to 7 are accepted, a 7 by 8
			// area matching the board loops in the other skills.
			int Width = 6;
			int Height = 7;
			
			if( ( tx>=0 && tx<=Width) &&
				( ty>=0 && ty<=Height) ){
				
				BlockObject tb = getBlock(tx,ty);
				if( tb.IsBlock() ){
					
					// Tapping the block that is already selected confirms it; tapping any other
					// block starts a new search.
					if( sel_block==tb ){
						//決定
						b_skill_ready = true;
						b_Lock = true;
						setTouchIconBlockPos( tx, ty, false );
						hideTouchNg();
						closeSelPanel();
						
						return true;
					}
					else{
						if( searchLink(tx,ty) ){
							//アイコン初期化
							if( !isActiveTouchIcon() ){
								textFade[0] = false;
								textFade[1] = true;
								hideTouchNg();
								resetLabelScroll();
							}
							
							//OK
							setTouchIconBlockPos( tx, ty, true );
							sel_block = tb;
							setBlockStatusReserve(sel_block);
						}
						else{
							// A refused block plays the NG sound, shows the NG marker there and
							// drops any earlier selection.
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
							//アイコン初期化
							if( !isActiveTouchNg() ){
								textFade[0] = true;
								textFade[1] = false;
								setTouchIconBlockPos( tx, ty, false );
								resetLabelScroll();
							}
							
							//NG
							dispTouchNg(tx,ty);
							releaseSelBlock();
						}
					}
				}
			}
			
		}
		
		//タッチ中に対象外のブロックを触ったらリセットする
		if( b_Touch ){
			Vector2 touch_pos = SingletonMonoBehaviour<GameSystem>.Instance.param.getScreenToBlockPos( Input.mousePosition );
			int tx = (int)touch_pos.x;
			int ty = (int)touch_pos.y;
			GameFieldObject fieldObj = SingletonMonoBehaviour<GameSystem>.Instance.field;

			if( ( tx>=0 && tx<=6 ) &&
			   ( ty>=0 && ty<=7 ) ){
			
				//同じ属性の色を変えられなくする
				ELEMENT ele_touch = fieldObj.GemManager.fieldBlocks[tx,ty].getElement();
				// While dragging, touching a block other than the selected one drops the
				// selection, unless that block already has the destination element.
				if( ele_touch != elem_dst ){
					BlockObject tb = getBlock(tx,ty);
					if( sel_block!=tb ){
						releaseSelBlock();
						sel_block = null;
					}
				}
			}
		}
		
		return false;
	}
	
	//スキルの状態をリセットする
	//
	public override void Reset (){
		// Clears only the fields; reserve flags and linkPosXY are left for releaseSelBlock to
		// clear.
		sel_block = null;
		b_Touch = false;
		b_Lock = false;
		b_Active = false;
	}
	
	void setBlockStatusReserve( BlockObject selblock ){
		for( int i=0; i<linkPosXY.Count; i++ ){
			int cx = BlockObject.UnPackedX( linkPosXY[i] );
			int cy = BlockObject.UnPackedY( linkPosXY[i] );
			BlockObject bo = getBlock(cx,cy);
			// Every linked block that passes IsBlock gets the reserve flag, and every linked cell
			// gets a marker.
			if( bo.IsBlock() )bo.Set( BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE );
			
			//他のブロックは灰色にしてハイライト表示する
			setMarker( cx, cy );
		}
	}
	
	void releaseBlockStatusReserve( BlockObject selblock ){
		for( int i=0; i<linkPosXY.Count; i++ ){
			int cx = BlockObject.UnPackedX( linkPosXY[i] );
			int cy = BlockObject.UnPackedY( linkPosXY[i] );
			BlockObject bo = getBlock(cx,cy);
			// The flag is cleared only where it is set, and all markers are removed afterwards.
			if( bo.Test( BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE ) ){
				bo.Clear( BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE );
			}
		}
		
		releaseMarker();
	}
	
	//選択を解除する
	//
	void releaseSelBlock(){
		if( sel_block!=null ){
			releaseBlockStatusReserve(sel_block);
			sel_block=null;
		}
		// The list is emptied even when nothing was selected.
		linkPosXY.Clear();
	}
}
