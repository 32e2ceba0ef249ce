/*
 * Loads the bomb's effect prefabs in Init, then counts bombs down on each UpdateField call: a bomb
 * whose counter reaches zero is handed a break callback, power and element, queued on the field's
 * enemyAttackBlockselList and dropped from bombList. Once the count-down loop is done, each
 * exploded position breaks its eight neighbours that lie in range, except empty or no-block cells
 * and other exploded cells. The count sound plays when at least one bomb is still ticking, and the
 * result tells whether any bomb exploded.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyAttackBlockBigBomb : EnemyAttackBlockBomb
{
	// 爆発位置の配列.
	private List<int> bombPos = new List<int> ();

	public EnemyAttackBlockBigBomb()
	{
	}

	~EnemyAttackBlockBigBomb()
	{
	}

	public override void Init()
	{
		// 読み込み.
		pfEffect = UnityEngine.Resources.Load( "INGame/Gem_Bom_nine" ) as UnityEngine.GameObject;
		pfSpawn = UnityEngine.Resources.Load( "INGame/Effect_Bom_Drop" ) as UnityEngine.GameObject;
		pfBreak = UnityEngine.Resources.Load( "INGame/Effect_Bom_001" ) as UnityEngine.GameObject;
		pfClear = UnityEngine.Resources.Load( "INGame/Effect_Bom_cl" ) as UnityEngine.GameObject;
	}

	/// <summary>
	/// フィールドを更新する.
	/// </summary>
	/// <returns><c>true</c>, if field was updated, <c>false</c> otherwise.</returns>
	public override bool UpdateField( int count, int turn, System.Action<BlockObject> showEffect = null)
	{
		bool bAlpahChenge = false;
		bool bExecBombBlock = false;

		// setting broken bomblock.
		bombPos.Clear();

		// Walks from the end so that removing entry i does not shift entries still to be visited;
		// indexes below count are left untouched.
		for( int i = bombList.Count - 1; i >= count; i-- )
		{
			// FindBlock writes the bomb's cell into px and py by uid; a bomb whose block is gone
			// is removed at the else branch.
			if( SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, bombList[i].uid) == true )

			{
				bombList[i].Count -= turn;
				bombList[i].updateNumber();

				// 爆発.
				if( bombList[i].Count <= 0 )
				{
					// ブロックを爆発させます.
					getBlock( px,py ).cbBreak = new BlockObject.callbackBreak(cbBreakBom);
					getBlock( px, py ).enemy_power = bombList[i].power;
					getBlock( px, py ).enemy_element = bombList[i].element;
					SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add( getBlock( px, py) );
					bExecBombBlock = true;

					// 削除リストに入れる.
					bombList.Remove( bombList[i] );
					// Stored packed so neighbours are broken after the loop, once every exploding
					// bomb of this call is known.
					bombPos.Add( BlockObject.PackedXY(px, py) );
				}
				else
				{
					bAlpahChenge = true;
				}

				if( showEffect != null )
					showEffect(getBlock(px, py));
			}
			else
			{
				bombList.Remove( bombList[i] );
			}
		}


		if(bExecBombBlock) {
			// Example: a bomb at (3, 4) breaks the cells x 2 to 4, y 3 to 5, leaving (3, 4) itself
			// to its break callback.
			for (int i = 0; i < bombPos.Count; i++) {
				int x = BlockObject.UnPackedX( bombPos[i] );
				int y = BlockObject.UnPackedY( bombPos[i] );

				if (isRange( x - 1, y - 1 )) { breakGem( x - 1, y - 1 ); }
				if (isRange( x, y - 1 )) { breakGem( x, y - 1 ); }
				if (isRange( x + 1, y - 1 )) { breakGem( x + 1, y - 1 ); }
				if (isRange( x - 1, y)) { breakGem( x - 1, y ); }
				if (isRange(x + 1, y)) { breakGem( x + 1, y ); }
				if (isRange( x - 1, y + 1 )) { breakGem( x - 1, y + 1 ); }
				if (isRange( x, y + 1)) { breakGem( x, y + 1 ); }
				if (isRange( x + 1, y + 1 )) { breakGem( x + 1, y + 1 ); }
			}
		}

		// アラート音
		if( bAlpahChenge  )
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("bomb_count");

		return bExecBombBlock;
	}

	// 指定した座標のブロックを破壊する
	private void breakGem( int x, int y ) {
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;

		// 空だったり障害物だったら処理しない.
		if ((field.GemManager.fieldBlocks [x, y].Test (BlockObject.BLOCK_STATUS.BLOCK_NONE)
			 || field.GemManager.fieldBlocks [x, y].Test (BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK))) { return; }


		// 爆発リストのブロックは処理しない.
		for( int i = 0; i < bombPos.Count ; i++ )
		{
			int bomb_x = BlockObject.UnPackedX( bombPos[i] );
			int bomb_y = BlockObject.UnPackedY( bombPos[i] );

			if( bomb_x == x && bomb_y == y ) { return; }
		}


		// 敵の攻撃ブロックを解除する.
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock( x, y, null );

		// ブロックを壊す
		SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.BreakGem( x, y, true );

		// ブロックオブジェクトを破棄する.
		SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ReleaseBlockObject( x, y );
	}

	// 指定座標がフィールド範囲内か調べる.
	private bool isRange(int x, int y) {
		int row_bottom = SingletonMonoBehaviour<GameSystem>.Instance.field.GetValidBottomIndex();
		int row_max = 7;
		int column_max = 9;

		// Valid x is 0 to 6 and y runs from the bottom index up to 7; with bottom 0, (0, 0) passes
		// while (-1, 0) and (0, 8) fail.
		if( x < 0 || x >= row_max || y < row_bottom || y >= column_max - 1 ) return false;

		return true;
	}
};
