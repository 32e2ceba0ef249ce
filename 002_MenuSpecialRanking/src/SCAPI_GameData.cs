/*
 * GETs "/config/gamedata" and, on RESULT 1 while ConnectActive, cuts each named section out of the
 * raw reply and rewraps it as a small JSON document. It passes each one to the stage, diver,
 * skill, goddess and experience-table loaders on the singletons. Done reads only RESULT and passes
 * on no time or token.
 */
using System;
using UnityEngine;
using LitJson;

public class SCAPI_GameData : SCAPI_Base {
	[Serializable] public class GameData {
		public int RESULT;
	}
	static public GameData Data;

	public override void Open(){
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet("/config/gamedata", null);
	}
	/// <summary>
	/// Returns one section as {"RESULT":1,"GAME_DATA":{key:[...]}}. The key includes its quotes, so
	/// "gameDataStage" does not match "gameDataStageReward". The array runs from the first ":[{"
	/// after the key through the first "}]" after it.
	/// </summary>
	string getBlockTag(string text,string identifier){
		string baseText = "{\"RESULT\":1,\"GAME_DATA\":{";
		int bf = text.IndexOf(identifier);
		// An absent or empty section is wrapped as an empty array.
		if(bf < 0 || string.CompareOrdinal(text, bf+identifier.Length, ":[]", 0, 3) == 0){
			return baseText+identifier+":[]}}";
		}
		int startTag = text.IndexOf(":[{",bf);
		int endTag = text.IndexOf("}]",bf);
		// The +2 keeps the closing "}]". For :[{"a":1}] startTag points at the colon and the whole
		// text :[{"a":1}] is kept.
		string ret = text.Substring(startTag,endTag-startTag+2);
		ret = baseText+identifier+ret;
		ret += "}}";
		
		return ret;
	}
	public override bool Done(string res){
		Data = JsonMapper.ToObject<GameData>(res);
		if(Data.RESULT==1){
			if( sc.ConnectActive ){
				SingletonMonoBehaviour<RootController>.Instance.mapData.LoadStageRewardJson(getBlockTag(res,"\"gameDataStageReward\""));
				SingletonMonoBehaviour<RootController>.Instance.mapData.LoadStageInfoJson(getBlockTag(res,"\"gameDataStage\""));
				SingletonMonoBehaviour<RootController>.Instance.mapData.LoadArea();
				SingletonMonoBehaviour<GlobalParamObject>.Instance.SetupStageInfo();

				SingletonMonoBehaviour<RootController>.Instance.diverData.LoadJson(getBlockTag(res,"\"gameDataDiver\""));
				SingletonMonoBehaviour<RootController>.Instance.skillData.LoadDiverSkillDataJson(getBlockTag(res,"\"gameDataSkill\""));
				SingletonMonoBehaviour<RootController>.Instance.skillData.LoadLeaderSkillDataJson(getBlockTag(res,"\"gameDataAutoSkill\""));


				SingletonMonoBehaviour<RootController>.Instance.goddessData.LoadGoddessDataJson(getBlockTag(res,"\"gameDataGoddess\""));
				SingletonMonoBehaviour<RootController>.Instance.goddessData.LoadGoddessSkillDataJson(getBlockTag(res,"\"gameDataGoddessSkill\""));



				SingletonMonoBehaviour<ServerClientDB>.Instance.gameDataDiverExpTable = JsonMapper.ToObject<ServerClientDB._gameDataDiverExpTable>(getBlockTag(res,"\"gameDataDiverExpTable\""));
				SingletonMonoBehaviour<ServerClientDB>.Instance.diverExpReinforceTable = JsonMapper.ToObject<ServerClientDB._diverExpReinforceTable>(getBlockTag(res,"\"gameDataDiverExpReinforceTable\""));
				SingletonMonoBehaviour<ServerClientDB>.Instance.diverSkillRateReinforceTable = JsonMapper.ToObject<ServerClientDB._diverSkillRateReinforceTable>(getBlockTag(res,"\"gameDataDiverSkillRateReinforceTable\""));
			}
			return true;
		}
		return false;
	}
}
