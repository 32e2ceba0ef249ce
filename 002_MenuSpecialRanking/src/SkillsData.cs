/*
 * Keeps two skill tables keyed by id: leader skills in LeaderSkillSets and battle skills in
 * SkillSets. Load reads both from JSON text assets under Resources, but only when ServerClient is
 * not connected; the public Load*Json methods accept text from any source. Each loader passes the
 * text through MenuUtil.ReplaceTagToBR, maps it with LitJson onto the JSON_ classes, then copies
 * every entry into the runtime LeaderSkillData or SkillData form. The Write methods run the
 * reverse copy, serialize with LitJson, apply MenuUtil.ReplaceBRToTag and overwrite a file at the
 * given path.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using LitJson;

public class SkillsData : MonoBehaviour {
	
	// -----------------------------------------------------
	// リーダースキルのスキルデータクラス
	// -----------------------------------------------------
	public class LeaderSkillData {
		/// <summary>
		/// Runtime form of one leader skill, filled by LoadLeaderSkillDataJson; id is also its key
		/// in LeaderSkillSets.
		/// </summary>
		public int id;		
		public string name;		
		public string name_cutin;		
		public string info_cutin;		
		public string info_text;		
		public string prog_id;
		public float rate;
		public int num;
		public float greater_rate;
		public float less_rate;
		public int ch_num;
		/// <summary>
		/// After loading this holds seven entries in order, so colors[i] matches JSON field
		/// color{i}; WriteLeaderSkillJson reads indices 0 to 6 and needs all seven.
		/// </summary>
		public List<string> colors = new List<string>();
		/// <summary>
		/// Filled from generic_param by StringParser.ParseOfListValue; the writers leave
		/// generic_param unset, so this list is not carried into written files.
		/// </summary>
		public List<Dictionary<String, String>> genericParamDic = new List<Dictionary<String, String>>();
		
		/// <summary>
		/// Equals the number of color slots, color0 through color6.
		/// </summary>
		public static int COLOR_NUM = 7;
	};
	
	// バトルスキルのスキルデータクラス
	public class SkillData {
		/// <summary>
		/// Runtime form of one battle skill, filled by LoadDiverSkillDataJson; id is also its key
		/// in SkillSets.
		/// </summary>
		public int id;		
		public string diver_name;		
		public string name;		
		public string name_cutin;		
		public string info_text;		
		public string info_guide_text;		
		public int cost;
		public int max_lv;
		public string prog_id;
		public int dmg_rate;
		public int p_heal;
		public string src_color;
		public string dst_color;
		public string rm_color;
		public string type;
		public int num;
		public int rc_left;
		public int rc_top;
		public int rc_right;
		public int rc_bottom;
		/// <summary>
		/// Filled by the same generic_param parsing as the leader form.
		/// </summary>
		public List<Dictionary<String, String>> genericParamDic = new List<Dictionary<String, String>>();
	};

	// ----------------------------------------------------------------------------
	// ファイル読み込み(外部より呼び出す)
	// ----------------------------------------------------------------------------
	public Dictionary<int, LeaderSkillData> LeaderSkillSets = new Dictionary<int, LeaderSkillData>();
	/// <summary>
	/// Each loader replaces its table wholesale, and each id may appear only once, since
	/// Dictionary.Add throws on a repeat.
	/// </summary>
	public Dictionary<int, SkillData> SkillSets = new Dictionary<int, SkillData>();
	
	
	// ----------------------------------
	// スキルデータの読み込み
	// ----------------------------------
	private string getString(XmlDocument doc, string tag) {
		// Returns the inner text of the first element with this tag anywhere in the document, or
		// "0" when none exists.
		XmlNodeList LsrID = doc.GetElementsByTagName(tag);
		foreach (XmlNode id in LsrID)
		{
			return id.InnerText;
		}
		return "0";
	}
	/// <summary>
	/// Inherits the "0" fallback, so a missing tag yields 0; text that is not an integer makes
	/// int.Parse throw.
	/// </summary>
	private int getInt(XmlDocument doc, string tag) { return int.Parse(getString(doc, tag)); }

	public void Load() {
		// When connected, nothing is loaded here and both tables keep whatever they already held.
		if (!SingletonMonoBehaviour< ServerClient >.Instance.ConnectActive) {
			LoadFromIndex( 0 );
			LoadFromIndex( 1 );
		}
	}
	
	public void LoadFromIndex(int index) {
		// Index 0 loads battle skills from json/skill, index 1 loads leader skills from
		// json/autoskill; any other index does nothing.
		switch (index) {
		case 0:
			// The table is cleared before the asset is read, and the JSON loader clears it again
			// once parsing succeeds.
			SkillSets.Clear();
			string skillFile = "json/skill";
			TextAsset diverSkillLoader = Resources.Load(skillFile) as TextAsset;
			LoadDiverSkillDataJson( diverSkillLoader.text );
			break;
		case 1:
			LeaderSkillSets.Clear();
			string autoSkillFile = "json/autoskill";
			TextAsset leaderSkillLoader = Resources.Load(autoSkillFile) as TextAsset;
			LoadLeaderSkillDataJson( leaderSkillLoader.text );
			break;
		}
	}

	public void LoadLeaderSkillDataJson(string  text) {
		MenuUtil.ReplaceTagToBR( ref text );
		// Parsing happens before Clear, so text that LitJson cannot map throws and leaves the
		// previous table untouched.
		JSON_LeaderSkillData json = JsonMapper.ToObject<JSON_LeaderSkillData>( text );
		LeaderSkillSets.Clear();

		foreach(JSON_gameDataLeaderSkill data in json.GAME_DATA.gameDataAutoSkill) {
			LeaderSkillData ld = new LeaderSkillData();
			ld.id = data.id;
			ld.name = data.name;
			ld.name_cutin = data.name_cutin;
			ld.info_cutin = data.info_cutin;
			ld.info_text = data.info_text;
			ld.prog_id = data.prog_id;
			// The JSON holds these rates as double; they are narrowed to float here and widened
			// back on write.
			ld.rate = (float)data.rate;
			ld.num = data.num;
			ld.greater_rate = (float)data.greater_rate;
			ld.less_rate = (float)data.less_rate;
			ld.ch_num = data.ch_num;
			// Added in slot order so that colors[i] corresponds to color{i}.
			ld.colors.Add(data.color0);
			ld.colors.Add(data.color1);
			ld.colors.Add(data.color2);
			ld.colors.Add(data.color3);
			ld.colors.Add(data.color4);
			ld.colors.Add(data.color5);
			ld.colors.Add(data.color6);
			ld.genericParamDic = StringParser.ParseOfListValue( data.generic_param ) ;
			// A repeated id throws ArgumentException and ends the loop, keeping the entries added
			// so far.
			LeaderSkillSets.Add(data.id, ld);
		}
	}

	public void WriteLeaderSkillJson(string path) {
	
		// RESULT stays at 0; only GAME_DATA is filled.
		JSON_LeaderSkillData json = new JSON_LeaderSkillData();
		json.GAME_DATA = new JSON_GAME_DATA_LEADER_SKILL();
		json.GAME_DATA.gameDataAutoSkill = new List<JSON_gameDataLeaderSkill>();
		// Entries are emitted in the dictionary's enumeration order, not sorted by id.
		foreach(KeyValuePair<int, LeaderSkillData> it in LeaderSkillSets) {
			LeaderSkillData ld = it.Value;
			JSON_gameDataLeaderSkill data = new JSON_gameDataLeaderSkill();
			data.id = ld.id;
			data.name = ld.name;
			data.name_cutin = ld.name_cutin;
			data.info_cutin = ld.info_cutin;
			data.info_text = ld.info_text;
			data.prog_id = ld.prog_id;
			data.rate = ld.rate;
			data.num = ld.num;
			data.greater_rate = ld.greater_rate;
			data.less_rate = ld.less_rate;
			data.ch_num = ld.ch_num;
			int colorId = 0;
			// The post-increment walks indices 0 to 6; a colors list with fewer than seven entries
			// throws ArgumentOutOfRangeException.
			data.color0 = ld.colors[colorId++];
			data.color1 = ld.colors[colorId++];
			data.color2 = ld.colors[colorId++];
			data.color3 = ld.colors[colorId++];
			data.color4 = ld.colors[colorId++];
			data.color5 = ld.colors[colorId++];
			data.color6 = ld.colors[colorId++];
			json.GAME_DATA.gameDataAutoSkill.Add(data);
		}

		string output = JsonMapper.ToJson(json);
		MenuUtil.ReplaceBRToTag(ref output);
		// StreamWriter(path) creates or overwrites the file, and WriteLine ends the output with a
		// line terminator.
		var sw = new StreamWriter(path);
		sw.WriteLine(output);
		sw.Close();
		sw.Dispose();
	}

	public void LoadDiverSkillDataJson(string text) {
		MenuUtil.ReplaceTagToBR( ref text );
		JSON_DiverSkillData json = JsonMapper.ToObject<JSON_DiverSkillData>(text);
		// As with leader skills, the table is cleared only after the text has parsed.
		SkillSets.Clear();
		
		foreach(JSON_gameDataDiverSkill data in json.GAME_DATA.gameDataSkill) {
			SkillData bd = new SkillData();
			bd.id = data.id;
			bd.diver_name = data.diver_name;
			bd.name = data.name;
			bd.name_cutin = data.name_cutin;
			bd.info_text = data.info_text;
			bd.info_guide_text = data.info_guide_text;
			bd.cost = data.cost;
			bd.max_lv = data.max_lv;
			bd.prog_id = data.prog_id;
			bd.dmg_rate = data.dmg_rate;
			bd.p_heal = data.p_heal;
			bd.src_color = data.src_color;
			bd.dst_color = data.dst_color;
			bd.rm_color = data.rm_color;
			bd.type = data.type;
			bd.num = data.num;
			bd.rc_left = data.rc_left;
			bd.rc_top = data.rc_top;
			bd.rc_right = data.rc_right;
			bd.rc_bottom = data.rc_bottom;
			bd.genericParamDic = StringParser.ParseOfListValue( data.generic_param ) ;
			// A repeated id throws here as well, keeping earlier entries.
			SkillSets.Add(data.id, bd);
		}
	}

	public void WriteDiverSkillJson(string path) {
		
		JSON_DiverSkillData json = new JSON_DiverSkillData();
		json.GAME_DATA = new JSON_GAME_DATA_DIVER_SKILL();
		json.GAME_DATA.gameDataSkill = new List<JSON_gameDataDiverSkill>();
		foreach(KeyValuePair<int, SkillData> it in SkillSets) {
			SkillData bd = it.Value;
			JSON_gameDataDiverSkill data = new JSON_gameDataDiverSkill();
			data.id = bd.id;
			data.diver_name = bd.diver_name;
			data.name = bd.name;
			data.name_cutin = bd.name_cutin;
			data.info_text = bd.info_text;
			data.info_guide_text = bd.info_guide_text;
			data.cost = bd.cost;
			data.max_lv = bd.max_lv;
			data.prog_id = bd.prog_id;
			data.dmg_rate = bd.dmg_rate;
			data.p_heal = bd.p_heal;
			data.src_color = bd.src_color;
			data.dst_color = bd.dst_color;
			data.rm_color = bd.rm_color;
			data.type = bd.type;
			data.num = bd.num;
			data.rc_left = bd.rc_left;
			data.rc_top = bd.rc_top;
			data.rc_right = bd.rc_right;
			data.rc_bottom = bd.rc_bottom;
			json.GAME_DATA.gameDataSkill.Add(data);
		}
		
		string output = JsonMapper.ToJson(json);
		MenuUtil.ReplaceBRToTag(ref output);
		var sw = new StreamWriter(path);
		sw.WriteLine(output);
		sw.Close();
		sw.Dispose();
	}
	
	//
	// *************************************************
	// リーダースキル	
	// *************************************************
	//
	[Serializable]
	public class JSON_gameDataLeaderSkill {
		/// <summary>
		/// Field names must match the JSON keys exactly, since LitJson maps members by name.
		/// </summary>
		public int id;		
		public string name;		
		public string name_cutin;		
		public string info_cutin;		
		public string info_text;		
		public string prog_id;
		public double rate;
		public int num;
		public double greater_rate;
		public double less_rate;
		public int ch_num;
		public string color0;
		public string color1;
		public string color2;
		public string color3;
		public string color4;
		public string color5;
		public string color6;
		public string generic_param;
	};
	
	[Serializable]
	public class JSON_GAME_DATA_LEADER_SKILL {
		/// <summary>
		/// The list key is gameDataAutoSkill, the layout that LoadFromIndex reads from
		/// json/autoskill.
		/// </summary>
		public List<JSON_gameDataLeaderSkill> gameDataAutoSkill;
	}
	
	[Serializable]
	public class JSON_LeaderSkillData {
		/// <summary>
		/// Root object: RESULT plus GAME_DATA, which wraps the skill list.
		/// </summary>
		public int RESULT;
		public JSON_GAME_DATA_LEADER_SKILL GAME_DATA;
	};

	//
	// *************************************************
	// バトルスキル	
	// *************************************************
	//
	[Serializable]
	public class JSON_gameDataDiverSkill {
		/// <summary>
		/// Mirrors SkillData field for field, with generic_param kept as raw text.
		/// </summary>
		public int id;		
		public string diver_name;		
		public string name;		
		public string name_cutin;		
		public string info_text;		
		public string info_guide_text;		
		public int cost;
		public int max_lv;
		public string prog_id;
		public int dmg_rate;
		public int p_heal;
		public string src_color;
		public string dst_color;
		public string rm_color;
		public string type;
		public int num;
		public int rc_left;
		public int rc_top;
		public int rc_right;
		public int rc_bottom;
		public string generic_param;
	};

	[Serializable]
	public class JSON_GAME_DATA_DIVER_SKILL {
		/// <summary>
		/// gameDataSkill holds the battle skill entries, the layout read from json/skill.
		/// </summary>
		public List<JSON_gameDataDiverSkill> gameDataSkill;
	}

	[Serializable]
	public class JSON_DiverSkillData {
		public int RESULT;
		public JSON_GAME_DATA_DIVER_SKILL GAME_DATA;
	};

};
