/*
 * Loads gem names, icon file names and descriptions from the Resources asset xml/gemstatus into
 * GemDataSet, keyed by each gemData element's id attribute. Load() clears the set first and must
 * run before any lookup.
 */
using UnityEngine;
using System.Xml;

//ジェムデータロード

public class GemStatusData : MonoBehaviour {

	public class GemData {
		public int id; // 識別ID
		public string name;  // 名前
		public string icon_name; // アイコンファイル名
		public string info; // 説明文
	};

	public System.Collections.Generic.Dictionary<int, GemData> GemDataSet = new System.Collections.Generic.Dictionary<int, GemData>();


	void Start () {
		
	}
	
	void Update () {
		
	}

	public void Load() {
		GemDataSet.Clear();
		
		XmlDocument xmldoc = new XmlDocument();
		xmldoc.XmlResolver = null;
		// Resources.Load returns null when the asset is missing, which makes ta.text throw. The
		// cast throws if the asset is not a TextAsset.
		TextAsset ta = (TextAsset)Resources.Load("xml/gemstatus");
		xmldoc.LoadXml(ta.text);
		
		XmlNodeList nodes = xmldoc.GetElementsByTagName("gemData");
		foreach ( XmlNode node in nodes ) {
			int id = int.Parse(node.Attributes["id"].InnerText);
			XmlNodeList childs = node.ChildNodes;
			GemData data = new GemData();
			data.id = id;
			foreach ( XmlNode child in childs ) {
				if ( child.Name == "name" ) {
					data.name = child.InnerText;
				} else if ( child.Name == "icon_name" ) {
					data.icon_name = child.InnerText;
				} else if ( child.Name == "info" ) {
					data.info = child.InnerText;
				}
				
			}
			GemDataSet.Add(id, data);
		}
	}
}
