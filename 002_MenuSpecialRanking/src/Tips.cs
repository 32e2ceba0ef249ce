/*
 * Loads tip definitions from two XML resources into dictionaries and returns tip title and text
 * (and, for the download case, an image) to its callers. LoadTips must run first, because the
 * getters index tips_table directly and an absent key throws. tips_table maps a table id to lists
 * of tip ids for each situation, and tips_data maps each tip id to its content. Each getter picks
 * a tip id from a table list and then looks it up in tips_data, leaving the ref arguments
 * unchanged when no entry matches.
 */
using Point = StageState.Point;
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class Tips : MonoBehaviour 
{
	/// <summary>
	/// One row of tips_table, holding the candidate tip ids for the download, game-clear and
	/// game-over situations.
	/// </summary>
	public class TipsTable
	{
		public int user_clear_stage; //ユーザのクリアステージ
		public List<int> download_id = new List<int>();
		public List<int> gameclear_id = new List<int>();
		public List<int> gameover_id = new List<int>();
	}
	
	public class TipsData
	{
		public string title;
		public string text;
		public string image;
		public int time;
	}
	
	private Dictionary<int, TipsTable> tips_table = new Dictionary<int, TipsTable>();
	private Dictionary<int, TipsData> tips_data = new Dictionary<int, TipsData>();
	
	void Awake()
	{
	}
	// Use this for initialization
	void Start () 
	{
		
	}

	public void LoadTips()
	{
		string file_name = "xml/tips_table";
		TextAsset text_asset = Resources.Load(file_name) as TextAsset;

		XmlDocument doc = new XmlDocument();
		doc.LoadXml(text_asset.text);

		// Clearing first lets LoadTips run more than once; without it, Dictionary.Add would throw
		// on ids left from the earlier load.
		tips_table.Clear();
		//分析
		XmlNodeList instruction_list = doc.GetElementsByTagName("tipsArray");
		foreach(XmlNode instruction_node in instruction_list)
		{
			XmlNodeList child_nodes = instruction_node.ChildNodes;
			TipsTable table = new TipsTable();
			
			// The id attribute must exist and parse as an integer, and a repeated id throws at Add
			// below.
			int id = int.Parse(instruction_node.Attributes["id"].InnerText);
			foreach(XmlNode node in child_nodes)
			{
				if(node.Name == "UserClearStage"){
					table.user_clear_stage = int.Parse(node.InnerText);
				}
				else if(node.Name == "downloadTipsData_id"){
					// A value such as "3,7,12" yields 3, 7 and 12 in order; an empty entry, as
					// from a trailing comma, makes int.Parse throw.
					string[] ids = node.InnerText.Split(',');
					for (int idx = 0; idx < ids.Length; ++idx)
					{
						table.download_id.Add(int.Parse(ids[idx]));						
					}
				}
				else if(node.Name == "clearTipsData_id"){
					string[] ids = node.InnerText.Split(',');
					for (int idx = 0; idx < ids.Length; ++idx)
					{
						table.gameclear_id.Add(int.Parse(ids[idx]));						
					}
				}
				else if(node.Name == "gameOverTipsData_id"){
					string[] ids = node.InnerText.Split(',');
					for (int idx = 0; idx < ids.Length; ++idx)
					{
						table.gameover_id.Add(int.Parse(ids[idx]));						
					}
				}
				
			}
			
			tips_table.Add(id, table);
		}


		string file_name2 = "xml/tips_data";
		TextAsset text_asset2 = Resources.Load(file_name2) as TextAsset;
		
		XmlDocument doc2 = new XmlDocument();
		doc2.LoadXml(text_asset2.text);
		
		tips_data.Clear();
		//分析
		XmlNodeList instruction_list2 = doc2.GetElementsByTagName("tipsData");
    	foreach(XmlNode instruction_node in instruction_list2)
		{
			XmlNodeList child_nodes = instruction_node.ChildNodes;
			TipsData table = new TipsData();
			
			int id = int.Parse(instruction_node.Attributes["id"].InnerText);
			foreach(XmlNode node in child_nodes)
			{
				if(node.Name == "title"){
					table.title = node.InnerText;
				}
				else if(node.Name == "text"){
					table.text = node.InnerText;
				}
				else if(node.Name == "image"){
					table.image = node.InnerText;
				}	
				else if(node.Name == "time"){
					table.time = int.Parse(node.InnerText);
				}				
			}
			
			tips_data.Add(id, table);
		}

	}
	public void GetTipsDownload(ref string title, ref string text,ref string image, int index)
	{
		// Table 1 is used whatever stage the player has reached.
		int stage_table_id = 1;
		int list_num = tips_table[stage_table_id].download_id.Count;
		// The index wraps around the list: with 4 ids, index 5 picks entry 1. An empty list
		// divides by zero, and a negative index gives a negative remainder and throws.
		int id = tips_table[stage_table_id].download_id[index%list_num];
		
		// A linear scan of tips_data; if the id is absent, the refs keep their caller's values.
		foreach(KeyValuePair<int, TipsData> data in tips_data)
		{
			if(data.Key == id){
				title = data.Value.title;
				text = data.Value.text;
				image = data.Value.image;
				return;
			}
		}
	}
		
	public void GetTipsGameClear(ref string title, ref string text)
	{
		int max = SaveData.GetClearedStageMax();
		// Clamps to the last stage: with 10 stages and a saved max of 12, max becomes 9.
		if(SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet.Count <= max)
		{
			max = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet.Count - 1;
		}
		
		MapData.StageInfo info = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[max];
		// A table id below 1 means the stage has no tips, so title and text stay as passed in.
		if(info.tips_table_id < 1)
		{
			return;
		}
		int list_num = tips_table[info.tips_table_id].gameclear_id.Count;
		// The integer Random.Range excludes its upper bound, so any entry can be picked; an empty
		// list yields 0 and the indexing throws.
		int id = tips_table[info.tips_table_id].gameclear_id[Random.Range(0, list_num)];
		foreach(KeyValuePair<int, TipsData> data in tips_data)
		{
			if(data.Key == id){
				title = data.Value.title;
				text = data.Value.text;
				return;
			}
		}
		
	}

	public void GetTipsGameOver(ref string title, ref string text)
	{
		int max = SaveData.GetClearedStageMax();
		
		//現在の最大クリアステージデータがなければ、マップ最大値まで落とす
		if(SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet.Count <= max)
		{
			max = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet.Count - 1;
		}
		
		MapData.StageInfo info = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[max];
		
		// Same selection as GetTipsGameClear, drawing from the game-over list instead.
		if(info.tips_table_id < 1)
		{
			return;
		}
		int list_num = tips_table[info.tips_table_id].gameover_id.Count;
		int id = tips_table[info.tips_table_id].gameover_id[Random.Range(0, list_num)];
		foreach(KeyValuePair<int, TipsData> data in tips_data)
		{
			if(data.Key == id){
				title = data.Value.title;
				text = data.Value.text;
				return;
			}
		}
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

}
