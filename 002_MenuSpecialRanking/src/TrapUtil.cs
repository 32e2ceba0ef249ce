/*
 * Classifies the trap on a board cell by testing the block's flags, element and effects, the
 * moving-bomb list and the soul-trap marker in a fixed priority order. Cannons and black holes are
 * decided first. For other blocks, the element, lock and effect checks pick a type that the later
 * moving-bomb, dust and marker checks can replace. VOID applies only when nothing else matched.
 */
using System;
using System.Linq;

public class TrapUtil
{
  public enum TRAP_TYPE
  {
    NONE,
    LOCK_LV1,
    LOCK_LV2,
    LOCK_LV3,
    BOMB,
    GUARD,
    BREATH,
    DIRECT_LOCK,
    FIELD_LOCK,
    GEM_LOCK,
    DUST_GEM,
    BIG_BOMB,
    GEM_HEAL,
    POWER_UP,
    HEAVY,
    VOID,
    POISON,
    MOVING_BOMB,
    CANNON_BREAK,
    CANNON_COLOR_CHANGE,
    METEO,
    BLACKHOLE,
    TRAP_NONE = NONE,
    // 宝箱 (ドロップの種類)
    TRAP_BOX1 = 0,
    TRAP_BOX2,
    TRAP_BOX3,
    TRAP_BOX4,
    TRAP_CLEAR_BOX = 10,
  }

  public TrapUtil() { }

  public static TRAP_TYPE GetTrapType(int x, int y, BlockObject block)
  {
    TRAP_TYPE type = TRAP_TYPE.NONE;

    if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_CANNON))
    {
      // First throws if no cannon sits at (x, y), so a cannon-flagged block needs a matching
      // cannon entry.
      var cannon = GameFieldStageGimmickManager.Instance.cannons.cannons.First(c => c.data.posX == x && c.data.posY == y);
      if (cannon.data.type == 1)
      {
        type = TRAP_TYPE.CANNON_BREAK;
      }
      else
      {
        type = TRAP_TYPE.CANNON_COLOR_CHANGE;
      }
    }
    else if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_BLACKHOLE))
    {
      type = TRAP_TYPE.BLACKHOLE;
    }
    else
    {
      if (ElementUtil.IsEnemySp(block.getElement()))
      {
        if (ElementUtil.IsWitchBreathe(block.getElement()))
        {
          type = TRAP_TYPE.BREATH;
        }
        else if (ElementUtil.IsHeavy(block.getElement()))
        {
          type = TRAP_TYPE.HEAVY;
        }
        else if (ElementUtil.IsMeteo(block.getElement()))
        {
          type = TRAP_TYPE.METEO;
        }
      }
      else if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK))
      {
        // A lock with a hit count above 3 stays NONE, and any positive count skips the guard and
        // power-up tests.
        if (0 < block.hit_count)
        {
          switch (block.hit_count)
          {
            case 1:
              type = TRAP_TYPE.LOCK_LV1;
              break;
            case 2:
              type = TRAP_TYPE.LOCK_LV2;
              break;
            case 3:
              type = TRAP_TYPE.LOCK_LV3;
              break;
            default:
              break;
          }
        }
        else if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_GUARD))
        {
          type = TRAP_TYPE.GUARD;
        }
        else if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_POWER_UP))
        {
          type = TRAP_TYPE.POWER_UP;
        }
      }
      else if (block.GetEffect(typeof(EnemyAttackBlockBigBomb)) != null)
      {
        type = TRAP_TYPE.BIG_BOMB;
      }
      else if (block.GetEffect(typeof(EnemyAttackPoison)) != null)
      {
        type = TRAP_TYPE.POISON;
      }
      else if (block.GetEffect(typeof(EnemyAttackBlockBomb)) != null)
      {
        type = TRAP_TYPE.BOMB;
      }

      // 移動爆弾判定
      EnemyAttackManager eatkm = GameSystem.Instance.enemy_atk_manager;
      // Runs after every branch above in this block, so a moving bomb at (x, y) overrides whatever
      // type was chosen there.
      EnemyAttackMovingBomb eatk_moving_bomb = (EnemyAttackMovingBomb)eatkm.eatkLists[24];
      if (eatk_moving_bomb.bombList.Count(b => b.x == x && b.y == y) > 0)
      {
        type = TRAP_TYPE.MOVING_BOMB;
      }
      else if (ElementUtil.IsDust(block.getElement()))
      {
        type = TRAP_TYPE.DUST_GEM;
      }
      else
      {
        // ソウルトラップ
        BlockMarker marker = GameSystem.Instance.enemy_manager.blockMarker;
        // Position markers win over direct markers, and any other mark counts as GEM_LOCK.
        if (marker.IsMark(x, y))
        {
          if (marker.IsPositionMarker(x, y))
          {
            type = TRAP_TYPE.FIELD_LOCK;
          }
          else if (marker.IsDirectMarker(x, y))
          {
            type = TRAP_TYPE.DIRECT_LOCK;
          }
          else
          {
            type = TRAP_TYPE.GEM_LOCK;
          }
        }
      }
    }

    // 空きマス表示
    if (type == TRAP_TYPE.NONE && GameSystem.Instance.enemy_atk_manager.IsVoidField(x, y))
    {
      type = TRAP_TYPE.VOID;
    }

    return type;
  }
}
