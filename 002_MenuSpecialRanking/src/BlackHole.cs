/*
 * Each wave's holes come from the map data. WaveStart clears the old holes from the field and
 * places the new ones. Restore rebuilds the objects for saved holes. Update breaks every non-item
 * gem in each hole's range, then returns true for the frames of the effect. Each hole's range is
 * marked on the blocks with FIELD_STATUS.RANGE while the hole exists.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ブラックホール: ウェイブごとに置かれ、ターンに１回、範囲(FIELD_STATUS.RANGE)のジェムを吸い込む。
/// Update はその演出中 true を返す。
/// </summary>
public class BlackHole
{
	public class BlackHoleInfo
	{
		public MapData.BlackHole data;
		public GameObject go;

		public BlackHoleInfo() {
		}
		// 地図データだけを写す (GameObject は Restore で作り直す)
		public BlackHoleInfo(BlackHoleInfo info) {
			// The GameObject stays null until Restore creates it.
			this.data = info.data;
		}
	}

	/// <summary>
	/// The number of Update calls that a suck lasts.
	/// </summary>
	const int c_suckFrame = 30;

	GameObject prefab;
	int waitCount;

	public List<BlackHoleInfo> BlackHoles { get; set; }

	public BlackHole(GameObject prefab) {
		this.prefab = prefab;
		BlackHoles = new List<BlackHoleInfo>();
	}

	GameFieldGemManager gem { get { return SingletonMonoBehaviour<GameFieldGemManager>.Instance; } }

	public void WaveStart() {
		foreach (BlackHoleInfo info in BlackHoles) {
			GameObject.Destroy(info.go);
			// The old hole's cell is reset to BLOCK_NONE and its range marks are removed.
			gem.fieldBlocks[info.data.posX, info.data.posY].setStatus(BlockObject.BLOCK_STATUS.BLOCK_NONE);
			mark(info, false);
		}
		BlackHoles = new List<BlackHoleInfo>();
		GameSystem gs = SingletonMonoBehaviour<GameSystem>.Instance;
		// The wave set is chosen by the enemy manager's current wave count.
		foreach (MapData.BlackHole data in gs.mapData.WaveSets[gs.enemy_manager.EnemyWaveCount].blackHoles) {
			BlackHoleInfo info = new BlackHoleInfo { data = data };
			// The cell is emptied of any attack, gem and block before it becomes a hole.
			gs.enemy_atk_manager.ClearEnemyAttackBlock(data.posX, data.posY, null);
			gem.BreakGem(data.posX, data.posY, true);
			gem.ReleaseBlockObject(data.posX, data.posY);
			gem.fieldBlocks[data.posX, data.posY].setStatus(BlockObject.BLOCK_STATUS.BLOCK_BLACKHOLE | BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK);
			create(info);
			BlackHoles.Add(info);
		}
		// Resetting the counter keeps an effect from the previous wave from delaying the new
		// wave's first suck.
		waitCount = 0;
	}

	public void Restore() {
		if (BlackHoles == null) {
			BlackHoles = new List<BlackHoleInfo>();
		}
		foreach (BlackHoleInfo info in BlackHoles) {
			create(info);
		}
	}

	public bool Update() {
		if (waitCount > 0) {
			// Trace: a suck sets 30 and returns true; the following calls return true until the
			// counter reaches 0, and that call returns false. Any call after that sucks again.
			return --waitCount > 0;
		}
		if (BlackHoles.Count <= 0) {
			return false;
		}
		GameSystem gs = SingletonMonoBehaviour<GameSystem>.Instance;
		foreach (BlackHoleInfo info in BlackHoles) {
			foreach (int xy in range(info.data)) {
				int x = BlockObject.UnPackedX(xy), y = BlockObject.UnPackedY(xy);
				BlockObject block = gem.fieldBlocks[x, y];
				// Cells with no block, and blocks holding an item, are left alone.
				if (!block.IsBlock() || block.Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM)) continue;
				gs.enemy_atk_manager.ClearEnemyAttackBlock(x, y, null);
				gem.BreakGem(x, y, true);
				gem.ReleaseBlockObject(x, y);
			}
		}
		waitCount = c_suckFrame;
		return true;
	}

	void create(BlackHoleInfo info) {
		info.go = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, prefab);
		info.go.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(info.data.posX, info.data.posY);
		mark(info, true);
	}

	void mark(BlackHoleInfo info, bool on) {
		foreach (int xy in range(info.data)) {
			BlockObject block = gem.fieldBlocks[BlockObject.UnPackedX(xy), BlockObject.UnPackedY(xy)];
			if (on) block.Set(BlockObject.FIELD_STATUS.RANGE); else block.Clear(BlockObject.FIELD_STATUS.RANGE);
		}
	}

	// customRange があればその形、なければ中心からの距離 minRange～maxRange のマス (最上段を除く)
	List<int> range(MapData.BlackHole data) {
		List<int> list = new List<int>();
		// A custom range replaces the distance rule.
		if (data.customRange.Count > 0) {
			foreach (MapData.SetPanel p in data.customRange) {
				list.Add(BlockObject.PackedXY(p.x, p.y));
			}
			return list;
		}
		for (int y = 0; y < GlobalDefine.fieldY; ++y) {
			for (int x = 0; x < GlobalDefine.fieldX; ++x) {
				// This uses the larger of the x and y distances. For a hole at (3,3) with minRange
				// 1 and maxRange 1, the range is the 8 neighbouring cells. d > 0 always leaves out
				// the hole itself.
				int d = Mathf.Max(Mathf.Abs(x - data.posX), Mathf.Abs(y - data.posY));
				if (d > 0 && d >= data.minRange && d <= data.maxRange) list.Add(BlockObject.PackedXY(x, y));
			}
		}
		return list;
	}
}
