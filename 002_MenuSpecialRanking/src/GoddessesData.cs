/*
 * Turns JSON payloads into goddess profiles and goddess skill records, each stored in a dictionary
 * keyed by id. LoadGoddessDataJson and LoadGoddessSkillDataJson first pass the whole text through
 * MenuUtil.ReplaceTagToBR. They then let LitJson's JsonMapper fill the Serializable JSON_* classes
 * and copy every entry into the runtime GoddessData or GoddessSkillData shape. The copy gathers
 * numbered JSON fields into arrays, converts the background colour string to a Color, and narrows
 * the skill rate to float. The two loaders share no state and can be called in either order.
 */
using UnityEngine;
using System;
using LitJson;

//女神のデータロード

public class GoddessesData : MonoBehaviour {

	public class GoddessData {
		/// <summary>
		/// These sizes are read when a GoddessData is constructed, to size its arrays. The loader
		/// writes fixed indexes, so shrinking any of them below the count it fills would throw
		/// IndexOutOfRangeException.
		/// </summary>
		public static int DIALOGUE_ATK_NUM = 5;
		public static int DIALOGUE_DEF_NUM = 5;
		public static int DIALOGUE_RES_NUM = 10;
		public static int VOICE_NUM = 3;
		public static int VOICE_RESULT_NUM = 3;
		public static int VOICE_BATTLE_NUM = 3;
		
		public int id; // 識別ID
		public string god_name; // 名前
		public string god_en_name; // 英語名
		public int attribution; // 属性
		/// <summary>
		/// Built by HexToColor, with alpha fixed at 255.
		/// </summary>
		public Color bg_color; // 背景色
		public string god_info; // 説明文
		public int skill_id; // 使用スキルID
		public string bg; // 背景ファイル名
		public int offsetY;//メニュー画像垂直オフセット
		public int diver_id;//アバター画像表示用
		public int image_id;//外も女神バトル表示用
		public int menu_offsetX;
		public int menu_offsetY;
		public int res_offsetX;
		public int res_offsetY;

		/// <summary>
		/// Slot n-1 holds the JSON field with suffix n. For example, dialog_atk_03 goes to
		/// dialogue_atk[2].
		/// </summary>
		public string[] dialogue_atk = new string[DIALOGUE_ATK_NUM];//攻撃時ダイアログ
		public string[] dialogue_def = new string[DIALOGUE_DEF_NUM];//防御時ダイアログ
		public string[] dialogue_res = new string[DIALOGUE_RES_NUM];//耐性獲得ダイアログ
		
		public string voice_select;//女神選択時ボイス
		public string[] voice_18 = new string[VOICE_NUM];//18秒ボイス
		public string[] voice_result = new string[VOICE_RESULT_NUM];//結果画面ボイス
		public string[] voice_18_battle = new string[VOICE_BATTLE_NUM];//戦闘時ボイス
		public string voice_18_extend;//18秒まで残り時間
		public string voice_18_bye;//終了時
		public string voice_home;//ホームボイス
		}

	[Serializable]
	public class JSON_gameDataGoddess{
		public int id; // 識別ID
		public string goddess_name; // 名前
		public string goddess_en_name; // 英語名
		public int attribution; // 属性
		public int image_id; //タイトル画像識別ID
		public int skill_id; // 使用スキルID
		public int witch_diver_id; //使用アバター識別ID
		public string file_name_bg; // 背景ファイル名
		public string color_bg; // 背景色
		public int offset_Y;	//メニュー画像の表示位置補正
		public int menu_offset_X;
		public int menu_offset_Y;
		public int res_offset_X;
		public int res_offset_Y;
		public string info_text; // 説明文
		public string dialog_atk_01;	//攻撃時ダイアログ
		public string dialog_atk_02;
		public string dialog_atk_03;
		public string dialog_atk_04;
		public string dialog_atk_05;
		public string dialog_def_01;	//防御時ダイアログ
		public string dialog_def_02;
		public string dialog_def_03;
		public string dialog_def_04;
		public string dialog_def_05;
		public string dialog_res_01;	//耐性獲得ダイアログ
		public string dialog_res_02;
		public string dialog_res_03;
		public string dialog_res_04;
		public string dialog_res_05;
		public string dialog_res_06;
		public string dialog_res_07;
		public string dialog_res_08;
		public string dialog_res_09;
		public string dialog_res_10;
		public string voice_select;		//女神選択時ボイス
		public string voice_18_01;		//18秒ボイス
		public string voice_18_02;
		public string voice_18_03;
		public string voice_result_01;	//結果画面ボイス
		public string voice_result_02;
		public string voice_result_03;
		public string voice_18_battle_01;	//戦闘時ボイス
		public string voice_18_battle_02;
		public string voice_18_battle_03;
		public string voice_18_extend;	//18秒まで残り時間
		public string voice_18_bye;	//終了時
		public string voice_home;	//ホームボイス
	};
	
	[Serializable]
	public class JSON_GAME_DATA_GODDESS_DATA
	{
		/// <summary>
		/// The JSON must nest the list as GAME_DATA.gameDataGoddess under a top-level object that
		/// also carries RESULT.
		/// </summary>
		public System.Collections.Generic.List<JSON_gameDataGoddess> gameDataGoddess;
	}
	[Serializable]
	public class JSON_GoddessData
	{
		public int RESULT;
		public JSON_GAME_DATA_GODDESS_DATA GAME_DATA;
	}

	public System.Collections.Generic.Dictionary<int, GoddessData> GoddessDataSets = new System.Collections.Generic.Dictionary<int, GoddessData>();
	
	
	public class GoddessSkillData {
		public int id; // 識別ID
		public string skill_name; // 名前
		public string prog_id; // 効果識別情報
		public float rate; // 効果の倍率
		public string element; // 効果の属性情報
		public int num;  // 効果回数
		public string skill_info_text; // 説明文
		public string skill_name_battle;//戦闘時スキル名
		public string skill_info_text_battle;//戦闘時使用説明文
		public int option_type;		//追加効果識別情報　1:威力変動　2:残HP変動
		public string option;		//追加効果情報　option_typeが1ならボーナスを表示
	};

	[Serializable]
	public class JSON_gameDataGoddessSkill{
		public int id; // 識別ID
		public string skill_name; // 名前
		public string prog_id; // 効果識別情報
		public double effect_rate; // 効果の倍率
		public string effect_element; // 効果の属性情報
		public int effect_num;  // 効果回数
		public string skill_info_text; // 説明文
		public string skill_name_battle;//戦闘時スキル名
		public string skill_info_text_battle;//戦闘時使用説明文
		public int option_type;		//追加効果識別情報　1:威力変動　2:残HP変動
		public string option;		//追加効果情報　option_typeが1ならボーナスを表示
	};

	[Serializable]
	public class JSON_GAME_DATA_GODDESS_SKILL
	{
		public System.Collections.Generic.List<JSON_gameDataGoddessSkill> gameDataGoddessSkill;
	}
	[Serializable]
	public class JSON_GoddessSkillData
	{
		public int RESULT;
		public JSON_GAME_DATA_GODDESS_SKILL GAME_DATA;
	}

	public System.Collections.Generic.Dictionary<int, GoddessSkillData> GoddessSkillSets = new System.Collections.Generic.Dictionary<int, GoddessSkillData>(); 
	
	/// <summary>
	/// The text is rewritten before parsing, and GoddessDataSets is cleared only after JsonMapper
	/// returns. A payload that fails to parse therefore leaves the previous set untouched, while a
	/// failure inside the loop, such as a duplicate id, leaves it partly rebuilt.
	/// </summary>
	public void LoadGoddessDataJson(string text){
		MenuUtil.ReplaceTagToBR(ref text);
		JSON_GoddessData datas = JsonMapper.ToObject<JSON_GoddessData>(text);
		
		GoddessDataSets.Clear();
		foreach(var data in datas.GAME_DATA.gameDataGoddess){
			GoddessData p = new GoddessData();
			p.id = data.id;
			p.god_name = data.goddess_name;
			p.god_en_name = data.goddess_en_name;
			p.attribution = data.attribution;
			// Substring(1) drops the first character of color_bg before hex parsing, so the string
			// must be one leading character followed by six hex digits.
			p.bg_color = HexToColor( data.color_bg.Substring(1) );
			p.god_info = data.info_text;
			// The description gets its own ReplaceTagToBR pass here, in addition to the
			// whole-payload pass at the start of the method.
			MenuUtil.ReplaceTagToBR(ref p.god_info);
			p.skill_id = data.skill_id;
			p.bg = data.file_name_bg;
			p.offsetY = data.offset_Y;
			p.diver_id = data.witch_diver_id;
			p.image_id = data.image_id;
			p.menu_offsetX = data.menu_offset_X;
			p.menu_offsetY = data.menu_offset_Y;
			p.res_offsetX = data.res_offset_X;
			p.res_offsetY = data.res_offset_Y;

			// Numbered JSON fields are copied into array slots one lower than their suffix. A
			// field absent from the JSON leaves its slot null.
			p.dialogue_atk[0] = data.dialog_atk_01;
			p.dialogue_atk[1] = data.dialog_atk_02;
			p.dialogue_atk[2] = data.dialog_atk_03;
			p.dialogue_atk[3] = data.dialog_atk_04;
			p.dialogue_atk[4] = data.dialog_atk_05;
			p.dialogue_def[0] = data.dialog_def_01;
			p.dialogue_def[1] = data.dialog_def_02;
			p.dialogue_def[2] = data.dialog_def_03;
			p.dialogue_def[3] = data.dialog_def_04;
			p.dialogue_def[4] = data.dialog_def_05;
			p.dialogue_res[0] = data.dialog_res_01;
			p.dialogue_res[1] = data.dialog_res_02;
			p.dialogue_res[2] = data.dialog_res_03;
			p.dialogue_res[3] = data.dialog_res_04;
			p.dialogue_res[4] = data.dialog_res_05;
			p.dialogue_res[5] = data.dialog_res_06;
			p.dialogue_res[6] = data.dialog_res_07;
			p.dialogue_res[7] = data.dialog_res_08;
			p.dialogue_res[8] = data.dialog_res_09;
			p.dialogue_res[9] = data.dialog_res_10;
			p.voice_select = data.voice_select;
			p.voice_18[0] = data.voice_18_01;
			p.voice_18[1] = data.voice_18_02;
			p.voice_18[2] = data.voice_18_03;
			p.voice_result[0] = data.voice_result_01;
			p.voice_result[1] = data.voice_result_02;
			p.voice_result[2] = data.voice_result_03;
			p.voice_18_battle[0] = data.voice_18_battle_01;
			p.voice_18_battle[1] = data.voice_18_battle_02;
			p.voice_18_battle[2] = data.voice_18_battle_03;
			p.voice_18_extend = data.voice_18_extend;
			p.voice_18_bye = data.voice_18_bye;
			p.voice_home = data.voice_home;
			// Keyed by the JSON id, so a repeated id makes Add throw.
			GoddessDataSets.Add(data.id, p);
		}
	}

	/// <summary>
	/// Same flow as LoadGoddessDataJson: rewrite, parse, then clear and rebuild GoddessSkillSets,
	/// with a duplicate id throwing on Add.
	/// </summary>
	public void LoadGoddessSkillDataJson(string text){
		MenuUtil.ReplaceTagToBR(ref text);
		JSON_GoddessSkillData datas = JsonMapper.ToObject<JSON_GoddessSkillData>(text);

		GoddessSkillSets.Clear();
		foreach(var data in datas.GAME_DATA.gameDataGoddessSkill){
			GoddessSkillData p = new GoddessSkillData();
			p.id = data.id;
			p.skill_name = data.skill_name;
			p.prog_id = data.prog_id;
			// effect_rate is read as a double and narrowed to float here. For example, 1.5 stays
			// 1.5, while a value with more digits than a float holds is rounded.
			p.rate = (float)data.effect_rate;
			p.element = data.effect_element;
			p.num = data.effect_num;
			p.skill_info_text = data.skill_info_text;
			p.skill_name_battle = data.skill_name_battle;
			p.skill_info_text_battle = data.skill_info_text_battle;
			p.option_type = data.option_type;
			p.option = data.option;
			
			GoddessSkillSets.Add(data.id, p);
		}
	}
	
	public void Load() {
		
	}
		
		
	
	/// <summary>
	/// Reads three two-digit hex pairs as red, green and blue and returns an opaque colour. For
	/// "ff8000" that is r 255, g 128, b 0, which converts to Color as about (1, 0.5, 0, 1). Fewer
	/// than six characters throws ArgumentOutOfRangeException, and non-hex digits throw
	/// FormatException.
	/// </summary>
	private Color HexToColor(string hex)
	{
		byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
		return new Color32(r,g,b, 255);
	}
}
