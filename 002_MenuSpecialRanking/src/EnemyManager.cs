using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 敵マネージャ: ウェイブの敵をステージデータ(WaveSets・EnemySets・ActionTables・TargetSets)から作り、
/// ダメージを受け、行動テーブルに従って EnemyAttackManager で攻撃する。GUID 0 はステージの攻撃。
/// </summary>
public class EnemyManager : SingletonMonoBehaviour<EnemyManager>
{
	public class DamageInfo
	{
		public enum EFFECT_KIND
		{
			NONE,
			NORMAL,
			ALL,		// 全体攻撃の最初の１体
			POISON,
		}
		public int index;
		public int damage;
		public EFFECT_KIND kind;
		public ELEMENT element;
		public ATTACK_TYPE type;
	}

	// 宝箱を落とす敵
	public class DropInfo
	{
		public int wave;
		public int index;
		public int type;
	}

	const int c_actionWait = 40;

	public List<EnemyObject> enemy_list = new List<EnemyObject>();
	public BlockMarker blockMarker = new BlockMarker();
	public int EnemyWaveCount;
	public int EnemyWaveCountDisp;
	public int EnemyWaveCountMaxDisp;
	public int EnemyWaveCountLocal;
	public int EnemyTotalTurn;
	public List<DropInfo> dropList = new List<DropInfo>();

	int guidCount;
	List<DamageInfo> hits = new List<DamageInfo>();
	int[] estimate = new int[0];
	List<int> actQueue = new List<int>();
	int actWait;
	int lastAtkID;
	bool previewDone = true;
	bool poisonKilled;
	bool prevAttackZoom;
	List<int> markedGuids = new List<int>();
	EnemyAttackInfo attackInfo;
	GameObject dmgPrefab;

	GameSystem gs { get { return SingletonMonoBehaviour<GameSystem>.Instance; } }
	MapData map { get { return gs.mapData; } }
	EnemyAttackManager eam { get { return gs.enemy_atk_manager; } }

	// --------------------------------- ウェイブ

	// ステージ開始時: エキストラウェイブの組み込みと宝箱を持つ敵の決定
	public void DropEnemyCheck(List<int> dropBoxs, bool isClear)
	{
		map.UpdateEnemyWave(isClear && 0 < map.Info.extraWaveSetLevel);
		EnemyWaveCount = EnemyWaveCountLocal = EnemyTotalTurn = 0;
		EnemyWaveCountDisp = map.WaveSets.Count > 0 ? map.WaveSets[0].no : 0;
		EnemyWaveCountMaxDisp = 0;
		List<DropInfo> slots = new List<DropInfo>();
		for (int w = 0; w < map.WaveSets.Count; ++w) {
			EnemyWaveCountMaxDisp = Mathf.Max(EnemyWaveCountMaxDisp, map.WaveSets[w].no + 1);
			for (int i = 0; i < map.WaveSets[w].enemies.Count; ++i) {
				slots.Add(new DropInfo { wave = w, index = i });
			}
		}
		dropList.Clear();
		foreach (int type in dropBoxs) {
			if (slots.Count <= 0) break;
			DropInfo d = slots[Random.Range(0, slots.Count)];
			slots.Remove(d);
			d.type = type;
			dropList.Add(d);
		}
	}

	public void SetEnemy()
	{
		MapData.WaveSet ws = map.WaveSets[EnemyWaveCount];
		EnemyWaveCountDisp = ws.no;
		createEnemies();
		guidCount += enemy_list.Count;
		foreach (EnemyObject e in enemy_list) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(e.EnemyID, "voiceStart");
		}
		gs.playScore.WaveStart(ws.no, ws.extra);
	}

	void createEnemies()
	{
		if (attackInfo == null) {
			attackInfo = new EnemyAttackInfo();
			dmgPrefab = Resources.Load("INGame/dmg_param") as GameObject;
		}
		MapData.WaveSet ws = map.WaveSets[EnemyWaveCount];
		enemy_list.Clear();
		for (int i = 0; i < ws.enemies.Count; ++i) {
			MapData.Enemy me = ws.enemies[i];
			EnemyObject e = new EnemyObject();
			e.GUID = guidCount + i + 1;
			e.EnemyID = me.enemyID;
			if (!gs.enemyData.EnemySets.TryGetValue(me.enemyID, out e.data)) {
				e.data = new EnemiesData.EnemyData();
			}
			e.Hitpoint = e.MaxHitpoint = Mathf.Max(1, e.data.enemyLife);
			e.Element = ElementUtil.Element(e.data.attribution);
			e.ImageID = e.data.imageID;
			map.ActionTables.TryGetValue(me.actionTableID, out e.actionTable);
			bool boss = e.data.Category == EnemiesData.CATEGORY.BOSS;
			GameObject go = NGUITools.AddChild(GameObject.Find(boss ? "Boss_Connecters" : "Enemy_Connecters"), Resources.Load("enemy_object") as GameObject);
			go.transform.localPosition = new Vector3((i - (ws.enemies.Count - 1) * 0.5f) * 160f, 0, 0);
			e.enemy_disp = go.GetComponent<EnemyDispObject>();
			if (e.enemy_disp == null) {
				e.enemy_disp = go.AddComponent<EnemyDispObject>();
			}
			e.enemy_disp.Setup(e);
			enemy_list.Add(e);
		}
	}

	// ウェイブ開始時の先制攻撃 (0 ターン目の行動)
	public void FirstAttack()
	{
		for (int i = 0; i < enemy_list.Count; ++i) {
			MapData.Turn t = currentTurn(enemy_list[i]);
			if (t != null && !string.IsNullOrEmpty(t.action)) {
				act(i, t);
			}
		}
		preview();
	}

	// 次のウェイブがなければ true
	public bool UpdateWaveCount()
	{
		if (EnemyWaveCount + 1 >= map.WaveSets.Count) {
			return true;
		}
		++EnemyWaveCount;
		EnemyWaveCountDisp = map.WaveSets[EnemyWaveCount].no;
		return false;
	}

	public bool EndWaveCurrent()
	{
		return EnemyWaveCount >= map.WaveSets.Count - 1;
	}

	public void ReleaseEnemy()
	{
		foreach (EnemyObject e in enemy_list) {
			GameObject.Destroy(e.enemy_disp.gameObject);
		}
		enemy_list.Clear();
		blockMarker.Clear();
		markedGuids.Clear();
		hits.Clear();
		actQueue.Clear();
		if (attackInfo != null) {
			attackInfo.SetWarning(null, -1);
			attackInfo.SetBalloon(null, -1);
		}
	}

	public void Win()
	{
		foreach (EnemyObject e in enemy_list) {
			if (!e.isNoHp()) {
				MenuUtil.SetTrigger(e.enemy_disp.gameObject, null, "win");
				SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(e.EnemyID, "voiceWin");
			}
		}
	}

	// --------------------------------- 問い合わせ

	public bool CheckEnemyAlive()
	{
		return enemy_list.Exists(e => !e.isNoHp());
	}

	public List<int> GetEnemyAliveList()
	{
		List<int> list = new List<int>();
		for (int i = 0; i < enemy_list.Count; ++i) {
			if (!enemy_list[i].isNoHp()) list.Add(i);
		}
		return list;
	}

	public EnemyObject GetEnemy(int guid)
	{
		return enemy_list.Find(e => e.GUID == guid);
	}

	public EnemyObject GetEnemyObjectByIndex(int index)
	{
		return (0 <= index && index < enemy_list.Count) ? enemy_list[index] : null;
	}

	// 見つからないとき(ステージの攻撃、前のウェイブの敵)は 0
	public int GetEnemyIndex(int guid)
	{
		return Mathf.Max(0, enemy_list.FindIndex(e => e.GUID == guid));
	}

	public bool IsBoss(int guid)
	{
		EnemyObject e = GetEnemy(guid);
		return e != null && e.data.Category == EnemiesData.CATEGORY.BOSS;
	}

	public int GetEnemyPower(int guid)
	{
		EnemyObject e = GetEnemy(guid);
		return e != null ? e.data.baseAttack : 0;
	}

	public int GetEnemyHeal(int guid)
	{
		EnemyObject e = GetEnemy(guid);
		return e != null ? e.data.dustHeal : 0;
	}

	public int GetEnemyPoisonPower(int guid)
	{
		EnemyObject e = GetEnemy(guid);
		return e != null ? e.data.poisonAttack : 0;
	}

	public ELEMENT GetEnemyElement(int guid)
	{
		EnemyObject e = GetEnemy(guid);
		return e != null ? e.Element : ELEMENT.NONE;
	}

	public Vector3 GetEnemyDispPos(int index)
	{
		EnemyObject e = GetEnemyObjectByIndex(index);
		return e != null ? e.enemy_disp.transform.position : Vector3.zero;
	}

	public Vector3 GetEnemyTargetPos(int index)
	{
		return GetEnemyDispPos(index);
	}

	public Vector2 GetEnemyConnectPos(int index)
	{
		return GetEnemyDispPos(index);
	}

	public int GetActionBlockAtkID_Last()
	{
		return lastAtkID;
	}

	public void SelectTargetAll(bool on)
	{
		foreach (EnemyObject e in enemy_list) {
			e.enemy_disp.SetTarget(on && !e.isNoHp());
		}
	}

	public void SetPrevAttackZoom(bool on)
	{
		prevAttackZoom = on;
	}

	public void DebugEnemyLife(int life)
	{
		foreach (EnemyObject e in enemy_list) {
			if (e.isNoHp()) continue;
			e.Hitpoint = Mathf.Min(life, e.Hitpoint);
			e.enemy_disp.SetHitpoint(e.Hitpoint, e.MaxHitpoint);
		}
	}

	// --------------------------------- ダメージ

	// 属性の相性: 赤→緑→青→赤が弱点、逆は耐性、白と紫はお互いに
	float rate(ELEMENT atk, ELEMENT def)
	{
		if ((atk == ELEMENT.WHITE && def == ELEMENT.PURPLE) || (atk == ELEMENT.PURPLE && def == ELEMENT.WHITE)) {
			return gs.DamageRatePurpleWhite;
		}
		int a = atk == ELEMENT.RED ? 0 : atk == ELEMENT.GREEN ? 1 : atk == ELEMENT.BLUE ? 2 : -1;
		int d = def == ELEMENT.RED ? 0 : def == ELEMENT.GREEN ? 1 : def == ELEMENT.BLUE ? 2 : -1;
		if (a < 0 || d < 0 || a == d) return 1.0f;
		return (a + 1) % 3 == d ? 1.0f + gs.DamageRateWeak : gs.DamageRateResist;
	}

	public void GetTargetEnemyEstimateBegin()
	{
		estimate = new int[enemy_list.Count];
		for (int i = 0; i < enemy_list.Count; ++i) {
			estimate[i] = enemy_list[i].Hitpoint;
		}
		foreach (DamageInfo h in hits) {
			if (h.damage > 0) estimate[h.index] -= h.damage;
		}
	}

	// 倒しきっていない敵のうち一番効く敵
	public int GetTargetEnemyEstimate(ELEMENT element, int dmg)
	{
		if (estimate.Length != enemy_list.Count) {
			GetTargetEnemyEstimateBegin();
		}
		int best = -1;
		float bestRate = 0;
		for (int i = 0; i < enemy_list.Count; ++i) {
			float r = rate(element, enemy_list[i].Element);
			if (!enemy_list[i].isNoHp() && 0 < estimate[i] && bestRate < r) {
				best = i;
				bestRate = r;
			}
		}
		if (best < 0) {
			best = Mathf.Max(0, enemy_list.FindIndex(e => !e.isNoHp()));
		}
		if (best < estimate.Length) {
			estimate[best] -= (int)(dmg * bestRate);
		}
		return best;
	}

	// 飛んでいる攻撃を登録する (当たるのは SetHitDamage)
	public void SetHitDamageStart(int index, int dmg, DamageInfo.EFFECT_KIND kind, ELEMENT element, ATTACK_TYPE type)
	{
		if (index < 0 || index >= enemy_list.Count) return;
		int d = (dmg > 0 && type != ATTACK_TYPE.HEAL) ? (int)(dmg * rate(element, enemy_list[index].Element)) : dmg;
		hits.Add(new DamageInfo { index = index, damage = d, kind = kind, element = element, type = type });
	}

	// 攻撃が当たった: point を与える (負は回復)
	public void SetHitDamage(int index, Vector3 pos, int point)
	{
		DamageInfo h = hits.Find(o => o.index == index);
		if (h != null) hits.Remove(h);
		EnemyObject e = GetEnemyObjectByIndex(index);
		if (e == null || e.isNoHp()) return;
		if (point < 0) {
			e.Hitpoint = Mathf.Min(e.MaxHitpoint, e.Hitpoint - point);
			e.enemy_disp.SetHitpoint(e.Hitpoint, e.MaxHitpoint);
			e.enemy_disp.Damage(dmgPrefab, point);
			return;
		}
		ELEMENT element = h != null ? h.element : ELEMENT.NONE;
		ATTACK_TYPE type = h != null ? h.type : ATTACK_TYPE.NORMAL;
		if (type != ATTACK_TYPE.HEAL) {
			// 属性の相性とリーダースキル(弱点クリティカル・特攻)
			float r = rate(element, e.Element);
			LeaderSkill leader = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.leaderSkill;
			point = (int)(point * r * leader.InvokeGetRate<CriticalAtk>(s => s.CriticalAtkRate(1.0f < r)) * leader.InvokeGetRate<AtkSpRate>(s => s.SpRate()));
		}
		damage(index, point, element, type);
	}

	public bool IsDamageCountEnd()
	{
		return hits.Count <= 0;
	}

	void damage(int index, int point, ELEMENT element, ATTACK_TYPE type)
	{
		EnemyObject e = enemy_list[index];
		if (point <= 0) return;
		int over = Mathf.Max(0, point - e.Hitpoint);
		e.Hitpoint = Mathf.Max(0, e.Hitpoint - point);
		e.enemy_disp.SetHitpoint(e.Hitpoint, e.MaxHitpoint);
		e.enemy_disp.Damage(dmgPrefab, point);
		gs.playScore.AddDamage(point, over, e.MaxHitpoint, element, type);
		if (!e.isNoHp()) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(e.EnemyID, "voiceDmg");
			return;
		}
		// 倒した
		e.enemy_disp.Dead();
		SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(e.EnemyID, "voiceLose");
		blockMarker.Take(e.GUID);
		markedGuids.Remove(e.GUID);
		attackInfo.SetWarning(null, e.EnemyID, e.GUID);
		DropInfo d = dropList.Find(o => o.wave == EnemyWaveCount && o.index == index);
		if (d != null) {
			dropList.Remove(d);
			SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.DropBox(index, d.type);
		}
		gs.field.NotifyDeadGoddess(index);
	}

	public void SetPoisonToEnemy(DiverObject diver, EnemyObject enemy)
	{
		enemy.poisonTurn = diver.poisonTurnLeft;
		enemy.poisonDmg = diver.poisonDmg;
		enemy.poisonRate = diver.poisonRate;
	}

	// --------------------------------- ターン

	public void AddTurn()
	{
		++EnemyTotalTurn;
		actQueue.Clear();
		for (int i = 0; i < enemy_list.Count; ++i) {
			EnemyObject e = enemy_list[i];
			if (e.isNoHp()) continue;
			advance(e.actionTable, ref e.blockIndex, ref e.blockTurn, ref e.loopCount);
			++e.turnTotal;
			actQueue.Add(i);
		}
		previewDone = false;
	}

	// 敵ターンの始まり: 毒のダメージ
	public void BeginUpdate()
	{
		poisonKilled = false;
		for (int i = 0; i < enemy_list.Count; ++i) {
			EnemyObject e = enemy_list[i];
			if (e.isNoHp() || e.poisonTurn <= 0) continue;
			--e.poisonTurn;
			damage(i, e.poisonDmg + e.MaxHitpoint * e.poisonRate / 100, ELEMENT.PURPLE, ATTACK_TYPE.NORMAL);
			poisonKilled |= e.isNoHp();
		}
	}

	// 毒で敵が全滅した
	public bool CheckPoisoned()
	{
		return poisonKilled && !CheckEnemyAlive();
	}

	// 行動中は true。行動し終わったら次のターンの予告(警告とロックオン)を出す
	public bool UpdateEnemy()
	{
		if (actWait > 0) {
			--actWait;
			return true;
		}
		while (actQueue.Count > 0) {
			int i = actQueue[0];
			actQueue.RemoveAt(0);
			MapData.Turn t = currentTurn(enemy_list[i]);
			if (enemy_list[i].isNoHp() || t == null || string.IsNullOrEmpty(t.action)) continue;
			act(i, t);
			actWait = c_actionWait;
			return true;
		}
		if (!previewDone) {
			previewDone = true;
			preview();
		}
		return false;
	}

	static void advance(MapData.ActionTable table, ref int block, ref int turn, ref int loop)
	{
		if (table == null || table.actionBlocks.Count <= 0) return;
		if (++turn <= Mathf.Max(1, table.actionBlocks[block].totalTurn)) return;
		turn = 1;
		if (++loop < table.actionBlocks[block].loopCount) return;
		loop = 0;
		int next = table.JumpIndex(block);
		block = 0 <= next ? next : Mathf.Min(block + 1, table.actionBlocks.Count - 1);
	}

	static MapData.Turn currentTurn(EnemyObject e)
	{
		if (e.actionTable == null || e.actionTable.actionBlocks.Count <= 0) return null;
		int turn = e.blockTurn;
		return e.actionTable.actionBlocks[e.blockIndex].turn.Find(t => t.id == turn);
	}

	void act(int index, MapData.Turn t)
	{
		EnemyObject e = enemy_list[index];
		AttacksData.AttackData ad;
		string progId = t.action;
		if (SingletonMonoBehaviour<RootController>.Instance.attackData.Attacks.TryGetValue(t.action, out ad)) {
			progId = ad.prog_id;
		}
		int type = eam.GetAttackType(progId);
		if (type < 0) {
			type = eam.GetAttackType("direct_attack");
		}
		lastAtkID = type;
		e.enemy_disp.StartAttackEffect();
		attackInfo.SetBalloon(t.balloon, e.EnemyID);
		attackInfo.SetWarning(null, e.EnemyID, e.GUID);
		string name = !string.IsNullOrEmpty(t.actionName) ? t.actionName : ad != null ? ad.name : null;
		if (ad != null && ad.cutin && !string.IsNullOrEmpty(name)) {
			SingletonMonoBehaviour<GameFieldCutInManager>.Instance.StartEnemySkillCutIn(name);
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(e.EnemyID, eam.IsDirectAttack(type) ? "voiceAtk_short" : "voiceAtk_long");
		if (eam.IsDirectAttack(type)) {
			gs.field.CreateEffectToLife(index, e.data.baseAttack, e.Element);
			return;
		}
		ELEMENT element = string.IsNullOrEmpty(t.actionColorParam) ? e.Element : ElementUtil.Element(t.actionColorParam);
		// 予告で印を付けていればその印の位置 (消されたジェムは外れる)
		List<int> targets = markedGuids.Remove(e.GUID) ? blockMarker.Take(e.GUID) : lockOn(t);
		eam.SetEnemyAttackStart(type, t.actionParam, t.actionParamString, element, e.GUID);
		foreach (int xy in targets) {
			eam.SetEnemyAttack(BlockObject.UnPackedX(xy), BlockObject.UnPackedY(xy), type, e.GUID);
		}
		eam.SetEnemyAttackEnd(type);
	}

	// ロックオン先: "position" は決まったマス、それ以外は普通のジェムから num 個
	List<int> lockOn(MapData.Turn t)
	{
		List<int> list = new List<int>();
		MapData.TargetSet ts;
		if (t.lockOn < 0 || !map.TargetSets.TryGetValue(t.lockOn, out ts)) return list;
		if (ts.type.Contains("position")) {
			foreach (MapData.Position p in ts.positions) {
				if (gs.field.IsRange(p.x, p.y)) list.Add(BlockObject.PackedXY(p.x, p.y));
			}
			return list;
		}
		GameFieldGemManager gem = SingletonMonoBehaviour<GameFieldGemManager>.Instance;
		int x = 0, y = 0;
		gem.RandomPosStatusStart();
		for (int n = Mathf.Max(1, ts.num); 0 < n && gem.RandomPosStatusElem(ref x, ref y, BlockObject.BLOCK_STATUS.BLOCK_IDLE, ELEMENT.ANY); ) {
			if (y < gs.field.GetValidBottomIndex() || !gem.fieldBlocks[x, y].IsNormal()) continue;
			list.Add(BlockObject.PackedXY(x, y));
			--n;
		}
		return list;
	}

	// 次のターンに行動する敵の警告を出し、狙うマスに印を付ける
	void preview()
	{
		foreach (EnemyObject e in enemy_list) {
			if (e.isNoHp()) continue;
			int block = e.blockIndex, turn = e.blockTurn, loop = e.loopCount;
			advance(e.actionTable, ref block, ref turn, ref loop);
			if (e.actionTable == null || e.actionTable.actionBlocks.Count <= 0) continue;
			MapData.Turn t = e.actionTable.actionBlocks[block].turn.Find(o => o.id == turn);
			if (t == null || string.IsNullOrEmpty(t.action)) continue;
			if (!string.IsNullOrEmpty(t.warning)) {
				attackInfo.SetWarning(t.warning, e.EnemyID, e.GUID);
			}
			MapData.TargetSet ts;
			if (!map.TargetSets.TryGetValue(t.lockOn, out ts)) continue;
			BlockMarker.KIND kind = ts.type.Contains("position") ? BlockMarker.KIND.POSITION : ts.type.Contains("direct") ? BlockMarker.KIND.DIRECT : BlockMarker.KIND.GEM;
			foreach (int xy in lockOn(t)) {
				blockMarker.Mark(BlockObject.UnPackedX(xy), BlockObject.UnPackedY(xy), kind, e.GUID);
			}
			markedGuids.Add(e.GUID);
		}
	}

	// --------------------------------- 中断データ

	public void OnWriteData(PlayData data)
	{
		PlayData._RESUME_INFO r = data.RESUME_INFO;
		r.waveCount = EnemyWaveCount;
		r.waveCountLocal = EnemyWaveCountLocal;
		r.totalTurn = EnemyTotalTurn;
		r.guidCount = guidCount;
		r.DROP = dropList;
		r.ENEMIES = enemy_list.ConvertAll(e => new PlayData._ENEMY_INFO {
			GUID = e.GUID, Hitpoint = e.Hitpoint, Element = e.Element, ImageID = e.ImageID,
			blockIndex = e.blockIndex, blockTurn = e.blockTurn, loopCount = e.loopCount, turnTotal = e.turnTotal,
			poisonTurn = e.poisonTurn, poisonDmg = e.poisonDmg, poisonRate = e.poisonRate,
		});
	}

	// 盤面の復帰のあと、敵の攻撃の復帰の前に呼ぶ
	public void OnRestoreData(PlayData data)
	{
		PlayData._RESUME_INFO r = data.RESUME_INFO;
		EnemyWaveCount = r.waveCount;
		EnemyWaveCountDisp = map.WaveSets[EnemyWaveCount].no;
		EnemyWaveCountLocal = r.waveCountLocal;
		EnemyTotalTurn = r.totalTurn;
		dropList = r.DROP;
		createEnemies();
		guidCount = r.guidCount;
		for (int i = 0; i < enemy_list.Count && i < r.ENEMIES.Count; ++i) {
			EnemyObject e = enemy_list[i];
			PlayData._ENEMY_INFO s = r.ENEMIES[i];
			e.GUID = s.GUID;
			e.Hitpoint = s.Hitpoint;
			e.Element = s.Element;
			e.ImageID = s.ImageID;
			e.blockIndex = s.blockIndex;
			e.blockTurn = s.blockTurn;
			e.loopCount = s.loopCount;
			e.turnTotal = s.turnTotal;
			e.poisonTurn = s.poisonTurn;
			e.poisonDmg = s.poisonDmg;
			e.poisonRate = s.poisonRate;
			e.enemy_disp.Setup(e);
			if (e.isNoHp()) {
				e.enemy_disp.Dead();
			}
		}
		preview();
	}
}
