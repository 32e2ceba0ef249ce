/*
 * Loads locally bundled master data, tracks which divers level up, and computes their stats,
 * levels, experience splits, reinforce estimates, sell prices and local rank changes without a
 * server. The object is kept as a single instance across scenes. LoadLocalData must run before the
 * other methods, because they read the DiverGrow dictionary and the three JSON tables that it
 * fills. Most calculations do not return their full output; they write it into the shared
 * ExpRange, ExpResult and ExpResultSp objects. Callers read those objects right after the call,
 * and each later call overwrites them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using LitJson;

//サーバーらないマスタデータ区分け
public class ServerClientDB : SingletonMonoBehaviour<ServerClientDB>
{
    /// <summary>
    /// Experience thresholds for each level and grow type, filled by LoadLocalData and scanned in
    /// row order by base_Exp.
    /// </summary>
    public _gameDataDiverExpTable gameDataDiverExpTable;
    /// <summary>
    /// Reinforce experience rows, looked up by material rarity, combination type and material level
    /// in gameDataDiverReinforceExpTable.
    /// </summary>
    public _diverExpReinforceTable diverExpReinforceTable;
    /// <summary>
    /// Skill level-up chance rows, looked up by base skill level and material rarity in
    /// gameDataDiverSkillRateReinforceTable.
    /// </summary>
    public _diverSkillRateReinforceTable diverSkillRateReinforceTable;

    /// <summary>
    /// Bonus multipliers written by both EstimateExpRainforceBonus methods. rate starts at 1 and is
    /// multiplied by each bonus that applies.
    /// </summary>
    public class ResultSp
    {
        /// <summary>
        /// Product of the applied bonuses. For example, with fiveID_rate 1.5 and incID_rate 1.2 it
        /// becomes 1.0 * 1.5 * 1.2 = 1.8.
        /// </summary>
        public float rate;

        /// <summary>
        /// 0 means no bonus. 1 means some DiverID appears at least five times among the materials.
        /// 2 means exactly ten materials that all share one DiverID.
        /// </summary>
        public int fiveID;
        /// <summary>
        /// Reset to 0 on each estimate and set only when fiveID is 1 or 2.
        /// </summary>
        public float fiveID_rate;
        /// <summary>
        /// True when any material has the same DiverID as the base diver.
        /// </summary>
        public bool incID;
        /// <summary>
        /// Position in the material list of the first material with the base diver's DiverID. It is
        /// only written when incID is true, so it is only meaningful then.
        /// </summary>
        public int incID_index;
        /// <summary>
        /// Set from the reinforceBonusExpMagnifySameDiverId array at the base diver's rarity,
        /// capped at 9. It is 0 when incID is false.
        /// </summary>
        public float incID_rate;
    }
    public ResultSp ExpResultSp = new ResultSp();

    /// <summary>
    /// Shared output of the experience-estimate, level-up and reinforce-estimate methods. Each
    /// method writes only some of these fields, so the others keep values from earlier calls.
    /// </summary>
    public class Result
    {
        /// <summary>
        /// Experience before the gain.
        /// </summary>
        public int prevExp;
        public int nowExp;
        public int baseExp;
        public int nextExp;
        /// <summary>
        /// Number of levels gained: the level from base_Exp minus the level held before the gain.
        /// </summary>
        public int upLevel;
        public int level;

        /// <summary>
        /// Reinforce experience from Estimate_ExpRainforce_Base.
        /// </summary>
        public int result;
        /// <summary>
        /// Reinforce cost: gouseiBaseMoney times the base diver's level, truncated.
        /// </summary>
        public int price;
        /// <summary>
        /// Skill level-up chance in percent, from 0 to 100.
        /// </summary>
        public int skillUpRate;
        /// <summary>
        /// Projected copy of the diver, written by PostDiver_ExpEstimate so that the saved diver
        /// stays unchanged while its future level and stats are shown.
        /// </summary>
        public SaveData.DiverInfo infoEstimate = new SaveData.DiverInfo();
    }
    public Result ExpResult = new Result();

    /// <summary>
    /// Result of base_Exp: the level for an experience total and the bounds of that level.
    /// </summary>
    public class ExpRangeInfo
    {
        public int lv           = 1;
        public int exp          = 0;
        /// <summary>
        /// Minimum experience of the current level.
        /// </summary>
        public int base_exp     = 0;
        /// <summary>
        /// Minimum experience of the next level. At the level cap it is one less than the threshold
        /// of the first level past the cap.
        /// </summary>
        public int next_exp     = 0;
        /// <summary>
        /// Experience still needed for the next level. It is 0 at the level cap.
        /// </summary>
        public int need_exp     = 0;
        /// <summary>
        /// True when the cap is reached, either because the level is at or above the cap or because
        /// a row past the cap was met.
        /// </summary>
        public bool maxLevel    = false;
    }
    /// <summary>
    /// Shared by every base_Exp call. Split_Exp calls base_Exp repeatedly, so read ExpRange before
    /// starting another calculation.
    /// </summary>
    public ExpRangeInfo ExpRange = new ExpRangeInfo();

    /// <summary>
    /// Growth parameters keyed by their XML tag name, filled by LoadLocalData. Lookups use the
    /// indexer, so a key that was not loaded throws KeyNotFoundException.
    /// </summary>
    Dictionary<string,Data> DiverGrow = new Dictionary<string,Data>();
    /// <summary>
    /// Holds one parsed parameter. Depending on the loader and the XML child, it uses value,
    /// valueArray or valueArrayFloat.
    /// </summary>
    public class Data
    {
        public float value;
        public List<int> valueArray = new List<int>();
        public List<float> valueArrayFloat = new List<float>();
    }

    //マスターデータ
    //仮フレンドデータ
    public List<SaveData.FriendInfo> dummyGuestLists = new List<SaveData.FriendInfo>();
    //ログインボーナス日付リスト
    public class LoginBonusInfo
    {
        public int id = 0;
        public int loginday = 0;
        public int item_category = 0;
        public string category = string.Empty;
        public int item_icon = 0;
        public string icon_name = string.Empty;
        public int item_id = 0;
        public int item_level = 0;
        public int item_amount = 0;
        public string subject = string.Empty;
        public string message = string.Empty;
        public int status_flag = 0;
    }
    /// <summary>
    /// Per-day and total-day login bonus entries.
    /// </summary>
    public List<LoginBonusInfo> LoginBonusDayLists = new List<LoginBonusInfo>();
    public List<LoginBonusInfo> LoginBonusTotalDayLists = new List<LoginBonusInfo>();

    //ショップアイテム
    public class ItemInfo
    {
        public int id = 0;
        public int item_type = 0;
        public int item_icon = 0;
        public string item_name = string.Empty;
        public int item_effect = 0;
        public string item_description = string.Empty;
    }
    /// <summary>
    /// Item definitions keyed by item id. LoadLocalData empties this table and ShopItemLists.
    /// </summary>
    public Dictionary<int, ItemInfo> ItemInfoTable = new Dictionary<int, ItemInfo>();
    public class ShopItemInfo
    {
        public int id = 0;
        public int item_id = 0;
        public int item_icon = 0;
        public int item_price = 0;
        public int item_price_display = 0;
        public int item_amount = 0;
        public int item_immediately_flag = 0;
        public int sell_flag = 0;
        public int shop_display_flag = 0;
        public int item_order = 0;
        public int purchase_limit = 0;
        public string item_name_display;
    }
    public List<ShopItemInfo> ShopItemLists = new List<ShopItemInfo>();
	
	//起動時のみ
	public void Awake()
	{
		//インスタンスが複数存在する場合は破棄
		if( this != Instance )
		{
			// The return keeps the duplicate from being marked DontDestroyOnLoad while it is being
			// destroyed.
			GameObject.Destroy( this.gameObject );
			return;
		}
		
		//シーン切り替え時に破棄しない
		GameObject.DontDestroyOnLoad( this.gameObject );
	}

	//毎フレーム
	public void Update ()
	{
	}


    //サーバーなし対応
    void textToIntArray(ref List<int> intArray,string text)
    {
        // Appends each comma-separated value to the existing list without clearing it. int.Parse
        // throws FormatException on any blank or non-numeric entry, so "1,2," fails on its empty
        // last item.
        string[] strValues = text.Split(',');
        for (int i = 0; i < strValues.Length; i++)
        {
            intArray.Add(int.Parse(strValues[i]));
        }
    }
    void textToFloatArray(ref List<float> floatArray, string text)
    {
        string[] strValues = text.Split(',');
        for (int i = 0; i < strValues.Length; i++)
        {
            // The invariant culture makes "1.5" parse with a dot on any device locale.
            floatArray.Add(float.Parse(strValues[i], CultureInfo.InvariantCulture));
        }
    }
    /// <summary>
    /// Adds the first Array (int) or ArrayFloat (float) child found under elements with this tag
    /// name, keyed by the tag. The Array branch returns at once. The ArrayFloat branch keeps
    /// scanning, so the tag must hold a single ArrayFloat child, or Dictionary.Add throws on the
    /// repeated key.
    /// </summary>
    void addDB_Array(ref Dictionary<string, Data> db, XmlDocument xmlDoc, string tag)
    {
        XmlNodeList nodes = xmlDoc.GetElementsByTagName(tag);
        foreach (XmlNode node in nodes)
        {
            XmlNodeList childNodes = node.ChildNodes;
            foreach (XmlNode childNode in childNodes)
            {
                if (childNode.Name == "Array")
                {
                    Data data = new Data();
                    textToIntArray(ref data.valueArray, childNode.InnerText);
                    db.Add(tag, data);
                    return;
                }
                else if (childNode.Name == "ArrayFloat")
                {
                    Data data = new Data();
                    textToFloatArray(ref data.valueArrayFloat, childNode.InnerText);
                    db.Add(tag, data);
                }
            }
        }
    }
    /// <summary>
    /// Parses the text of the first element with this tag as a float, then stops. If the tag is
    /// absent, nothing is added, and later lookups of that key throw.
    /// </summary>
    void addDB_Float(ref Dictionary<string, Data> db, XmlDocument xmlDoc, string tag)
    {
        XmlNodeList nodes = xmlDoc.GetElementsByTagName(tag);
        foreach (XmlNode node in nodes)
        {
            Data data = new Data();
            data.value = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
            db.Add(tag, data);
            break;
        }
    }

    //localファイルロード
    public void LoadLocalData()
    {
        // Resources.Load returns null for a missing asset, so the 'as' cast yields null and
        // reading .text throws.
        TextAsset paramTxt = Resources.Load("xml/sys_srvdata") as TextAsset;
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(paramTxt.text);

        // Clearing first lets the method run more than once, because Dictionary.Add throws on keys
        // that already exist.
        DiverGrow.Clear();
        // These keys are read later by GetDiverInfo, the skill and reinforce estimates,
        // GetPriceDiver and the bonus methods. reinforceBonusExpMagnifySameDiverId is read from
        // valueArrayFloat, so its XML must use an ArrayFloat child.
        addDB_Array(ref DiverGrow, xmlDoc, "diverStatusUPRate");
        addDB_Float(ref DiverGrow, xmlDoc, "gouseiBaseMoney");
        addDB_Float(ref DiverGrow, xmlDoc, "sellPricePercent");
        addDB_Array(ref DiverGrow, xmlDoc, "reinforceBonusExpMagnifySameDiverId");
        addDB_Float(ref DiverGrow, xmlDoc, "reinforceBonusExpAllSameDiverId");
        addDB_Float(ref DiverGrow, xmlDoc, "reinforceBonusExpAllSameDiverIdEx");
        addDB_Float(ref DiverGrow, xmlDoc, "reinforceBonus_Skill");

        // LoadGuestList filters by SaveData.Data.playerRank, so save data must be loaded before
        // this call.
        LoadGuestList();
        TextAsset expTable = Resources.Load("json/gameDataDiverExpTable") as TextAsset;
        // LitJson maps JSON member names onto the public fields of the nested table classes, so
        // the JSON must have the form {"GAME_DATA":{"gameDataDiverExpTable":[...]}} with matching
        // field names.
        gameDataDiverExpTable = JsonMapper.ToObject<_gameDataDiverExpTable>(expTable.text);
        TextAsset rainExpTable = Resources.Load("json/diverExpReinforceTable") as TextAsset;
        diverExpReinforceTable = JsonMapper.ToObject<_diverExpReinforceTable>(rainExpTable.text);
        TextAsset rainSkillTable = Resources.Load("json/diverSkillRateReinforceTable") as TextAsset;
        diverSkillRateReinforceTable = JsonMapper.ToObject<_diverSkillRateReinforceTable>(rainSkillTable.text);

        //アイテムショップデータ
        ItemInfoTable.Clear();
        ShopItemLists.Clear();
    }

    /// フレンドリストを読み込み
    public void LoadFriendList()
    {
        // Builds one FriendInfo per user element. Unknown child tags are ignored, and missing ones
        // leave the defaults. A blank numeric tag makes int.Parse throw.
        TextAsset paramTxt = Resources.Load("xml/friends") as TextAsset;

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(paramTxt.text);

        XmlNodeList nodes = xmlDoc.GetElementsByTagName("user");

        foreach (XmlNode node in nodes)
        {
            XmlNodeList childNodes = node.ChildNodes;
            SaveData.FriendInfo info = new SaveData.FriendInfo();
            foreach (XmlNode childNode in childNodes)
            {
                if (childNode.Name == "name")
                {
                    info.UserName = childNode.InnerText;
                }
                else if (childNode.Name == "type")
                {
                    info.Type = childNode.InnerText;
                }
                else if (childNode.Name == "userID")
                {
                    info.UserID = int.Parse(childNode.InnerText);
                }
                else if (childNode.Name == "diverID")
                {
                    info.DiverID = int.Parse(childNode.InnerText);
                }
                else if (childNode.Name == "rank")
                {
                    info.Rank = int.Parse(childNode.InnerText);
                }
                else if (childNode.Name == "level")
                {
                    info.Level = int.Parse(childNode.InnerText);
                }
                else if (childNode.Name == "coinCost")
                {
                    info.Cost = int.Parse(childNode.InnerText);
                }
                else if (childNode.Name == "playTime")
                {
                    info.PlayTime = int.Parse(childNode.InnerText);
                }
            }

            // Users that SaveData.CheckGuest accepts go into the friend request notices; all other
            // users are added directly as friends.
            if (SaveData.CheckGuest(info))
            {
                //ゲストをフレンド申請通知にいれる
                SaveData.AddFriendNotice(info);
            }
            else
            {
                SaveData.AddFriend(info);
            }
        }
    }

    /// ゲストリストを読み込み
    public void LoadGuestList()
    {
        // Cleared first so that repeated loads do not stack up entries.
        dummyGuestLists.Clear();
        TextAsset paramTxt = Resources.Load("xml/guests") as TextAsset;

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(paramTxt.text);

        // Declared outside the loop so that after the loop it still holds the last parsed user,
        // which the fallback below uses.
        SaveData.FriendInfo info = null;

        XmlNodeList nodes = xmlDoc.GetElementsByTagName("user");

        foreach (XmlNode node in nodes)
        {
            XmlNodeList childNodes = node.ChildNodes;
            info = new SaveData.FriendInfo();
            foreach (XmlNode childNode in childNodes)
            {
                if (childNode.Name == "name")
                {
                    info.UserName = childNode.InnerText;
                }
                else if (childNode.Name == "type")
                {
                    info.Type = childNode.InnerText;
                }
                else if (childNode.Name == "userID")
                {
                    info.UserID = int.Parse(childNode.InnerText);
                }
                else if (childNode.Name == "diverID")
                {
                    info.DiverID = int.Parse(childNode.InnerText);
                }
                else if (childNode.Name == "rank")
                {
                    info.Rank = int.Parse(childNode.InnerText);
                }
                else if (childNode.Name == "level")
                {
                    info.Level = int.Parse(childNode.InnerText);
                }
                else if (childNode.Name == "coinCost")
                {
                    info.Cost = int.Parse(childNode.InnerText);
                }
                else if (childNode.Name == "playTime")
                {
                    info.PlayTime = int.Parse(childNode.InnerText);
                }
            }

            //一定ランク幅に調整
            if(Mathf.Abs(info.Rank - SaveData.Data.playerRank) > 5)
            {
                continue;
            }

            dummyGuestLists.Add(info);
        }
        
        //ゲスト引っかからない
        if(info != null && dummyGuestLists.Count <= 0)
        {
            // If every guest was filtered out, the last user in the file is added, so the list is
            // never empty while the file has at least one user.
            dummyGuestLists.Add(info);
        }
    }

    /// ダイバーのステータス
    public void GetDiverInfo(SaveData.DiverInfo dinfo)
    {
        // A DiverID of 0 or below leaves the stats unchanged.
        if (dinfo.DiverID > 0)
        {
            DiversData.DiverData Diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[dinfo.DiverID];
            // Rarity is capped at 9, so diverStatusUPRate needs an entry at each index from 0 to 9
            // that rarities can reach. An entry of 0 would divide by zero below.
            int UpRate = DiverGrow["diverStatusUPRate"].valueArray[Mathf.Min(Diver.rarity,9)];
            // Growth per level uses integer division. For example, base_life 1000, UpRate 20 and
            // Level 5 give 1000 + 50 * 4 = 1200, plus the promote bonus.
            dinfo.hp = Diver.base_life + ((Diver.base_life / UpRate) * (dinfo.Level - 1))
                + dinfo.diver_life_promote;
            dinfo.atk = Diver.base_attack + ((Diver.base_attack / UpRate) * (dinfo.Level - 1))
                + dinfo.diver_attack_promote;
            dinfo.heal = Diver.base_heal + ((Diver.base_heal / UpRate) * (dinfo.Level - 1))
                + dinfo.diver_heal_promote;
        }
    }

    /// <summary>
    /// Recomputes the stats of every diver in the save list.
    /// </summary>
    public void GetDiverInfoAll()
    {
        for (int i = 0; i < SaveData.Data.diverList.Count; i++)
        {
            GetDiverInfo(SaveData.Data.diverList[i]);
        }
    }

    /// <summary>
    /// Recomputes the four slots of party set 0. Only slots whose diverList index is positive are
    /// updated.
    /// </summary>
    public void GetDiverInfo()
    {
        for (int i = 0; i < 4; i++)
        {
            int diverSetsindex = SaveData.GetPartySetsIndex(0, i);
            if (diverSetsindex > 0)
            {
                GetDiverInfo(SaveData.Data.diverList[diverSetsindex]);
            }
        }
    }
    
    //経験値計算
    bool base_Exp(ExpRangeInfo range, int curExp, int growType, int maxLv)
    {
        // Starts with the first row as a fallback and scans all rows of the matching grow type.
        // This assumes those rows run in ascending level_exp_min order. If no row ends the loop,
        // regLv stays the table's first row.
        _ref_gameDataDiverExpTable ret = gameDataDiverExpTable.GAME_DATA.gameDataDiverExpTable[0];
        _ref_gameDataDiverExpTable regLv = ret;

        range.maxLevel = false;
        foreach (_ref_gameDataDiverExpTable item in gameDataDiverExpTable.GAME_DATA.gameDataDiverExpTable)
        {
            if (item.grow_type == growType)
            {
                // The first row above curExp is the next level. The last row at or below it, kept
                // in ret, is the current level. For example, with thresholds 0, 100 and 250,
                // curExp 120 gives lv 2, base_exp 100, next_exp 250 and need_exp 130.
                if (item.level_exp_min > curExp)
                {
                    regLv = item;
                    break;
                }
                else if (item.level > maxLv)
                {
                    range.maxLevel = true;
                    regLv = item;
                    break;
                }
                else
                {
                    ret = item;
                }
            }
        }

        range.lv = ret.level;
        range.exp = curExp;
        range.base_exp = ret.level_exp_min;
        range.next_exp = regLv.level_exp_min;
        range.need_exp = range.next_exp - range.exp;

        //最大レベルに達しているか
        if (range.lv >= maxLv)
            range.maxLevel = true;

        if (range.maxLevel)
        {
            range.next_exp = regLv.level_exp_min - 1;
            range.need_exp = 0;
        }

        // Returns false when the level equals the cap, which tells Split_Exp to stop.
        return (range.lv != maxLv) ? true : false;
    }

    //切り捨て計算
    public void Split_Exp(List<int> expList, SaveData.DiverInfo dinfo, int getExp, SaveData.DiverInfo dinfoAfter = null)
    {
        // Appends to expList, without clearing it, the amounts spent on each level in turn.
        DiversData.DiverData Diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[dinfo.DiverID];

        int curExp = dinfo.Exp;
        if (dinfoAfter == null)
        {
            dinfoAfter = dinfo;
        }
        // Extra level cap from fusion: half of overlap_count, capped by max_level_over_limit. For
        // example, overlap_count 5 with limit 3 adds 2 levels. dinfoAfter lets the caller supply
        // the state after fusion.
        int fusionCount = Mathf.Min(dinfoAfter.overlap_count / 2, Diver.max_level_over_limit);
        while (getExp > 0)
        {
            // Once the cap is reached, the loop ends and the remaining experience is not added to
            // the list.
            if (!base_Exp(ExpRange, curExp, Diver.grow_type, Diver.max_level + fusionCount))
            {
                break;
            }

            // For example, needing 130 with 200 to give adds 130 and carries 70 into the next
            // level. If the next level needs 150, the 70 is added as the last part, giving [130,
            // 70].
            if ((ExpRange.need_exp > 0) && ExpRange.need_exp <= getExp)
            {
                expList.Add(ExpRange.need_exp);

                curExp += ExpRange.need_exp;
                getExp -= ExpRange.need_exp;
            }
            else
            {
                // Also covers need_exp of 0: the whole remainder is added as one part.
                expList.Add(getExp);
                break;
            }
        }
    }

    //切捨て計算　最大値
    public void Range_Exp(SaveData.DiverInfo dinfo, SaveData.DiverInfo dinfoAfter = null)
    {
        // Fills ExpRange for the diver's current Exp, with the cap raised by fusionCount from
        // dinfoAfter, or from dinfo itself when dinfoAfter is null.
        DiversData.DiverData Diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[dinfo.DiverID];

        if (dinfoAfter == null)
        {
            dinfoAfter = dinfo;
        }

        int fusionCount = Mathf.Min(dinfoAfter.overlap_count / 2, Diver.max_level_over_limit);
        base_Exp(ExpRange, dinfo.Exp, Diver.grow_type, Diver.max_level + fusionCount);
    }
    //切捨て計算　最大値
    public void Range_Exp(SaveData.DiverInfo dinfo, int curExp)
    {
        // Unlike the other overload, this one takes the experience from the caller and raises the
        // cap by the stored diver_max_level_over instead of the overlap count.
        DiversData.DiverData Diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[dinfo.DiverID];
        base_Exp(ExpRange, curExp, Diver.grow_type, Diver.max_level + dinfo.diver_max_level_over);
    }

    /// <summary>
    /// Projects a gain of getExp without changing the saved diver. The result goes into ExpResult
    /// and into infoEstimate, whose stats are recomputed at the projected level.
    /// </summary>
    public void PostDiver_ExpEstimate(int index, int getExp)
    {
        SaveData.DiverInfo dinfo = SaveData.GetDiverInfoIndex(index);
        DiversData.DiverData Diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[dinfo.DiverID];

        // The Copy must come before adding getExp, so that the projection starts from the saved
        // experience.
        ExpResult.infoEstimate.Copy(dinfo);
        ExpResult.infoEstimate.Exp += getExp;

        //ダイバー
        base_Exp(ExpRange, ExpResult.infoEstimate.Exp, Diver.grow_type, Diver.max_level + dinfo.diver_max_level_over);
        ExpResult.prevExp = dinfo.Exp;
        ExpResult.nowExp = dinfo.Exp + getExp;
        ExpResult.baseExp = ExpRange.base_exp;
        ExpResult.nextExp = ExpRange.next_exp;
        ExpResult.level = dinfo.Level;
        ExpResult.upLevel = ExpRange.lv - dinfo.Level;
        ExpResult.infoEstimate.Level = ExpRange.lv;
        GetDiverInfo(ExpResult.infoEstimate);
    }
    //成長関数（サーバーなし）
    public bool Diver_Exp(SaveData.DiverInfo dinfo, int getExp, SaveData.DiverInfo dinfoAfter = null)
    {
        DiversData.DiverData Diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[dinfo.DiverID];
        dinfo.Exp += getExp;

        if (dinfoAfter == null)
        {
            dinfoAfter = dinfo;
        }
        int fusionCount = Mathf.Min(dinfoAfter.overlap_count / 2, Diver.max_level_over_limit);

        //ダイバー
        base_Exp(ExpRange, dinfo.Exp, Diver.grow_type, Diver.max_level + fusionCount);

        int preLv = dinfo.Level;
        // Level is assigned before GetDiverInfo because the stat formula reads Level.
        dinfo.Level = ExpRange.lv;
        GetDiverInfo(dinfo);

        return (preLv != dinfo.Level) ? true : false;
    }
    //成長関数
    public void PostDiver_Exp(int sid, int getExp)
    {
        SaveData.DiverInfo dinfo = SaveData.GetDiverInfoIndex(sid);
        DiversData.DiverData Diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[dinfo.DiverID];
        dinfo.Exp += getExp;

        //ダイバー
        base_Exp(ExpRange, dinfo.Exp, Diver.grow_type, Diver.max_level + dinfo.diver_max_level_over);
        // The previous total is rebuilt by subtraction, because Exp was already increased.
        ExpResult.prevExp = dinfo.Exp - getExp;
        ExpResult.nowExp = dinfo.Exp;
        ExpResult.baseExp = ExpRange.base_exp;
        ExpResult.nextExp = ExpRange.next_exp;
        // Computed before Level is overwritten, so the difference measures the levels gained.
        ExpResult.upLevel = ExpRange.lv - dinfo.Level;
        dinfo.Level = ExpRange.lv;
        GetDiverInfo(dinfo);
    }

    // カテゴリのindexを取得
    public int DB_CategoryIndex(string str)
    {
        // Maps a category name to an index. Unknown names also map to 0, the same as "diver".
        if(str == "diver")
        { return 0; }
        else if(str == "grow_exp")
        { return 1; }
        else if(str == "grow_evolve")
        { return 2; }
        else if(str == "grow_skill")
        { return 3; }
        else if (str == "grow_param")
        { return 4; }
        return 0;
    }
    /// <summary>
    /// Reverse of DB_CategoryIndex. Indexes outside 1 to 4 return "diver".
    /// </summary>
    public string DB_CategoryString(int index)
    {
        switch (index)
        {
            case 0: default: return "diver";
            case 1: return "grow_exp";
            case 2: return "grow_evolve";
            case 3: return "grow_skill";
            case 4: return "grow_param";
        }
    }
    // AttributionのindexをDBに合わせて取得
    int DB_AttributionIndex(int attribution)
    {
        // Values 0 to 4 map to themselves and any other value maps to 0. As a result, two
        // out-of-range attributions count as equal when compared through this method.
        switch (attribution)
        {
            case 0: return 0;
            case 1: return 1;
            case 2: return 2;
            case 3: return 3;
            case 4: return 4;
            default:return 0;
        }
    }

    /// <summary>
    /// Returns get_exp from the first row that matches all three keys, or 0 when no row matches.
    /// </summary>
    private int gameDataDiverReinforceExpTable(int useDiverRarity, int combinationType, int useDiverLevel)
    {
        foreach(_gameDataDiverExpReinforceTable item in diverExpReinforceTable.GAME_DATA.gameDataDiverExpReinforceTable)
        {
            if ((item.use_diver_rarity == useDiverRarity) && (item.combination_type == combinationType)
                && (item.use_diver_level == useDiverLevel))
            {
                return item.get_exp;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns levelup_rate from the first row that matches, or 0 when no row matches.
    /// </summary>
    private int gameDataDiverSkillRateReinforceTable(int baseDiverSkillLevel, int useDiverRarity)
    {
        foreach (_gameDataDiverSkillRateReinforceTable item in diverSkillRateReinforceTable.GAME_DATA.gameDataDiverSkillRateReinforceTable)
        {
            if((item.diver_skill_level == baseDiverSkillLevel) && (item.use_diver_rarity == useDiverRarity))
            {
                return item.levelup_rate;
            }
        }

        return 0;
    }

    /// <summary>
    /// Both wrappers resolve the diver records, by save-list index or by inventory id, then use the
    /// shared calculation.
    /// </summary>
    public int Estimate_ExpRainforce(int baseD, int useD)
    {
        SaveData.DiverInfo baseDiverInfo = SaveData.GetDiverInfoIndex(baseD);
        DiversData.DiverData baseDiver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[baseDiverInfo.DiverID];
        SaveData.DiverInfo useDiverInfo = SaveData.GetDiverInfoIndex(useD);
        DiversData.DiverData useDiver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[useDiverInfo.DiverID];
        return Estimate_ExpRainforce_Base(baseDiverInfo, useDiverInfo, baseDiver, useDiver);
    }
    public int Estimate_ExpRainforceInventoryId(int baseInventoryId, int useInventoryId)
    {
        SaveData.DiverInfo baseDiverInfo = SaveData.GetDiverInfoDiverInventoryId(baseInventoryId);
        SaveData.DiverInfo useDiverInfo = SaveData.GetDiverInfoDiverInventoryId(useInventoryId);
        DiversData.DiverData baseDiver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[baseDiverInfo.DiverID];
        DiversData.DiverData useDiver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[useDiverInfo.DiverID];
        return Estimate_ExpRainforce_Base(baseDiverInfo, useDiverInfo, baseDiver, useDiver);
    }
    
    /// <summary>
    /// Looks up reinforce experience by material rarity, material level and a two-digit combination
    /// type. The tens digit is 2 for a grow_exp material and 1 for all others. The ones digit is 2
    /// when the attributions match and 1 when they differ. For example, a grow_exp material with
    /// the same attribution gives 22, and a plain diver with a different attribution gives 11.
    /// </summary>
    public int Estimate_ExpRainforce_Base(SaveData.DiverInfo baseDiverInfo, SaveData.DiverInfo useDiverInfo, DiversData.DiverData baseDiver, DiversData.DiverData useDiver)
    {
        //強化成長タイプ
        //Rarityをレアリティエクセルの数値段階ごとに分岐させて値を取れるように変更
        int useDiverRarity = useDiver.rarity;

        //素材ダイバーのレベル
        int useDiverLevel = useDiverInfo.Level;
        // 素材ダイバーのカテゴリを判定
        int category = DB_CategoryIndex(useDiver.category);
        // 属性一致か
        int attributionIndex = DB_AttributionIndex(useDiver.attribution);
        
        //素材と強化を合成してるダイバーが同じカテゴリかを計算
        int combinationType = 0;
        if (category == 1)
        {
            combinationType = 20;
        }
        else
        {
            combinationType = 10;
        }
        if (DB_AttributionIndex(baseDiver.attribution) == attributionIndex)
        {
            combinationType += 2;
        }
        else
        {
            combinationType += 1;
        }

        //組み合わせ
        int result = gameDataDiverReinforceExpTable(useDiverRarity, combinationType, useDiverLevel);
        // A grow_skill material gives half the experience, with integer division. For example, 75
        // becomes 37.
        if (category == 3/*SKILLL 3*/)
        {
            result /= 2;
        }

        return result;
    }

    //スキル更新
    public int Estimate_ExpRainforce_Skill(int baseD, int useD)
    {
        SaveData.DiverInfo baseDiverInfo = SaveData.GetDiverInfoIndex(baseD);
        DiversData.DiverData baseDiver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[baseDiverInfo.DiverID];
        SaveData.DiverInfo useDiverInfo = SaveData.GetDiverInfoIndex(useD);
        DiversData.DiverData useDiver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[useDiverInfo.DiverID];
        return Estimate_ExpRainforce_Skill_Base(baseDiverInfo, useDiverInfo, baseDiver, useDiver);
    }
    //Inventory
    public int Estimate_ExpRainforceInventoryId_Skill(int baseInventoryId, int useInventoryId)
    {
        SaveData.DiverInfo baseDiverInfo = SaveData.GetDiverInfoDiverInventoryId(baseInventoryId);
        SaveData.DiverInfo useDiverInfo = SaveData.GetDiverInfoDiverInventoryId(useInventoryId);
        DiversData.DiverData baseDiver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[baseDiverInfo.DiverID];
        DiversData.DiverData useDiver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[useDiverInfo.DiverID];
        return Estimate_ExpRainforce_Skill_Base(baseDiverInfo, useDiverInfo, baseDiver, useDiver);
    }

    /// <summary>
    /// Returns a skill level-up chance only when the material has the same skill_id as the base
    /// diver or is a grow_skill material; otherwise it returns 0.
    /// </summary>
    public int Estimate_ExpRainforce_Skill_Base(SaveData.DiverInfo baseDiverInfo, SaveData.DiverInfo useDiverInfo, DiversData.DiverData baseDiver, DiversData.DiverData useDiver)
    {
        //スキル強化成長タイプ
        //同じスキルに合成するか判定
        bool IsSameSkill = ((baseDiver.skill_id == useDiver.skill_id) || (DB_CategoryIndex(useDiver.category) == 3)) ? true : false;
        int skillUpRatePercent = 0;
        if (IsSameSkill)
        {
            // ダイバーのスキルレベルが上昇する確率の設定
            skillUpRatePercent = gameDataDiverSkillRateReinforceTable(baseDiverInfo.SkillLevel, useDiver.rarity);
            // This compares the raw attribution values, not the DB_AttributionIndex results that
            // the experience estimate uses.
            if (baseDiver.attribution == useDiver.attribution)
            {
                // The product is truncated. For example, 40 with a bonus of 1.5 gives 60.
                skillUpRatePercent = (int)(skillUpRatePercent * DiverGrow["reinforceBonus_Skill"].value);
            }
            // Capped at 100 percent. For example, 80 * 1.5 = 120 becomes 100.
            skillUpRatePercent = Mathf.Min(skillUpRatePercent, 100);
        }
        return skillUpRatePercent;
    }

    /// ダイバー強化経験値推定
    public void EstimateExpRainforce(int baseD, int useD)
    {
        // Fills result, price and skillUpRate in ExpResult for one base and one material given by
        // save-list index.
        SaveData.DiverInfo baseDiverInfo = SaveData.GetDiverInfoIndex(baseD);
        ExpResult.result = Estimate_ExpRainforce(baseD, useD);
        // For example, a base money of 100 and a base level of 15 give a price of 1500.
        ExpResult.price = (int)(DiverGrow["gouseiBaseMoney"].value * baseDiverInfo.Level);
        ExpResult.skillUpRate = Estimate_ExpRainforce_Skill(baseD, useD);
    }

    /// <summary>
    /// Same as EstimateExpRainforce, but the divers are given by inventory id.
    /// </summary>
    public void EStimateExpRainforceInventoryId(int baseInventoryId, int useInventoryId)
    {
        SaveData.DiverInfo baseDiverInfo = SaveData.GetDiverInfoDiverInventoryId(baseInventoryId);
        ExpResult.result = Estimate_ExpRainforceInventoryId(baseInventoryId, useInventoryId);
        ExpResult.price = (int)(DiverGrow["gouseiBaseMoney"].value * baseDiverInfo.Level);
        ExpResult.skillUpRate = Estimate_ExpRainforceInventoryId_Skill(baseInventoryId, useInventoryId);
    }

    /// ダイバー強化特別処理
    public void EstimateExpRainforceBonus(int baseD, List<int> useDiversD)
    {
        //最後のだけのデータでいい
        SaveData.DiverInfo baseDiverInfo = SaveData.GetDiverInfoIndex(baseD);
        // Its rarity, capped at 9, picks the same-diver bonus factor.
        DiversData.DiverData baseDiver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[baseDiverInfo.DiverID];

        //ちょっと非効率だけどとりあえずテーブル処理
        ExpResultSp.rate = 1.0f;
        ExpResultSp.fiveID_rate = 0.0f;
        ExpResultSp.incID_rate = 0.0f;

        ExpResultSp.fiveID = 0;
        // Counts materials per DiverID. For example, six copies of A and one B give {A:6, B:1}.
        Dictionary<int,int> tmpTable = new Dictionary<int,int>();
        foreach(int Dindex in useDiversD)
        {
            int DiverID = SaveData.GetDiverInfoIndex(Dindex).DiverID;
            if(tmpTable.ContainsKey(DiverID))
            {
                tmpTable[DiverID]++;
            }
            else
            {
                tmpTable.Add(DiverID,1);
            }
        }

        //5*2
        if (useDiversD.Count == 10 && tmpTable.Count == 1)
        {
            ExpResultSp.fiveID = 2;
        }

        //5
        if (ExpResultSp.fiveID == 0 && useDiversD.Count >= 5)
        {
            foreach (KeyValuePair<int, int> item in tmpTable)
            {
                if (item.Value >= 5)
                {
                    ExpResultSp.fiveID = 1;
                    break;
                }
            }
        }
        //INC
        ExpResultSp.incID = false;
        for (int i = 0; i < useDiversD.Count; i++)
        {
            // Compares each material with the base diver and records only the first match.
            if (baseDiverInfo.DiverID == SaveData.GetDiverInfoIndex(useDiversD[i]).DiverID)
            {
                ExpResultSp.incID = true;
                ExpResultSp.incID_index = i;
                break;
            }
        }

        // Both bonus rates come from the loaded XML floats, and the chosen one is multiplied into
        // rate.
        switch(ExpResultSp.fiveID)
        {
            case 2:
                ExpResultSp.fiveID_rate = DiverGrow["reinforceBonusExpAllSameDiverIdEx"].value;
                ExpResultSp.rate *= ExpResultSp.fiveID_rate;
                break;
            case 1:
                ExpResultSp.fiveID_rate = DiverGrow["reinforceBonusExpAllSameDiverId"].value;
                ExpResultSp.rate *= ExpResultSp.fiveID_rate;
                break;
            default:
                break;
        }

        if (ExpResultSp.incID)
        {
            // Uses valueArrayFloat, so this key must have been loaded from an ArrayFloat child
            // with at least min(rarity, 9) + 1 entries.
            ExpResultSp.incID_rate = DiverGrow["reinforceBonusExpMagnifySameDiverId"].valueArrayFloat[Mathf.Min(baseDiver.rarity,9)];
            ExpResultSp.rate *= ExpResultSp.incID_rate;
        }
    }

    /// <summary>
    /// Same bonus rules as EstimateExpRainforceBonus, but the divers are given by inventory id.
    /// </summary>
    public void EstimateExpRainforceBonusInventoryId(int baseInventoryId, List<int> useDiversInventoryId)
    {
        //最後のだけのデータでいい
        SaveData.DiverInfo baseDiverInfo = SaveData.GetDiverInfoDiverInventoryId(baseInventoryId);
        DiversData.DiverData baseDiver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[baseDiverInfo.DiverID];

        //ちょっと非効率だけどとりあえずテーブル処理
        ExpResultSp.rate = 1.0f;
        ExpResultSp.fiveID_rate = 0.0f;
        ExpResultSp.incID_rate = 0.0f;

        ExpResultSp.fiveID = 0;
        Dictionary<int, int> tmpTable = new Dictionary<int, int>();
        foreach (int Dindex in useDiversInventoryId)
        {
            int DiverID = SaveData.GetDiverInfoDiverInventoryId(Dindex).DiverID;
            if (tmpTable.ContainsKey(DiverID))
            {
                tmpTable[DiverID]++;
            }
            else
            {
                tmpTable.Add(DiverID, 1);
            }
        }

        //5*2
        if (useDiversInventoryId.Count == 10 && tmpTable.Count == 1)
        {
            // Exactly ten materials with one DiverID give the larger bonus.
            ExpResultSp.fiveID = 2;
        }

        //5
        if (ExpResultSp.fiveID == 0 && useDiversInventoryId.Count >= 5)
        {
            foreach (KeyValuePair<int, int> item in tmpTable)
            {
                if (item.Value >= 5)
                {
                    ExpResultSp.fiveID = 1;
                    break;
                }
            }
        }
        //INC
        ExpResultSp.incID = false;
        for (int i = 0; i < useDiversInventoryId.Count; i++)
        {
            // The first material with the base diver's DiverID sets incID and incID_index.
            if (baseDiverInfo.DiverID == SaveData.GetDiverInfoDiverInventoryId(useDiversInventoryId[i]).DiverID)
            {
                ExpResultSp.incID = true;
                ExpResultSp.incID_index = i;
                break;
            }
        }

        switch (ExpResultSp.fiveID)
        {
            case 2:
                ExpResultSp.fiveID_rate = DiverGrow["reinforceBonusExpAllSameDiverIdEx"].value;
                ExpResultSp.rate *= ExpResultSp.fiveID_rate;
                break;
            case 1:
                ExpResultSp.fiveID_rate = DiverGrow["reinforceBonusExpAllSameDiverId"].value;
                ExpResultSp.rate *= ExpResultSp.fiveID_rate;
                break;
            default:
                break;
        }

        if (ExpResultSp.incID)
        {
            // Rarity is capped at 9 for the index.
            ExpResultSp.incID_rate = DiverGrow["reinforceBonusExpMagnifySameDiverId"].valueArrayFloat[Mathf.Min(baseDiver.rarity, 9)];
            ExpResultSp.rate *= ExpResultSp.incID_rate;
        }
    }

    /// <summary>
    /// Runs only while the ServerClient connection is inactive. It adds the experience, sets apMax,
    /// partyCost and friendMax to 256, and refills ap. The rank does not change, so upLevel is 0.
    /// </summary>
    public void PostRank_Local(int getExp)
    {
        if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
        {
            return;
        }
        ExpResult.level = SaveData.Data.playerRank;
        ExpResult.upLevel = 0;
        SaveData.Data.Exp += getExp;
        SaveData.Data.apMax = 256;
        SaveData.Data.partyCost = 256;
        SaveData.Data.friendMax = 256;
        SaveData.Data.ap = SaveData.Data.apMax;
    }
    /// <summary>
    /// Runs only while the connection is inactive and sets the same three limits to 256.
    /// </summary>
    public void SetRankStatus_Local(int playerRank)
    {
        if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
        {
            return;
        }

        SaveData.Data.apMax = 256;
        SaveData.Data.partyCost = 256;
        SaveData.Data.friendMax = 256;
    }

    /// <summary>
    /// Sell price rises by sell_base_price / percent for each level above 1. For example, a base of
    /// 300, percent 10 and level 21 give coef 30 and a price of 300 + 30 * 20 = 900.
    /// </summary>
    public int GetPriceDiver(int diverIndex)
    {
        SaveData.DiverInfo dinfo = SaveData.GetDiverInfoIndex(diverIndex);
        DiversData.DiverData Diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[dinfo.DiverID];

        int selPrice = Diver.sell_base_price;
        int level = Mathf.Clamp(dinfo.Level,1,99);
        // Clamping to at least 1 keeps the division below from being a division by zero.
        // Fractional values are truncated.
        int percent = (int)Mathf.Clamp(DiverGrow["sellPricePercent"].value,1,99);
        int coef = Diver.sell_base_price / percent;
        return selPrice + (coef * (level - 1));
    }
    /// <summary>
    /// Returns the exchange_point of the diver's master record.
    /// </summary>
    public int GetDiverPoint(int diverIndex)
    {
        SaveData.DiverInfo dinfo = SaveData.GetDiverInfoIndex(diverIndex);
        DiversData.DiverData Diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[dinfo.DiverID];

        return Diver.exchange_point;
    }

    //ExpTable
    public class _ref_gameDataDiverExpTable
    {
        /// <summary>
        /// One threshold row: a diver of grow_type reaches level when its total experience is at
        /// least level_exp_min.
        /// </summary>
        public int level;
        public int level_exp_min;
        public int grow_type;
    }
    public class ref_gameDataDiverExpTable
    {
        /// <summary>
        /// The wrapper classes mirror the JSON nesting under GAME_DATA so that JsonMapper can fill
        /// them.
        /// </summary>
        public List<_ref_gameDataDiverExpTable> gameDataDiverExpTable;
    }
    public class _gameDataDiverExpTable
    {
        public ref_gameDataDiverExpTable GAME_DATA;
    }

    //Exp Rainforce
    public class _gameDataDiverExpReinforceTable
    {
        /// <summary>
        /// combination_type uses the two-digit code built in Estimate_ExpRainforce_Base.
        /// </summary>
        public int use_diver_rarity;
        public int combination_type;
        public int use_diver_level;
        public int get_exp;
    }
    public class _diverExpReinforceTable_GAME_DATA
    {
        public List<_gameDataDiverExpReinforceTable> gameDataDiverExpReinforceTable = new List<_gameDataDiverExpReinforceTable>();
    }
    public class _diverExpReinforceTable
    {
        public _diverExpReinforceTable_GAME_DATA GAME_DATA;
    }

    public class _gameDataDiverSkillRateReinforceTable
    {
        /// <summary>
        /// levelup_rate is a percent, read before the attribution bonus and the cap of 100.
        /// </summary>
        public int diver_skill_level;
        public int use_diver_rarity;
        public int levelup_rate;
    }
    public class _diverSkillRateReinforceTable_GAME_DATA
    {
        public List<_gameDataDiverSkillRateReinforceTable> gameDataDiverSkillRateReinforceTable = new List<_gameDataDiverSkillRateReinforceTable>();
    }
    public class _diverSkillRateReinforceTable
    {
        public _diverSkillRateReinforceTable_GAME_DATA GAME_DATA;
    }
}
