/*
 * Reads attack definitions from XML into the Attacks dictionary, keyed by each attack element's id
 * attribute. The parameterless Load gets the attackdata XML from GameResourceManager and passes
 * its text to Load(string), which clears the dictionary before filling it again.
 */
using UnityEngine;
using System.Collections.Generic;
using Gallerex.Sdk.Util;

public class AttacksData : MonoBehaviour
{
	public class AttackData
	{
		public string prog_id;
		public string name;
		public bool cutin = true;
	}
	public Dictionary<string,AttackData>Attacks = new Dictionary<string, AttackData>();

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	public void Load()
	{
		this.Load(UnitySingleton<GameResourceManager>.Instance.LoadXML("attackdata","xml"));
	}

	public void Load(string text)
	{
		Attacks.Clear();
		System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		doc.XmlResolver = null;
		doc.LoadXml(text);
		
		System.Xml.XmlNodeList leadercardType = doc.GetElementsByTagName("attack");
		foreach(System.Xml.XmlNode node in leadercardType)
		{
			string id = node.Attributes["id"].InnerText;
			System.Xml.XmlNodeList datas = node.ChildNodes;
			AttackData data = new AttackData();
			foreach(System.Xml.XmlNode cat in datas){
				if(cat.Name == "prog_id"){
					data.prog_id = cat.InnerText;
				}else if(cat.Name == "name"){
					data.name = cat.InnerText;
				}else if (cat.Name == "cutin"){
					// cutin defaults to true, and only the exact text "off" turns it off; a
					// missing cutin element or any other text leaves it on.
					if(cat.InnerText == "off"){
						data.cutin = false;
					}
				}
			}
			// Dictionary.Add throws on a repeated id, which ends the load with only the earlier
			// entries stored.
			Attacks.Add(id, data);
		}
	}
}
