/*
 * Reads a move cell's direction flag to give the neighbouring cell, the arrow angle in degrees and
 * an entry offset.
 */
using UnityEngine;

public partial class MoveField
{
	/// <summary>
	/// マスの向き(次のマス)・矢印の角度・そのマスへ入るブロックの初期オフセット(グリッド単位、向きの逆)。
	/// 向きのない終点は自分のマス。
	/// </summary>
	private void get_pos_angle(MapData.MoveCell mc, out int src_x, out int src_y, out float angle, out Vector2 offset)
	{
		int dx = 0, dy = 0;
		angle = 0f;
		// Flags are tested in the order up, right, down, left, and the first one set wins; right
		// keeps angle 0. Example: an UP cell at (2,3) gives source (2,4), angle 90 and offset
		// (0,-1).
		if ((mc.flag & MapData.MOVE_FLAG.UP) != 0) {
			dy = 1;
			angle = 90f;
		} else if ((mc.flag & MapData.MOVE_FLAG.RIGHT) != 0) {
			dx = 1;
		} else if ((mc.flag & MapData.MOVE_FLAG.DOWN) != 0) {
			dy = -1;
			angle = 270f;
		} else if ((mc.flag & MapData.MOVE_FLAG.LEFT) != 0) {
			dx = -1;
			angle = 180f;
		}
		src_x = mc.position.x + dx;
		src_y = mc.position.y + dy;
		offset = new Vector2(-dx, -dy);
	}
}
