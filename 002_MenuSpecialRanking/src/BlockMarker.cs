/*
 * Each lock-on marker carries the guid of the attack that placed it. POSITION markers stay on
 * their cell. DIRECT and GEM markers store the uid of the gem that was there when marked and are
 * found again through FindBlock, with their effect attached to the block. Take collects an
 * attack's current target cells and removes its markers; Clear takes them all.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ソウルトラップ: 敵が次の攻撃で狙うマスの印。
/// 位置(FIELD_LOCK)はマスに、直接(DIRECT_LOCK)とジェム(GEM_LOCK)はジェムの uid に付く。
/// </summary>
public class BlockMarker
{
	public enum KIND { POSITION, DIRECT, GEM }

	class Marker
	{
		public KIND kind;
		/// <summary>
		/// uid is set only for markers that are not POSITION.
		/// </summary>
		public int x, y, uid, guid;
		public GameObject effect;
	}

	List<Marker> markers = new List<Marker>();

	GameFieldGemManager gem { get { return SingletonMonoBehaviour<GameFieldGemManager>.Instance; } }

	Marker find(int x, int y)
	{
		int px = 0, py = 0;
		// The first marker that matches, in marking order, wins; a marker whose gem is gone
		// matches no cell.
		foreach (Marker m in markers) {
			if (m.kind == KIND.POSITION) {
				if (m.x == x && m.y == y) return m;
			} else if (gem.FindBlock(ref px, ref py, m.uid) && px == x && py == y) {
				return m;
			}
		}
		return null;
	}

	public bool IsMark(int x, int y) { return find(x, y) != null; }

	public bool IsPositionMarker(int x, int y)
	{
		Marker m = find(x, y);
		return m != null && m.kind == KIND.POSITION;
	}

	public bool IsDirectMarker(int x, int y)
	{
		Marker m = find(x, y);
		return m != null && m.kind == KIND.DIRECT;
	}

	public void Mark(int x, int y, KIND kind, int guid)
	{
		Marker m = new Marker { kind = kind, x = x, y = y, guid = guid };
		// Every kind uses the same GEM_LOCK_ON effect, placed at the cell.
		GameObject pf = SingletonMonoBehaviour<GameFieldEffectManager>.Instance.PfEffect[(int)GameFieldEffectManager.EFFECT_ID.GEM_LOCK_ON];
		m.effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pf);
		m.effect.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
		if (kind != KIND.POSITION) {
			BlockObject block = gem.fieldBlocks[x, y];
			m.uid = block.uid;
			// ジェムと一緒に動く
			block.SetEffect(typeof(BlockMarker), m.effect, true);
		}
		markers.Add(m);
	}

	public void RemoveMarkerPos(int x, int y)
	{
		markers.RemoveAll(m => {
			// Only POSITION markers are removed by cell; gem markers on that cell stay.
			if (m.kind != KIND.POSITION || m.x != x || m.y != y) return false;
			GameObject.Destroy(m.effect);
			return true;
		});
	}

	// guid の印の現在位置 (消えたジェムの印は含まない)、印はすべて外す
	public List<int> Take(int guid)
	{
		List<int> list = new List<int>();
		int px = 0, py = 0;
		// FindAll iterates over a copy, so removing markers inside the loop is allowed.
		foreach (Marker m in markers.FindAll(m => m.guid == guid)) {
			if (m.kind == KIND.POSITION) {
				list.Add(BlockObject.PackedXY(m.x, m.y));
			} else if (gem.FindBlock(ref px, ref py, m.uid)) {
				list.Add(BlockObject.PackedXY(px, py));
				gem.fieldBlocks[px, py].RemoveEffect(typeof(BlockMarker), false);
			}
			GameObject.Destroy(m.effect);
			markers.Remove(m);
		}
		return list;
	}

	/// <summary>
	/// Each Take removes at least the first marker, so the loop ends.
	/// </summary>
	public void Clear()
	{
		while (markers.Count > 0) Take(markers[0].guid);
	}
}
