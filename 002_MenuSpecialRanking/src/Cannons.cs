/*
 * Places cannons on field cells; each counts down turn by turn and then fires in a straight line
 * across the board. WaveStart removes the previous wave's cannons, then spawns the current wave's
 * cannons from map data and turns their cells into cannon blocks. Update runs a countdown, fire,
 * end state machine that decrements counters and starts the fire coroutine. That coroutine runs a
 * Break or ColorChange shot for each expired cannon, and Update then moves those cannons to their
 * next step. Init must run before WaveStart or Restore, since it creates the list they use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cannons {
	public enum Type {
		Break = 1,
		ColorChange = 2,
	}

	/// <summary>
	/// Pairs a cannon's map data with its scene object; Break sets fireStart and fireEnd, and fire
	/// polls them to know when the shot has ended. The copy constructor copies only data.
	/// </summary>
	public class Cannon {
		public MapData.Cannon data;
		public GameObject go;
		public bool fireStart;
		public bool fireEnd;

		public Cannon() {
		}
		public Cannon(Cannon info) {
			this.data = info.data;
		}
	}

	enum STATUS {
		COUNTDOWN,
		FIRE,
		END,
	}

	/// <summary>
	/// The default value is COUNTDOWN, the first enum member. fireFinished is set by the fire
	/// coroutine and read by Update in the FIRE state.
	/// </summary>
	STATUS status;
	public List<Cannon> cannons;
	bool fireFinished;
	/// <summary>
	/// These make each sound play at most once per WaveStart call, however many cannons appear or
	/// vanish; both are reset at its end.
	/// </summary>
	bool seAppear;
	bool seDisappear;

	public Cannons() {
	}

	public void Init() {
		this.cannons = new List<Cannon>();
	}

	public void WaveStart() {
		//古い大砲情報を削除
		if(this.cannons.Count > 0) {
			// Each old cannon shows its end1/end2 children and shrinks to zero scale. A second
			// tween then delays its destruction by one second, and its cell is set back to
			// BLOCK_NONE.
			foreach(Cannon cannon in this.cannons) {
				cannon.go.transform.Find("end1").gameObject.SetActive(true);
				cannon.go.transform.Find("end2").gameObject.SetActive(true);
				TweenScale.Begin(cannon.go, 0.5f, new Vector3(0, 0, 1)).onFinished.Set(()=>{
					TweenScale.Begin(cannon.go, 1.0f, new Vector3(0, 0, 1)).onFinished.Set(()=>{
						GameObject.Destroy(cannon.go);
					});
				});
				//大砲パネルと通常ぱねるを入れ替える
				BlockObject objBlock = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[cannon.data.posX, cannon.data.posY];
				objBlock.setStatus(BlockObject.BLOCK_STATUS.BLOCK_NONE);
				if (seDisappear == false) {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_pitfall");
					seDisappear = true;
				}
			}
			this.cannons.Clear();
		}

		// Takes the cannon list for the wave index currently held by the enemy manager; this local
		// hides the cannons field.
		List<MapData.Cannon> cannons = SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets[SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.EnemyWaveCount].cannons;
		foreach(MapData.Cannon c in cannons) {
			Cannon cannon = new Cannon();
			cannon.data = c;
			// Each wave begins at the cannon's first step.
			cannon.data.blockIndex = 0;
			GameObject cannonPrefab = Resources.Load ("INGame/Gem_Cannon") as GameObject;
			GameObject cannonObj = NGUITools.AddChild (SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, cannonPrefab);
			Vector2 pos =SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(cannon.data.posX, cannon.data.posY);
			cannonObj.transform.localPosition = pos;
			MenuUtil.SetLayer(cannonObj, cannonPrefab);
			cannonObj.transform.Find("in").gameObject.SetActive(true);
			if(seAppear == false) {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_heavy_appear");
				seAppear = true;
			}
			cannon.go = cannonObj;

			//攻撃ブロック消去
			SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(cannon.data.posX, cannon.data.posY, null);
			SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.BreakGem(cannon.data.posX, cannon.data.posY, true);
			SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ReleaseBlockObject(cannon.data.posX, cannon.data.posY);
			BlockObject objBlock = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[cannon.data.posX, cannon.data.posY];
			objBlock.setStatus(BlockObject.BLOCK_STATUS.BLOCK_CANNON);//大砲 ブロック
			objBlock.Set(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK);
			// Needs cannon.go already set, because blockInit reads the object's children.
			this.blockInit(cannon);
			this.cannons.Add(cannon);
		}
		seAppear = false;
		seDisappear = false;
	}

	/// <summary>
	/// Returns true while a shot is being started or is running, and false otherwise. In COUNTDOWN
	/// every cannon is decremented before any is checked; for example, counters 3 and 1 become 2
	/// and 0, so one fire call handles all expired cannons. END resets only the expired cannons and
	/// goes back to COUNTDOWN only if one was found.
	/// </summary>
	public bool Update() {
		switch(status) {
			case STATUS.COUNTDOWN:
				foreach(Cannon cannon in this.cannons) {
					--cannon.data.blocks[cannon.data.blockIndex].counter;
					this.countDown(cannon);
				}
				foreach(Cannon cannon in this.cannons) {
					if(cannon.data.blocks[cannon.data.blockIndex].counter <= 0) {
						this.fireFinished = false;
						SingletonMonoBehaviour<GameSystem>.Instance.field.StartCoroutine(fire());
						this.status = STATUS.FIRE;
						return true;
					}
				}
				break;
			case STATUS.FIRE:
				if(this.fireFinished) {
					this.status = STATUS.END;
				}
				return true;
			case STATUS.END:
				foreach(Cannon cannon in this.cannons) {
					if(cannon.data.blocks[cannon.data.blockIndex].counter <= 0) {
						this.nextBlock(cannon);
						this.blockInit(cannon);
						this.status = STATUS.COUNTDOWN;
					}
				}
				break;
		}
		return false;
	}

	/** カイフク */
	public void Restore() {
		// Rebuilds the scene objects for the cannons already in the list and passes isRestore so
		// saved counters are kept. Unlike WaveStart, it does not activate the "in" child or clear
		// cells.
		foreach(Cannon cannon in this.cannons) {
			GameObject cannonPrefab = Resources.Load ("INGame/Gem_Cannon") as GameObject;
			GameObject cannonObj = NGUITools.AddChild (SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, cannonPrefab);
			Vector2 pos =SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(cannon.data.posX, cannon.data.posY);
			cannonObj.transform.localPosition = pos;
			MenuUtil.SetLayer(cannonObj, cannonPrefab);
			cannon.go = cannonObj;
			this.blockInit(cannon, true);
		}
	}

	IEnumerator Break(Cannon cannon) {
		// fire only starts this when targets is not empty, so targets[Count - 1] exists.
		List<BlockObject> targets = this.getTargets(cannon);
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttackStart(16,1, null, ELEMENT.NONE, 0);
		Transform cannonSprite = cannon.go.transform.Find("Cannon/CannonSprite");
		Transform shock = cannon.go.transform.Find("Cannon/CannonSprite/ShockSprite");
		Transform smoke = cannon.go.transform.Find("Cannon/CannonSprite/SmokeSprite");
		Transform cannonball = cannon.go.transform.Find("CannonballSprite");
		int addX = this.getNextX(cannon.data.blocks[cannon.data.blockIndex].rotate);
		int addY = this.getNextY(cannon.data.blocks[cannon.data.blockIndex].rotate);
		// The ball aims one step beyond the last target, relative to the cannon, so it flies past
		// the final cell.
		Vector2 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(targets[targets.Count - 1].GetX() + addX, targets[targets.Count - 1].GetY() + addY);
		pos -= (Vector2)cannon.go.transform.localPosition;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("taiho");
		TweenAlpha.Begin(shock.gameObject, 0.1f, 1.0f).onFinished.Set(()=>{
			TweenAlpha.Begin(shock.gameObject, 0.6f, 0.0f);
		});
		TweenAlpha.Begin(smoke.gameObject, 0.3f, 1.0f).onFinished.Set(()=>{
			TweenAlpha.Begin(smoke.gameObject, 0.4f, 0.0f);
		});
		TweenScale.Begin(smoke.gameObject, 1.0f, new Vector3(2, 2, 1)).onFinished.Set(()=>{
			smoke.localScale = Vector3.one;
		});
		TweenPosition.Begin(cannonSprite.gameObject, 0.1f, new Vector3(0, -10, 0)).onFinished.Set(()=>{
			TweenPosition.Begin(cannonSprite.gameObject, 0.1f, new Vector3(0, 0, 0));
		});
		cannon.fireStart = true;
		cannon.fireEnd = false;
		bool finished = false;
		// The flight takes 0.1 s per cell plus one step; with 3 targets it lasts 0.4 s. When it
		// finishes the ball returns to the cannon.
		TweenPosition.Begin(cannonball.gameObject, 0.1f * (targets.Count + 1), pos).onFinished.Set(()=>{
			finished = true;
			cannonball.transform.localPosition = Vector3.zero;
		});
		TweenPosition tweenPosition = cannonball.GetComponent<TweenPosition>();
		while(!finished) {
			// On each frame, any target the ball has passed along the firing direction is hit and
			// removed. The ball tween is paused for 0.05 s on each hit. The checks on x come
			// before the checks on y, so diagonal shots are tested on x.
			for(int i = targets.Count - 1; i >= 0; --i) {
				Vector2 targetPos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(targets[i].GetX(), targets[i].GetY());
				targetPos -= (Vector2)cannon.go.transform.localPosition;
				if(addX > 0 && cannonball.localPosition.x > targetPos.x) {
					SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttack(targets[i].GetX(), targets[i].GetY(), 16, 0);
					SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttackEnd(16);
					targets.Remove(targets[i]);
					tweenPosition.enabled = false;
					yield return new WaitForSeconds(0.05f);
					tweenPosition.enabled = true;
					continue;
				}
				else if(addX < 0 && cannonball.localPosition.x < targetPos.x) {
					SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttack(targets[i].GetX(), targets[i].GetY(), 16, 0);
					SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttackEnd(16);
					targets.Remove(targets[i]);
					tweenPosition.enabled = false;
					yield return new WaitForSeconds(0.05f);
					tweenPosition.enabled = true;
					continue;
				}
				else if(addY > 0 && cannonball.localPosition.y > targetPos.y) {
					SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttack(targets[i].GetX(), targets[i].GetY(), 16, 0);
					SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttackEnd(16);
					targets.Remove(targets[i]);
					tweenPosition.enabled = false;
					yield return new WaitForSeconds(0.05f);
					tweenPosition.enabled = true;
					continue;
				}
				else if(addY < 0 && cannonball.localPosition.y < targetPos.y) {
					SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttack(targets[i].GetX(), targets[i].GetY(), 16, 0);
					SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttackEnd(16);
					targets.Remove(targets[i]);
					tweenPosition.enabled = false;
					yield return new WaitForSeconds(0.05f);
					tweenPosition.enabled = true;
					continue;
				}
			}
			yield return null;
		}

		// Targets not passed when the flight ends are hit together, and then the attack is closed.
		foreach(BlockObject block in targets) {
			SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttack(block.GetX(), block.GetY(), 16, 0);
		}
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttackEnd(16);
		cannon.fireEnd = true;
	}

	IEnumerator ColorChange(Cannon cannon) {
		List<BlockObject> targets = this.getTargets(cannon);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("taiho");
		// Falls back to the cannon-level list when the current step has no parameters of its own.
		List<string> changeParams = cannon.data.blocks[cannon.data.blockIndex].changeParams;
		if(changeParams.Count < 1) {
			changeParams = cannon.data.changeParams;
		}
		string changeParam = changeParams[0];
		List<BlockObject> strokeTargets = new List<BlockObject>();
		List<string> strokeParams = new List<string>();
		List<BlockObject> lockTargets = new List<BlockObject>();
		for(int i = 0; i < targets.Count; ++i) {
			// Target i uses parameter i; past the end of the list, the last parameter is reused.
			// For example, ["r","c"] with 4 targets gives r, c, c, c.
			if(i < changeParams.Count) {
				changeParam = changeParams[i];
			}
			// The letters r, g, b, l, p and m send a target to the recolor attack, and "c" sends
			// it to the lock attack. Any other value leaves the target untouched.
			switch(changeParam) {
				case "r":
				case "g":
				case "b":
				case "l":
				case "p":
				case "m":
					strokeTargets.Add(targets[i]);
					strokeParams.Add(changeParam);
					break;
				case "c":
					lockTargets.Add(targets[i]);
					break;
			}
		}
		if(strokeTargets.Count > 0) {
			// Waits for any field change in progress to finish before starting the recolor attack.
			while(SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.IsChangeField()) {
				yield return null;
			}
			SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttackStart(18,9, "[elem:" + string.Join(",", strokeParams.ToArray()) + "][pattern:cycle]", ELEMENT.NONE, 0);
			foreach(BlockObject block in strokeTargets) {
				SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttack(block.GetX(), block.GetY(), 18, 0);
			}
		}
		if(lockTargets.Count > 0) {
			SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttackStart(1,0, null, ELEMENT.NONE, 0);
			foreach(BlockObject block in lockTargets) {
				SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.SetEnemyAttack(block.GetX(), block.GetY(), 1, 0);
			}
		}
	}

	IEnumerator fire() {
		// Starts one shot coroutine for each expired cannon that has at least one target. Type
		// Break runs Break; any other type runs ColorChange.
		foreach(Cannon cannon in this.cannons) {
			if(cannon.data.blocks[cannon.data.blockIndex].counter <= 0) {
				List<BlockObject> targets = this.getTargets(cannon);
				if(targets.Count < 1) {
					continue;
				}
				if(cannon.data.type == (int)Cannons.Type.Break) {
					SingletonMonoBehaviour<GameSystem>.Instance.field.StartCoroutine(this.Break(cannon));
				} else {
					SingletonMonoBehaviour<GameSystem>.Instance.field.StartCoroutine(this.ColorChange(cannon));
				}
			}
		}
		bool loop = true;
		// Polls once per frame until no cannon has fireStart set without fireEnd. Then it clears
		// both flags and sets fireFinished for Update.
		while(loop) {
			loop = false;
			foreach(Cannon cannon in this.cannons) {
				if(cannon.fireStart == true && cannon.fireEnd == false) {
					loop = true;
				}
			}
			yield return null;
		}
		foreach(Cannon cannon in this.cannons) {
			cannon.fireStart = false;
			cannon.fireEnd = false;
		}
		this.fireFinished = true;
		yield return null;
	}

	/// <summary>
	/// Unless restoring, resets the counter to the step's turn value. It then updates the label,
	/// rotates the "Cannon" child by -rotate degrees, and uses the black sprite for Break or the
	/// white sprite otherwise.
	/// </summary>
	void blockInit(Cannon cannon, bool isRestore = false) {
		if(isRestore == false) {
			cannon.data.blocks[cannon.data.blockIndex].counter = cannon.data.blocks[cannon.data.blockIndex].turn;
		}
		this.countDown(cannon);
		cannon.go.transform.Find("Cannon").localEulerAngles = new Vector3(0, 0, -cannon.data.blocks[cannon.data.blockIndex].rotate);
		UISprite cannonSprite = cannon.go.transform.Find("Cannon/CannonSprite").GetComponent<UISprite>();
		cannonSprite.spriteName = (cannon.data.type == (int)Cannons.Type.Break ? "TX_Gem_Cannon_black" : "TX_Gem_Cannon_white");
	}

	/// <summary>
	/// The label shows the counter. It is drawn at 1.7 scale for 0 or 1, at 1.4 for 2, and at 1.0
	/// for any other value, negative ones included.
	/// </summary>
	void countDown(Cannon cannon) {
		int cnt = cannon.data.blocks[cannon.data.blockIndex].counter;
		Transform labelTr = cannon.go.transform.Find("Label");
		labelTr.GetComponent<UILabel>().text = cnt.ToString();
		switch(cnt) {
			case 0:
				labelTr.localScale = new Vector3(1.7f, 1.7f, 1f);
				break;
			case 1:
				labelTr.localScale = new Vector3(1.7f, 1.7f, 1f);
				break;
			case 2:
				labelTr.localScale = new Vector3(1.4f, 1.4f, 1f);
				break;
			default:
				labelTr.localScale = new Vector3(1.0f, 1.0f, 1f);
				break;
		}
	}

	/// <summary>
	/// On a loopEnd step it jumps to the first loopStart step. If there is no loopStart, or the
	/// step is not loopEnd, it advances by one. On the last step it stays where it is.
	/// </summary>
	void nextBlock(Cannon cannon) {
		if(cannon.data.blocks[cannon.data.blockIndex].loopEnd == true) {
			for(int i = 0; i < cannon.data.blocks.Count; ++i) {
				if(cannon.data.blocks[i].loopStart == true) {
					cannon.data.blockIndex = i;
					return;
				}
			}
		}
		if(cannon.data.blockIndex + 1 < cannon.data.blocks.Count) {
			++cannon.data.blockIndex;
			return;
		}
	}

	/// <summary>
	/// The walk starts one cell past the cannon, so the cannon's own cell is never a target. For
	/// example, a cannon at (3,2) with rotate 90 gets (4,2), (5,2), (6,2).
	/// </summary>
	List<BlockObject> getTargets(Cannon cannon) {
		List<BlockObject> targets = new List<BlockObject>();
		int x = cannon.data.posX;
		int y = cannon.data.posY;

		int addX = this.getNextX(cannon.data.blocks[cannon.data.blockIndex].rotate);
		int addY = this.getNextY(cannon.data.blocks[cannon.data.blockIndex].rotate);
		x += addX;
		y += addY;
		while(this.isRange(x, y)) {
			targets.Add(SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[x, y]);
			x += addX;
			y += addY;
		}
		return targets;
	}

	/// <summary>
	/// rotate is in degrees, in steps of 45. An angle of 0 steps +y, 90 steps +x, and any value
	/// outside the eight listed gives 0.
	/// </summary>
	int getNextX(int rotate) {
		int value = 0;
		switch(rotate) {
			case 0:
				value = 0;
				break;
			case 45:
				value = 1;
				break;
			case 90:
				value = 1;
				break;
			case 135:
				value = 1;
				break;
			case 180:
				value = 0;
				break;
			case 225:
				value = -1;
				break;
			case 270:
				value = -1;
				break;
			case 315:
				value = -1;
				break;
		}
		return value;
	}

	int getNextY(int rotate) {
		int value = 0;
		switch(rotate) {
			case 0:
				value = 1;
				break;
			case 45:
				value = 1;
				break;
			case 90:
				value = 0;
				break;
			case 135:
				value = -1;
				break;
			case 180:
				value = -1;
				break;
			case 225:
				value = -1;
				break;
			case 270:
				value = 0;
				break;
			case 315:
				value = 1;
				break;
		}
		return value;
	}

	void breakGem(int x, int y) {
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;

		//おじゃまブロックは壊せない
		if (field.GemManager.fieldBlocks[x, y].Test( BlockObject.BLOCK_STATUS.BLOCK_NONE) || field.GemManager.fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK)) {
			return;
		}
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y, null);
		SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.BreakGem(x, y, true);
		SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ReleaseBlockObject(x, y);
	}

	bool isRange(int x, int y) {
		int minY = SingletonMonoBehaviour<GameSystem>.Instance.field.GetValidBottomIndex();
		int width = 7;
		int height = 9;
		// The board is 7 columns wide, and rows run from the field's valid bottom index up to 7.
		// Row 8 is outside, because y must be below height - 1.
		if(x < 0 || x >= width || y < minY || y >= height - 1) {
			return false;
		}
		return true;
	}
}
