/*
 * Keeps the starting player values in playerData, read from XML. Each scalar comes from the first
 * element with its tag, parsed as an int, and diverSets collects the values of every diverID child
 * of each diverSet element, in document order. LoadFromIndex loads the xml/playerinit text asset
 * from Resources and passes its text to Load.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerInitData
{
	public class PlayerData
	{
		public int rank;
		public int ap;
		public int partyCost;
		public int initCardSlotNum;
		public int initCoin;
		public int initGP;
		public int initGem;

		public List<int> diverSets = new List<int>();
	}

	public PlayerData playerData = new PlayerData();

	void Start ()
	{
	}
	
	void Update ()
	{
	}
	
	string getString(System.Xml.XmlDocument doc,string tag)
	{
		System.Xml.XmlNodeList cells = doc.GetElementsByTagName(tag);
		foreach(System.Xml.XmlNode node in cells)
		{
			return node.InnerText;
		}
		return "0";
	}
	
	/// <summary>
	/// A missing tag gives 0 through getString's default. Non-numeric text makes int.Parse throw,
	/// leaving the values read before it already set.
	/// </summary>
	int getInt(System.Xml.XmlDocument doc,string tag)
	{
		return int.Parse(getString(doc,tag));
	}
	
	public void LoadFromIndex(int index)
	{
		TextAsset asset = Resources.Load("xml/playerinit") as TextAsset;
		Load(asset.text);
	}

	public void Load(string text)
	{
		System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		doc.XmlResolver = null;
		doc.LoadXml(text);
		
		playerData.rank = getInt(doc,"initRank");
		playerData.ap = getInt(doc,"initAP");
		playerData.partyCost = getInt(doc,"initPartyCost");
		playerData.initCardSlotNum = getInt(doc,"initCardSlotNum");
		playerData.initCoin = getInt(doc,"initCoin");
		playerData.initGP = getInt(doc,"initGP");
		playerData.initGem = getInt(doc,"initGem");

		playerData.diverSets.Clear();
		System.Xml.XmlNodeList cells = doc.GetElementsByTagName("diverSet");
		foreach(System.Xml.XmlNode node in cells)
		{
			System.Xml.XmlNodeList diverIDs = node.ChildNodes;
			foreach(System.Xml.XmlNode diverID in diverIDs)
			{
				if(diverID.Name == "diverID"){
					playerData.diverSets.Add(int.Parse(diverID.InnerText));
				}
			}
		}
	}
}
