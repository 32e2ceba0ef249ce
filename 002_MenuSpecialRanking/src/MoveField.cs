/*
 * Moves blocks along the map's moving-floor paths and animates the arrow icons that mark those
 * paths. Init turns each map floor into a MoveList and a DirectionList. The MoveList holds the
 * path's cells and a parallel block backup; the DirectionList holds the arrow effects; both arrays
 * share indexes. Update runs each frame as a state machine. It waits until no field block is
 * moving, refreshes which paths can move, and waits a delay chosen from the enemy's last attack.
 * It then steps the blocks of every path of the current priority and moves on to the next priority
 * until none is left. DrawUpdate slides the arrows and Visible fades them.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class MoveField
{
	/// <summary>
	/// One arrow pair: in DrawUpdate, effect[0] slides from pos_s to pos_c and effect[1] slides
	/// from pos_c to pos_d.
	/// </summary>
	public class Direction
	{
		public Vector2 pos_s = new Vector2(0, 0);
		public Vector2 pos_c = new Vector2(0, 0);
		public Vector2 pos_d = new Vector2(0, 0);
		public GameObject[] effect = new GameObject[2];
	}

	public class DirectionList
	{
		/// <summary>
		/// Frame counter of the arrow slide, cycling from 0 to c_dir_move_frame_max − 1; is_stop
		/// copies the path's is_end in CheckCellStatus.
		/// </summary>
		public int frame_dir = 0;
		public bool is_stop = false;
		public List<MoveField.Direction> dir_list = new List<Direction>();
	}

	public class Move
	{
		public int x;
		public int y;
		/// <summary>
		/// Offset in cell units, scaled by gp.bwidth and gp.bheight to give a block's starting
		/// offset during a step.
		/// </summary>
		public Vector2 offset;
	}

	public class MoveList
	{
		/// <summary>
		/// Paths with equal priority move together. dist_max is the number of one-cell steps per
		/// move, frame_blk is the frame inside the current step, and is_connect marks a looping
		/// path.
		/// </summary>
		public int priority = 1;
		public int dist_max = 1;
		public int dist_cur = 0;
		public int frame_blk = 0;
		public bool is_connect = false;
		public bool is_end = false;
		public List<Move> move_list = new List<Move>();
		/// <summary>
		/// Backup of each cell's block, parallel to move_list, refilled at the start of every step.
		/// </summary>
		public List<BlockObject> blk_list = new List<BlockObject>();
	}
	private List<DirectionList> dirListArray = new List<DirectionList>();
	private List<MoveList> moveListArray = new List<MoveList>();

	private enum STATUS {
		WAIT_ACT,
		INIT,
		START_WAIT,
		START,
		MOVE,
		END,
	};

	private STATUS status = STATUS.WAIT_ACT;
	private GameObject pfDirectionRes = null;
	private int waitCount = 0;

	private GameFieldObject field = null;
	private GameFieldParam gp = null;

	// 約0.25秒待つ
	private const int c_act_wait_count_none = 16;
	private const int c_act_wait_count_atk = 24;
	private const int c_act_wait_count_direct_atk = 40;
	private const int c_next_list_wait_count = 4;
	private const int c_blk_move_frame_max = 10;
	// 約1.5秒で矢印移動
	private const int c_dir_move_frame_max = 1 * 60 + 30;
	// 矢印が動く最初のpriority
	private const int c_move_floor_priority_init = 1;
	// 移動床を動かすSE
	private const int c_move_floor_se_interval = 6;
	// 矢印消える時間 
	private const int c_dir_fade_frame_max = 20;
	// 矢印の数
	private const int c_dir_icon_count = 2;

	private int move_floor_priority = c_move_floor_priority_init;
	private int move_floor_se_frame = c_move_floor_se_interval;

	public void Init()
	{
		pfDirectionRes = Resources.Load("INGame/FX_slip") as GameObject;
		
		field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		gp = SingletonMonoBehaviour<GameFieldParam>.Instance;
		
		Vector3 dir_move = Vector3.forward;
		// Each map floor appends one DirectionList and one MoveList at the same index.
		for (int i = 0; i < SingletonMonoBehaviour<RootController>.Instance.mapData.MoveFloorList.Count; i++ )
		{
			MapData.MoveFloor mf = SingletonMonoBehaviour<RootController>.Instance.mapData.MoveFloorList[i];
			int count = mf.moveList.Count;

			DirectionList dir_list = new DirectionList();
			MoveList move_list = new MoveList();
			move_list.priority = mf.priority;
			move_list.dist_max = mf.dist;
			
			for (int j = 0; j < count; j++)
			{
				MapData.MoveCell mc = mf.moveList[j];

				int src_x;
				int src_y;
				float angle;
				Vector2 offset;
				// get_pos_angle gives the cell the arrow points toward, the arrow's rotation
				// angle, and the cell's offset.
				get_pos_angle(mc, out src_x, out src_y, out angle, out offset);

				// move_list作る
				Move m = new Move();
				m.x = mc.position.x;
				m.y = mc.position.y;
 				m.offset = offset;
				move_list.move_list.Add(m);

				// dir_list作る
				Direction dir = new Direction();
				dir.pos_s = gp.getLocalPosition(mc.position.x, mc.position.y);
				dir.pos_d = gp.getLocalPosition(src_x, src_y);
				dir.pos_c = Vector2.Lerp(dir.pos_s, dir.pos_d, 0.5f);
				
				for (int k = 0; k < c_dir_icon_count; k++)
				{
					// Each cell gets c_dir_icon_count effects under PanelGemBottom, with their rot
					// child turned by angle around the z axis.
					dir.effect[k] = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.PanelGemBottom, pfDirectionRes);
					
					Transform tr = dir.effect[k].transform.Find("rot");
					tr.localRotation = Quaternion.AngleAxis(angle, dir_move);
				}

				dir_list.dir_list.Add(dir);
				
				// blk_list作る
				BlockObject blk = new BlockObject();
				move_list.blk_list.Add(blk);
			}
			
			// 接続フラグ
			MapData.MoveCell lastMC = mf.moveList[mf.moveList.Count-1];
			if (lastMC.IsConnect())
			{
				move_list.is_connect = true;
			}
			else
			{
				// 矢印生成
				MapData.MoveCell fastMC = mf.moveList[0];
				
				int src_x;
				int src_y;
				float angle;
				Vector2 offset;
				get_pos_angle(fastMC, out src_x, out src_y, out angle, out offset);
				
				Direction dir = new Direction();
				
				for (int j = 0; j < c_dir_icon_count; j++)
				{
					dir.effect[j] = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.PanelGemBottom, pfDirectionRes);
					
					Transform tr = dir.effect[j].transform.Find("rot");
					tr.localRotation = Quaternion.AngleAxis(angle, dir_move);
				}
				
				dir.pos_s = gp.getLocalPosition(fastMC.position.x + offset.x, fastMC.position.y + offset.y);
				dir.pos_d = dir_list.dir_list[0].pos_s;
				dir.pos_c = Vector2.Lerp(dir.pos_s, dir.pos_d, 0.5f);
				
				dir_list.dir_list.Insert(0, dir);
			}

			dirListArray.Add(dir_list);
			moveListArray.Add(move_list);
		}
	}

	/// <summary>
	/// Returns false while blocks are still moving and once the last priority has finished;
	/// otherwise returns true.
	/// </summary>
	public bool Update()
	{
		bool ret = true;
		switch (status)
		{
			case STATUS.WAIT_ACT:
				int x = 7;
				int y = 8;
				
				// Scans the 7 × 8 field; any block still flagged BLOCK_MOVE keeps the state at
				// WAIT_ACT.
				for (int _x = 0; _x < x; _x++)
				{
					for (int _y = 0; _y < y; _y++)
					{
						BlockObject block = field.GemManager.fieldBlocks[_x, _y];
						if ((block.getStatus() & BlockObject.BLOCK_STATUS.BLOCK_MOVE) != 0)
						{
							return false;
						}
					}
				}

				status = STATUS.INIT;
				break;
			case STATUS.INIT:
				// 移動できる経路をチェック
				CheckCellStatus();
				
				move_floor_priority = c_move_floor_priority_init;

				// Sets the delay before moving: 40 frames after a direct attack, 16 after no
				// attack, 24 otherwise.
				int atk_id = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetActionBlockAtkID_Last();
				if (SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.IsDirectAttack(atk_id))
				{
					waitCount = c_act_wait_count_direct_atk;
				}
				else
				{
					if (SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.IsAttackNone(atk_id))
					{
						waitCount = c_act_wait_count_none;
					}
					else
					{
						waitCount = c_act_wait_count_atk;
					}
				}
				status = STATUS.START_WAIT;
				break;
			case STATUS.START_WAIT:
				// Pre-decrement, so a count of 16 leaves START_WAIT on the 16th call.
				if (--waitCount <= 0)
				{
					status = STATUS.START;
				}
				break;
			case STATUS.START:
				start_moving_floor();
				status = STATUS.MOVE;
				break;
			case STATUS.MOVE:
				if (!update_moving_floor())
				{
					status = STATUS.END;
				}
				break;
			case STATUS.END:
				// The next priority starts after only 4 frames of waiting.
				if (check_next())
				{
					waitCount = c_next_list_wait_count;
					status = STATUS.START_WAIT;
				}
				else
				{
					status = STATUS.WAIT_ACT;
					ret = false;
				}
				break;
		}
		return ret;
	}
	
	private void start_moving_floor()
	{
		foreach (MoveList ml in moveListArray)
		{
			ml.frame_blk = 0;
			ml.dist_cur = 0;
		}
		// Starting at the interval makes the first MOVE frame play the sound at once.
		move_floor_se_frame = c_move_floor_se_interval;
	}

	private bool update_moving_floor()
	{
		bool isEndAll = true;
		foreach (MoveList ml in moveListArray)
		{
			// Only paths of the current priority that CheckCellStatus left unended take part; any
			// one of them keeps the move going.
			if (ml.priority != move_floor_priority) continue;
			
			if (ml.is_end) continue; 
			
			isEndAll = false;

			if (ml.frame_blk >= c_blk_move_frame_max)	continue;

			int endId = ml.move_list.Count - 1;
			// 初回のみ
			if (ml.frame_blk <= 0)
			{
				// ブロック情報バックアップ
				for (int id = 0; id <= endId; id++)
				{
					Move m = ml.move_list[id];
					ml.blk_list[id].Copy(field.GemManager.fieldBlocks[m.x, m.y]);
				}

				// ブロック情報移動
				int id_x,id_y;
				for(int id = 0; id <= endId; id++)
				{
					Move m = ml.move_list[id];
					id_x = m.x;
					id_y = m.y;
					
					// Other cells take the previous move's offset. The first cell takes the last
					// move's offset on a looping path and its own move's offset on an open one.
					int id_s = id - 1;
					int id_offset = id_s;
					if (id_s < 0)
					{
						id_s = endId;
						if (ml.is_connect)
						{
							id_offset = endId;
						}
						else
						{
							id_offset = 0;
						}
					}
					field.GemManager.fieldBlocks[id_x, id_y].Copy(ml.blk_list[id_s]);
					Move offsetM = ml.move_list[id_offset];
					Vector2 offset = new Vector2(offsetM.offset.x * gp.bwidth, offsetM.offset.y * gp.bheight);
					field.GemManager.fieldBlocks[id_x, id_y].SetOffset(offset);
				}
			}
			++ml.frame_blk;

			// The stored offset shrinks linearly to zero over the step, e.g. frame 5 of 10 leaves
			// half of it; the final flag turns true at frame 10.
			float per = (float)ml.frame_blk / (float)c_blk_move_frame_max;
			// 情報に合わせて変位
			for (int id = 0; id <= endId; id++)
			{
				Move m = ml.move_list[id];
				BlockObject block = field.GemManager.fieldBlocks[m.x, m.y];
				Vector2 offset_now = Vector2.Lerp(block.GetOffset(), Vector2.zero, per);

				field.GemManager.SetPositionBlockObject(m.x, m.y, offset_now, (per >= 1.0f));
			}

			// A finished step counts toward dist_max. With dist_max 2, a path moves two cells in
			// 20 frames, then is_end stops it.
			if (ml.frame_blk >= c_blk_move_frame_max)
			{
				// アイテム表示
				field.GemManager.CheckItemBlock();

				if ((++ml.dist_cur) >= ml.dist_max)
				{
					ml.is_end = true;
				}
				ml.frame_blk = 0;
			}
		}

		// 移動床動く時の音はヌルっと流したい
		if (isEndAll)
		{
			waitCount = 0;
			return false;
		}
		else
		{
			if ((++move_floor_se_frame) >= c_move_floor_se_interval)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("move_floor");
				move_floor_se_frame = 0;
			}
		}
		return true;
	}

	/*
	 * 次のpriority処理のチェック
	 */
	private bool check_next()
	{
		// Priorities must be consecutive. With floors at priorities 1 and 3 only, the search for 2
		// fails and 3 never runs. The search uses mapData's list, which Init mirrored index for
		// index.
		move_floor_priority++;
		for (int i = 0; i < SingletonMonoBehaviour<RootController>.Instance.mapData.MoveFloorList.Count; i++)
		{
			if (SingletonMonoBehaviour<RootController>.Instance.mapData.MoveFloorList[i].priority == move_floor_priority)
			{
				return true;
			}
		}
		return false;
	}

	/*
	 * 列の移動に関して
	 */
	public void CheckCellStatus()
	{
		// Resets each path and marks it ended if any of its cells has BLOCK_NOBLOCK. It then shows
		// the stop icon instead of the arrow on all of that path's effects.
		for (int n = moveListArray.Count, j = 0; j < n; ++j)
		{
			MoveList ml = moveListArray[j];

			ml.frame_blk = 0;
			ml.dist_cur = 0;
			ml.is_end = false;
			foreach (Move m in ml.move_list)
			{
				if (field.GemManager.fieldBlocks[m.x, m.y].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK))
				{
					ml.is_end = true;
					break;
				}
			}
			dirListArray[j].is_stop = ml.is_end;
			bool is_stop = dirListArray[j].is_stop;
			foreach (Direction dir in dirListArray[j].dir_list)
			{
				for (int i = 0; i < c_dir_icon_count; ++i)
				{
					dir.effect[i].transform.Find("rot/arrow").gameObject.SetActive(!is_stop);
					dir.effect[i].transform.Find("rot/stop").gameObject.SetActive(is_stop);
				}
			}
		}
	}

	/// <summary>
	/// Passes every arrow and stop widget to MenuUtil.WidgetColor with Color.clear, the widget's
	/// current color and c_dir_fade_frame_max.
	/// </summary>
	public void Visible()
	{
		string[] objpaths =
		{
			"arrow",
			"stop",
		};
		foreach (DirectionList dl in dirListArray)
		{
			foreach (Direction dir in dl.dir_list)
			{
				for (int i = 0; i < c_dir_icon_count; ++i)
				{
					for( int idx = 0; idx < objpaths.Length; idx++ )
					{
						string rel_path = "rot/" + objpaths[idx];
						GameObject obj = dir.effect[i].transform.Find( rel_path ).gameObject;
						if( obj != null )
						{
							UIWidget w = obj.GetComponent<UIWidget>();
							Color c = w.color;
							c.a = 0.0f;
							MenuUtil.WidgetColor(obj, null, Color.clear, w.color, c_dir_fade_frame_max);
						}
					}
				}
			}
		}
	}

	public void DrawUpdate()
	{
		// 外枠の矢印
		float per;
		foreach (DirectionList dlist in dirListArray)
		{
			// The counter advances even for stopped paths; only their per is held at 0, which
			// keeps their icons at pos_s and pos_c.
			dlist.frame_dir = (dlist.frame_dir + 1) % c_dir_move_frame_max;

			if (!dlist.is_stop)
			{
				// E.g. frame 45 of 90 puts effect[0] halfway from pos_s to pos_c and effect[1]
				// halfway from pos_c to pos_d.
				per = (float)dlist.frame_dir / (float)c_dir_move_frame_max;
			}
			else
			{
				per = 0;
			}

			foreach (Direction dir in dlist.dir_list)
			{
				if (dir.effect[0] != null)
				{
					dir.effect[0].transform.localPosition = Vector2.Lerp(dir.pos_s, dir.pos_c, per);
				}
				if (dir.effect[1] != null)
				{
					dir.effect[1].transform.localPosition = Vector2.Lerp(dir.pos_c, dir.pos_d, per);
				}
			}
		}
	}
}
