/*
 * Stores message texts in named categories, each a map from message id to text, held on one shared
 * singleton instance. Load, LoadAsset and LoadFromResources parse XML into a category through
 * GetCategoryData and SetXMLData, creating the category if needed. The XML comes from Resources or
 * from GameResourceManager. AddInGameCategory reads an already parsed XmlDocument instead. Get,
 * GetEx and Add then work on those maps, and the id-only lookups need a category named "default"
 * to be loaded first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class MessageData : SingletonMonoBehaviour<MessageData> {
	
	/// <summary>
	/// Only AddInGameCategory checks this marker; a text containing it anywhere is stored as an
	/// empty string instead.
	/// </summary>
	private const string InGameMessageNullTag	= "[[null]]"; 
	
	//------------------------------------------
	//
	// 	MessageData class
	//
	//------------------------------------------
	Dictionary<string,Category> _CategoryMessageSets = new Dictionary<string, Category>();
	
	/// <summary>
	/// Holds one category's id-to-text map; ids are unique within a category, so adding an existing
	/// id through Dictionary.Add throws.
	/// </summary>
	public class Category {
		public 	Dictionary<string, string> MessageSets = new Dictionary<string,string>();
	}
	
	//プロパティ
	private Dictionary<string,Category> CategoryMessageSets {
		// Reads through the singleton Instance, so every MessageData component sees the same
		// dictionary rather than its own field.
		get {
			return SingletonMonoBehaviour<MessageData>.Instance._CategoryMessageSets;
		}
	}
	
	void Update() {
	}
	
	/// <summary>
	/// Returns null when either the category or the id is missing; absent keys never throw here.
	/// </summary>
	public string Get(string category, string id) {
		if(CategoryMessageSets.ContainsKey(category)) {
			Category message_data = CategoryMessageSets[category];
			
			if(message_data.MessageSets.ContainsKey(id)) {
				return message_data.MessageSets[id];
			}
		}
		return null;
	}
	
	public string Get(string id) {
		// Unlike the two-argument Get, this needs the "default" category to exist, or the indexer
		// throws KeyNotFoundException.
		Category message_data = CategoryMessageSets["default"];
		if (message_data.MessageSets.ContainsKey(id)) {
			return message_data.MessageSets[id];
		}
		return null;
	}
	
	public string GetEx(string id) {
		// Only an empty store returns null here; once any category is loaded, "default" is
		// required by the indexer below.
		if (0 >= CategoryMessageSets.Count) {
			return null;
		}
		
		Category message_data = CategoryMessageSets["default"];
		if(message_data.MessageSets.ContainsKey(id)) {
			string message = message_data.MessageSets [id];
			// Replaces every occurrence, e.g. "Hi USER_NAME" with the user name "Player1" becomes
			// "Hi Player1".
			if (message.Contains( "USER_NAME" )) {
				message = message.Replace( "USER_NAME", SaveData.Data.UserName );
			}
			return message;
		}
		return null;
	}
	
	public void Add(string category, string id, string text) {
		// The category must already exist, since the indexer throws for an unknown name; an id
		// already present keeps its first text.
		Category message_data = CategoryMessageSets[category];
		if (message_data == null)
			return;
		
		if(!message_data.MessageSets.ContainsKey(id))
			message_data.MessageSets.Add(id ,  text);
	}
	
	//XMLを読み込んで、カテゴリに全て登録します。カテゴリに登録されてた全てのデータはクリア
	public void Load(string category, string xml_name, bool add = false) {
		// The category is created before the file is read, so it exists even if reading fails.
		Category message_data =GetCategoryData(category);
		
		TextAsset file = Resources.Load("xml/" + xml_name) as TextAsset;
		// Without add, old entries are dropped; with add, an id that is already present makes
		// SetXMLData throw.
		if (!add)
			message_data.MessageSets.Clear();
		SetXMLData(message_data, file.text);
	}
	
	public void LoadAsset(string category,string xml_name, bool add = false) {
		
		Category message_data =GetCategoryData(category);

		if(!add)
			message_data.MessageSets.Clear();

		// Same flow as Load, but the text comes from GameResourceManager.LoadXML with the given
		// name and "xml".
		SetXMLData(message_data, Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.LoadXML(xml_name, "xml"));
	}
	
	
	//XMLを読み込んで、カテゴリに全て登録します。カテゴリに登録されてた全てのデータはクリア
	public void LoadFromResources(string Category ,string xmlPath, bool add = false) {
		Category message_data =GetCategoryData(Category);
		
		TextAsset file = Resources.Load(xmlPath) as TextAsset;
		if(!add)
			message_data.MessageSets.Clear();
		SetXMLData(message_data, file.text);
	}
	public void AddInGameCategory(string categoryName, System.Xml.XmlDocument xmlDoc) {
		// Every MessageDataTable element found anywhere in the document feeds the same category;
		// with none, no category is created.
		System.Xml.XmlNodeList lsrMessageDataTable = xmlDoc.GetElementsByTagName("MessageDataTable");
		
		foreach(System.Xml.XmlNode element in lsrMessageDataTable)
		{
			Category messageData = null;
			if (!CategoryMessageSets.ContainsKey(categoryName)) {
				CategoryMessageSets.Add(categoryName, messageData = new Category());
			} else {
				messageData = CategoryMessageSets[categoryName];
			}
			
			System.Xml.XmlNodeList message = element.ChildNodes;
			foreach(System.Xml.XmlNode childElement in message)
			{
				// Only direct message children are read, and each needs an id attribute. Only the
				// first text child counts. A repeated id makes Add throw, whether it repeats
				// within a table, across tables or against earlier entries.
				if (childElement.Name == "message") {
					string id = childElement.Attributes["id"].InnerText;
					System.Xml.XmlNodeList children = childElement.ChildNodes;
					foreach (System.Xml.XmlNode child in children) {
						if (child.Name == "text") {
							if (child.InnerText.Contains( InGameMessageNullTag )) {
								messageData.MessageSets.Add( id, string.Empty );
							} else {
								messageData.MessageSets.Add( id, child.InnerText );
							}
							break;
						}
					}
				}
			}
		}
	}
	
	public void RemoveCategory(string categoryName) {
		// ContainsKey throws on a null key, so null is turned away first; an unknown name is
		// ignored.
		if (categoryName == null) return;
		if (CategoryMessageSets.ContainsKey( categoryName )) {
			CategoryMessageSets.Remove( categoryName );
		}
	}
	
	
	//カテゴリのデータを取得（無ければ作成）
	private Category GetCategoryData(string category) {
		Category message_data = null;

		if(!CategoryMessageSets.ContainsKey(category)) {
			CategoryMessageSets.Add(category,message_data = new Category());
		}else{
			message_data = CategoryMessageSets[category];
		}
		return message_data;
	}
	
	/// <summary>
	/// GetElementsByTagName matches message elements at any depth, and those lacking an id are
	/// skipped. Only the first text child is stored, and malformed XML makes LoadXml throw before
	/// anything is added.
	/// </summary>
	private void SetXMLData(Category dic, string text) {
		// XmlDocumentオブジェクトの初期化
		System.Xml.XmlDocument xd = new System.Xml.XmlDocument();
		xd.LoadXml(text);
		
		// XmlDataから、指定タグを抜き出す。
		System.Xml.XmlNodeList lsrMessageDataTable = xd.GetElementsByTagName("message");
		
		foreach(System.Xml.XmlNode element in lsrMessageDataTable)
		{
			if(element.Attributes["id"] != null)
			{
				string id = element.Attributes["id"].InnerText;
				System.Xml.XmlNodeList message = element.ChildNodes;
				foreach(System.Xml.XmlNode childElement in message)
				{
					if(childElement.Name == "text")	{
						dic.MessageSets.Add(id , childElement.InnerText);
						break;
					}
				}
			}
		}
	}
}
