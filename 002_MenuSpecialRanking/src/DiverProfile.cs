/*
 * This is a plain holder of public fields with no logic, so voice_list stays null and the numbers
 * stay 0 until a builder sets them. Levels, rarity and stats sit beside the lock flag, skill
 * values, counts of parameter promotions and the display texts.
 */
using System.Collections.Generic;

// The values one profile window shows, built by DiverProfileWindow.makeDiverProfileWithDiverInfoData.
public class DiverProfile
{
	public int diver_id;
	public int diver_inventoryid;
	public int attr_main;
	public int attr_sub;
	public string name;
	public int cur_rarity;
	public int max_rarity;
	public bool isLock;
	public string comment;
	public int cur_od;
	public int max_od;
	public List<string> voice_list;
	public string bgm;
	public int cur_lv;
	public int max_lv;
	public int add_lv;
	public int image_id;
	public int cur_hp;
	public int add_hp;
	public int cur_atk;
	public int add_atk;
	public int cur_heal;
	public int add_heal;
	public int param_promote_count;
	public int param_promote_limit_count;
	public int param_promote_reset_count;
	public string type_txt;
	public int cost;
	public int auto_skill;
	public int use_skill;
	public int skill_level;
	public string profile_info;
	public string profile_voice;
	public string profile_illust;
}
