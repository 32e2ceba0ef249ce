/*
 * Holds diver definitions in DiverSets, keyed by id, and converts them to and from JSON shaped as
 * GAME_DATA.gameDataDiver. LoadJson parses the text with LitJson into JSON_DiverData, then copies
 * each flat JSON_gameDataDiver entry into a DiverData. On the way it turns the category id into
 * its name through ServerClientDB and gathers the numbered voice and evolve-card fields into lists
 * and an array. WriteJson runs the same mapping backwards over DiverSets and writes the result to
 * a file. RARITY and ATTRIBUTION name the star grades and the colour-named attributes.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;

public class DiversData : MonoBehaviour
{

	/// <summary>
	/// NONE is set to -1, so the members after it count up from 0: STAR_1 is 0 and STAR_6 is 5,
	/// while each Alias holds the star count as text, one higher than the numeric value.
	/// </summary>
	public enum RARITY
	{
		[Alias("NONE")]
		NONE = -1,

		[Alias("1")]
		STAR_1,

		[Alias("2")]
		STAR_2,

		[Alias("3")]
		STAR_3,

		[Alias("4")]
		STAR_4,

		[Alias("5")]
		STAR_5,

		[Alias("6")]
		STAR_6,
	}

	/// <summary>
	/// WHITE starts at 0 and the rest follow in order, so BLACK is 4.
	/// </summary>
	public enum ATTRIBUTION
	{
		WHITE = 0,
		RED,
		BLUE,
		GREEN,
		BLACK
	}

	/// <summary>
	/// In-memory form of one diver. Unlike the JSON entry it keeps no id, because the id is the
	/// DiverSets key. It stores the category both as an id and as the looked-up name, holds the
	/// five evolve cards in a fixed array, and keeps voice names in lists that LoadJson fills with
	/// only the non-empty slots.
	/// </summary>
	public class DiverData
	{
		//1 カテゴリ名(10,24)
		public int category_id;
		/// <summary>
		/// Name filled from the category_id lookup; WriteJson exports from this name, not from
		/// category_id.
		/// </summary>
		public string category;	

		//2 ギャラリー番号
		public int gallary_order_no;

		//3 ディバーの名前
		public string name;

		//4 ディバーの画像ID	イラスト画像ファイル名によって使用する
		public int image_id;

		//5 顔画像ID	敵NPCの場合はボスか否かの判定に使用する
		public int face_id;

		//6 カットイン画像ID	DBには用意しておく必要がある。
		public int leader_cutin_id;

		//7 ディバーの座標調整_ホーム H　Y方向
		public int offset_home_h;    

		//8 ディバーの座標調整_ホーム W　X方向
		public int offset_home_w;   

		//9 ディバーの座標調整_ディバー取得 H　Y方向
		public int offset_diverget_h;   
		
		//10 ディバーの座標調整_スキルカットイン H	Y方向
		public int offset_skill_cutin_h;   

		//11 タイプ 天使(10,09)、悪魔(10,10)
		public int type;	

		//12 タイプ表示名	例： 錬金術Lv3  5属性  天使かどうかの判定に使う
		public string type_name;

		//13 名前ロゴの色	⇒要確認(計算式もしくは設定値)
		public int rarity;	  

		//14 コスト
		public int cost;

		//15 通常リミット
		public int max_level;

		//16 ブレイクのリミット
		public int max_level_over_limit;

		//17 成長タイプ
		public int grow_type;

		//18 属性	INDEXで返却する
		public int attribution;

		//19 ライフ
		public int base_life;

		//20 回復力
		public int base_heal;

		//21 攻撃力
		public int base_attack;

		//22 スキル1ID
		public int skill_id;

		//23 オートスキルID
		public int skill_id_auto;

		//24 オート必殺技ID
		public int skill_id_auto_special;

		//25 進化(0/1)
		public int evolve;

		//26 進化先ID	進化できる場合は次のディバーのIDが入る。進化できない場合は０
		public int evolve_id;

		//28 進化コスト	進化時必要になるコスト
		public int evolve_cost;

		//29～33 進化に必要なカード1～5
		public int[] evolve_card = new int[5];

		//34 進化に必要なカード枚数	４～５枚
		public int evolve_num;

		//35 進化に必要なカードの上昇値の合計 
		public int evolve_num_status;

		//36 ディバーの開発者ページに記載するプロフィール	開發担当者以下、会社概要欄にて記載される文章
		public string profile_text;

		//37 図鑑用情報テキスト	
		public string info_words;

		//38～41 ボイス4種類		名前(11(10,XX))
		public List<string> voice_skill = new List<string>();
		/// <summary>
		/// LoadJson fills this with up to three non-empty profile voice names, in slot order.
		/// </summary>
		public List<string> voice_profile = new List<string>();
		
		//42～44 ホーム画面用セリフ4種類
		public string home_words1;
		public string home_words2;
		public string home_words3;
		public string home_words4;
		
		//45 元画像のイラスト担当者
		public string illustrator;
		//46 キャラクターボイスプロに対してのオマージュ等を書くためのモノ
		public string character_voice;

		//47 ギャラリーに出現するか0：ギャラリーに非表示　1：ギャラリーに表示	0：非表示　1：表示
		public int sell_flag;

		//48 ギャラリーに出るときのタイプ	０：ギャラリーでソートされたときにレアリティの若番として表示	１：レアリティ６の後ろに表示
		public int gallary_type;
		
		//53 ギャラリーに出る場合の売却価格
		public int sell_base_price;

		//54 属性２
		public int attribution_sub;

		//55 カード重複回数上限	 
		public int overlap_reinforce_limit_count;

		//59 金で成長させる回数の累計の上限回数値
		public int param_promote_limit_count;
		
		//60 「成長値を最小まで戻す」機能のコスト
		public int param_promote_reset_cost;
		
		//61 金で成長させるのに必要な金額
		public int param_promote_coin;
		
		//62 レアリティ到達により進化条件が満たされているか判定するフラグ
		public int param_promote_evolve_flag;
		
		//63 進化先図鑑ID
		public int param_promote_evolve_id;
		
		//64 進化に必要なコスト
		public int param_promote_evolve_cost;
		
		//65 重複強化素材ID
		public List<int> overlap_reinforce_card_ids;

		//66	IP収益ディバー表示対象フラグ
		public int ip_flag;
		
		//67	交換に必要なポイント
		public int exchange_point;
		
		//68	キャラ詳細　ボスBGMファイル名
		public string character_bgm;
	}

	/// <summary>
	/// Flat shape of one diver entry in the JSON. LitJson matches fields to JSON keys by name, so
	/// renaming a field changes the key it reads and writes.
	/// </summary>
	[Serializable]
	public class JSON_gameDataDiver
	{ 

		//9 ユニークID00040　このIDを初期値9に紐づける
		public int id;	  
		//10 カテゴリ名(10,24)
		public int category_id;

		//13 ギャラリー番号
		public int gallary_order_no;

		//17 ディバーの名前
		public string name;

		//18 ディバーの画像ID	イラスト画像ファイル名によって使用する
		public int image_id;	  

		//19 顔画像ID	敵NPCの場合はボスか否かの判定に使用する
		public int face_id;

		//20 カットイン画像ID	DBには用意しておく必要がある。
		public int leader_cutin_id;

		//21 ディバーの座標調整_ホーム H　Y方向
		public int offset_home_h;    

		//22 ディバーの座標調整_ホーム W　X方向
		public int offset_home_w;    

		//23 ディバーの座標調整_ディバー取得 H　Y方向
		public int offset_diverget_h;    

		//24 ディバーの座標調整_スキルカットイン H	Y方向
		public int offset_skill_cutin_h;    

		//25 タイプ 天使(10,09)、悪魔(10,10)
		public int type;	

		//26 タイプ表示名	例： 錬金術Lv3  5属性  天使かどうかの判定に使う
		public string type_name;

		//27 名前ロゴの色	⇒要確認(計算式もしくは設定値)
		public int rarity;	  

		//28 コスト
		public int cost;

		//29 通常リミット
		public int max_level;

		//30 ブレイクのリミット
		public int max_level_over_limit;

		//31 成長タイプ
		public int grow_type;

		//32 属性	INDEXで返却する
		public int attribution;

		//33 ライフ
		public int base_life;

		//34 攻撃力
		public int base_attack;
		
		//35 回復力
		public int base_heal;

		//36 スキル1ID
		public int skill_id;	  
		//37 オートスキルID
		public int skill_id_auto;	  
		//38 オート必殺技ID
		public int skill_id_auto_special;	  
		//39 進化(0/1)
		public int evolve;	  
		//40 進化先ID	進化できる場合は次のディバーのIDが入る。進化できない場合は０
		public int evolve_id;	  
		//42 進化コスト	進化時必要になるコスト
		public int evolve_cost;	  
		//43～47 進化に必要なカード1～5
		public int evolve_card1;	  
		public int evolve_card2;	  
		public int evolve_card3;	  
		public int evolve_card4;	  
		public int evolve_card5;	  
		//48 進化に必要なカード枚数	４～５枚
		public int evolve_num;	  

		//49 進化に必要なカードの上昇値の合計 
		public int evolve_num_status;	  
		//50～53 ボイス4種類		名前(11(10,XX))
		public string voice_skill1;
		public string voice_skill2;
		public string voice_skill3;
		public string voice_profile1;	  
		public string voice_profile2;	  
		public string voice_profile3;	  
		//56 ディバーの開発者ページに記載するプロフィール	開發担当者以下、会社概要欄にて記載される文章
		public string profile_text;	  
		//57 図鑑用情報テキスト	
		public string info_words;	  
		//58～61 ホーム画面用セリフ4種類
		public string home_words1;	  
		public string home_words2;	  
		public string home_words3;	  
		public string home_words4;	  
		//62 元画像のイラスト担当者
		public string illustrator;	  
		//63 キャラクターボイスプロに対してのオマージュ等を書くためのモノ
		public string character_voice;	  

		//64 ギャラリーに出現するか0：ギャラリーに非表示　1：ギャラリーに表示	0：非表示　1：表示
		public int sell_flag;	  

		//60 ギャラリーに出るときのタイプ	０：ギャラリーでソートされたときにレアリティの若番として表示	１：レアリティ６の後ろに表示
		public int gallary_type;	  

		//68 ギャラリーに出る場合の売却価格
		public int sell_base_price;	  

		//69 属性２
		public int attribution_sub;

		//70 カード重複回数上限	 
		public int overlap_reinforce_limit_count;

		//80 重複強化素材ID
		public List<int> overlap_reinforce_card_ids;

		//74 金で成長させる回数の累計の上限回数値
		public int param_promote_limit_count;
		
		//75 「成長値を最小まで戻す」機能のコスト
		public int param_promote_reset_cost;
		
		//76 金で成長させるのに必要な金額
		public int param_promote_coin;
		
		//77 レアリティ到達により進化条件が満たされているか判定するフラグ
		public int param_promote_evolve_flag;
		
		//78 進化先図鑑ID
		public int param_promote_evolve_id;
		
		//79 進化に必要なコスト
		public int param_promote_evolve_cost;

		//81	IP収益ディバー表示対象フラグ
		public int ip_flag;
		
		//82	交換に必要なポイント
		public int exchange_point;
		
		//83	キャラ詳細　ボスBGMファイル名
		public string character_bgm;
	}

	[Serializable]
	public class JSON_GAME_DATA
	{
		/// <summary>
		/// All diver entries; LoadJson iterates this list directly, so it must be present in the
		/// parsed text.
		/// </summary>
		public List<JSON_gameDataDiver>gameDataDiver;
	}

	/// <summary>
	/// Root object of the diver JSON, with the entries under GAME_DATA.
	/// </summary>
	[Serializable]
	public class JSON_DiverData
	{
		public int RESULT;
		public JSON_GAME_DATA GAME_DATA;
	}

	/// <summary>
	/// Diver table keyed by the JSON id; LoadJson replaces its whole contents and WriteJson exports
	/// it.
	/// </summary>
	public Dictionary<int, DiverData>DiverSets = new Dictionary<int, DiverData>();

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// Returns the text of the first element with the given tag anywhere in the document, or "0"
	/// when there is none. getInt therefore reads a missing tag as 0, while non-numeric text makes
	/// int.Parse throw.
	/// </summary>
	string getString(System.Xml.XmlDocument doc,string tag)
	{
		System.Xml.XmlNodeList cells = doc.GetElementsByTagName(tag);
		foreach(System.Xml.XmlNode node in cells)
		{
			return node.InnerText;
		}
		return "0";
	}
	
	int getInt(System.Xml.XmlDocument doc,string tag)
	{
		return int.Parse(getString(doc,tag));
	}
	
	public void Load()
	{
		LoadFromIndex(0);
	}

	public void LoadFromIndex(int index)
	{
	}

	public void LoadJson(string text)
	{
		// The raw text goes through MenuUtil.ReplaceTagToBR before parsing. WriteJson applies
		// MenuUtil.ReplaceBRToTag after serialising, so a load followed by a write passes text
		// fields through both.
		MenuUtil.ReplaceTagToBR(ref text);		JSON_DiverData json = JsonMapper.ToObject<JSON_DiverData>(text);

		// Cleared only after parsing succeeds, so text that fails to parse leaves the previous
		// table intact. A failure inside the loop leaves a partly rebuilt table.
		DiverSets.Clear();
		foreach (JSON_gameDataDiver tmp in json.GAME_DATA.gameDataDiver)
		{
			DiverData data = new DiverData();

			// WriteJson turns this name back into an id with DB_CategoryIndex, so the exported
			// category_id depends on that reverse lookup rather than on the stored category_id.
			data.category = ServerClientDB.Instance.DB_CategoryString(tmp.category_id);
			data.category_id = tmp.category_id;
			data.gallary_order_no = tmp.gallary_order_no;
			data.name = tmp.name;
			data.image_id = tmp.image_id;
			data.face_id = tmp.face_id;
			data.leader_cutin_id = tmp.leader_cutin_id;
			data.offset_home_h = tmp.offset_home_h;
			data.offset_home_w = tmp.offset_home_w;
			data.offset_diverget_h = tmp.offset_diverget_h;
			data.offset_skill_cutin_h = tmp.offset_skill_cutin_h;
			data.type = tmp.type;
			data.type_name = tmp.type_name;
			data.rarity = tmp.rarity;
			data.cost = tmp.cost;
			data.max_level = tmp.max_level;
			data.max_level_over_limit = tmp.max_level_over_limit;
			data.grow_type = tmp.grow_type;
			data.attribution = tmp.attribution;
			data.base_life = tmp.base_life;
			data.base_heal = tmp.base_heal;
			data.base_attack = tmp.base_attack;
			data.skill_id = tmp.skill_id;
			data.skill_id_auto = tmp.skill_id_auto;
			data.skill_id_auto_special = tmp.skill_id_auto_special;
			data.evolve = tmp.evolve;
			data.evolve_id = tmp.evolve_id;
			data.evolve_cost = tmp.evolve_cost;
			// The five numbered card fields map to array slots 0 to 4, and WriteJson reverses the
			// same order.
			data.evolve_card[0] = tmp.evolve_card1;
			data.evolve_card[1] = tmp.evolve_card2;
			data.evolve_card[2] = tmp.evolve_card3;
			data.evolve_card[3] = tmp.evolve_card4;
			data.evolve_card[4] = tmp.evolve_card5;
			data.evolve_num = tmp.evolve_num;
			data.evolve_num_status = tmp.evolve_num_status;
			// Only non-null, non-empty names are added, so gaps close up. For example,
			// voice_skill1 "" and voice_skill2 "v2" give the list ["v2"], which WriteJson later
			// writes back as voice_skill1 "v2" with the other two slots null.
			if (tmp.voice_skill1 != null && tmp.voice_skill1.Length > 0)
			{
				data.voice_skill.Add(tmp.voice_skill1);
			}
			if (tmp.voice_skill2 != null && tmp.voice_skill2.Length > 0)
			{
				data.voice_skill.Add(tmp.voice_skill2);
			}
			if (tmp.voice_skill3 != null && tmp.voice_skill3.Length > 0)
			{
				data.voice_skill.Add(tmp.voice_skill3);
			}
			if (tmp.voice_profile1 != null && tmp.voice_profile1.Length > 0)
			{
				data.voice_profile.Add(tmp.voice_profile1);
			}
			if (tmp.voice_profile2 != null && tmp.voice_profile2.Length > 0)
			{
				data.voice_profile.Add(tmp.voice_profile2);
			}
			if (tmp.voice_profile3 != null && tmp.voice_profile3.Length > 0)
			{
				data.voice_profile.Add(tmp.voice_profile3);
			}
			data.profile_text = tmp.profile_text;
			data.info_words = tmp.info_words;
			data.home_words1 = tmp.home_words1;
			data.home_words2 = tmp.home_words2;
			data.home_words3 = tmp.home_words3;
			data.home_words4 = tmp.home_words4;
			data.illustrator = tmp.illustrator;
			data.character_voice = tmp.character_voice;
			data.sell_flag = tmp.sell_flag;
			data.gallary_type = tmp.gallary_type;
			data.sell_base_price = tmp.sell_base_price;
			data.attribution_sub = tmp.attribution_sub;
			data.overlap_reinforce_limit_count = tmp.overlap_reinforce_limit_count;
			data.param_promote_limit_count = tmp.param_promote_limit_count;
			data.param_promote_reset_cost = tmp.param_promote_reset_cost;
			data.param_promote_coin = tmp.param_promote_coin;
			data.param_promote_evolve_flag = tmp.param_promote_evolve_flag;
			data.param_promote_evolve_id = tmp.param_promote_evolve_id;
			data.param_promote_evolve_cost = tmp.param_promote_evolve_cost;
			// Assigns the list reference, so the DiverData and the parsed entry share one list
			// object.
			data.overlap_reinforce_card_ids = tmp.overlap_reinforce_card_ids;
			data.ip_flag = tmp.ip_flag;
			data.exchange_point = tmp.exchange_point;
			data.character_bgm = tmp.character_bgm;

			// Dictionary.Add throws on a repeated id, stopping the load partway through the
			// entries.
			DiverSets.Add(tmp.id, data);
		}
	}

	/// <summary>
	/// Builds a fresh JSON_DiverData from DiverSets; RESULT keeps its default of 0.
	/// </summary>
	public void WriteJson(string path)
	{
		JSON_DiverData json = new JSON_DiverData();
		json.GAME_DATA = new JSON_GAME_DATA();
		json.GAME_DATA.gameDataDiver = new List<JSON_gameDataDiver>();
		foreach (KeyValuePair<int, DiverData> tmp in DiverSets)
		{
			DiverData data = tmp.Value;
			JSON_gameDataDiver d = new JSON_gameDataDiver();

			// The id comes from the dictionary key because DiverData has no id field of its own.
			d.id = tmp.Key;
			d.category_id = ServerClientDB.Instance.DB_CategoryIndex(data.category);
			d.gallary_order_no = data.gallary_order_no;
			d.name = data.name;
			d.image_id = data.image_id;
			d.face_id = data.face_id;
			d.leader_cutin_id = data.leader_cutin_id;
			d.offset_home_h = data.offset_home_h;
			d.offset_home_w = data.offset_home_w;
			d.offset_diverget_h = data.offset_diverget_h;
			d.offset_skill_cutin_h = data.offset_skill_cutin_h;
			d.type = data.type;
			d.type_name = data.type_name;
			d.rarity = data.rarity;
			d.cost = data.cost;
			d.max_level = data.max_level;
			d.max_level_over_limit = data.max_level_over_limit;
			d.grow_type = data.grow_type;
			d.attribution = data.attribution;
			d.base_life = data.base_life;
			d.base_heal = data.base_heal;
			d.base_attack = data.base_attack;
			d.skill_id = data.skill_id;
			d.skill_id_auto = data.skill_id_auto;
			d.skill_id_auto_special = data.skill_id_auto_special;
			d.evolve = data.evolve;
			d.evolve_id = data.evolve_id;
			d.evolve_cost = data.evolve_cost;
			d.evolve_card1 = data.evolve_card[0];
			d.evolve_card2 = data.evolve_card[1];
			d.evolve_card3 = data.evolve_card[2];
			d.evolve_card4 = data.evolve_card[3];
			d.evolve_card5 = data.evolve_card[4];
			d.evolve_num = data.evolve_num;
			d.evolve_num_status = data.evolve_num_status;
			// Each slot takes the list element at its position, or null when the list is shorter;
			// elements after the third are not written.
			d.voice_skill1 = data.voice_skill.Count > 0 ? data.voice_skill[0] : null;
			d.voice_skill2 = data.voice_skill.Count > 1 ? data.voice_skill[1] : null;
			d.voice_skill3 = data.voice_skill.Count > 2 ? data.voice_skill[2] : null;
			d.voice_profile1 = data.voice_profile.Count > 0 ? data.voice_profile[0] : null;
			d.voice_profile2 = data.voice_profile.Count > 1 ? data.voice_profile[1] : null;
			d.voice_profile3 = data.voice_profile.Count > 2 ? data.voice_profile[2] : null;
			d.profile_text = data.profile_text;
			d.info_words = data.info_words;
			d.home_words1 = data.home_words1;
			d.home_words2 = data.home_words2;
			d.home_words3 = data.home_words3;
			d.home_words4 = data.home_words4;
			d.illustrator = data.illustrator;
			d.character_voice = data.character_voice;
			d.sell_flag = data.sell_flag;
			d.gallary_type = data.gallary_type;
			d.sell_base_price = data.sell_base_price;
			d.attribution_sub = data.attribution_sub;
			d.overlap_reinforce_limit_count = data.overlap_reinforce_limit_count;
			d.param_promote_limit_count = data.param_promote_limit_count;
			d.param_promote_reset_cost = data.param_promote_reset_cost;
			d.param_promote_coin = data.param_promote_coin;
			d.param_promote_evolve_flag = data.param_promote_evolve_flag;
			d.param_promote_evolve_id = data.param_promote_evolve_id;
			d.param_promote_evolve_cost = data.param_promote_evolve_cost;
			d.overlap_reinforce_card_ids = data.overlap_reinforce_card_ids;
			d.ip_flag = data.ip_flag;
			d.exchange_point = data.exchange_point;
			d.character_bgm = data.character_bgm;
			
			// Entries are appended in the order the dictionary enumerates them.
			json.GAME_DATA.gameDataDiver.Add(d);
		}
		string text = JsonMapper.ToJson(json);
		// ReplaceBRToTag reverses the conversion LoadJson applied. StreamWriter then creates or
		// overwrites the file at path, and WriteLine adds a line break after the JSON.
		MenuUtil.ReplaceBRToTag(ref text);		System.IO.StreamWriter sw = new System.IO.StreamWriter(path);
		sw.WriteLine(text);
		sw.Close();
		sw.Dispose();
	}
}
