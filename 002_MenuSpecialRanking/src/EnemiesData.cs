/*
 * Reads enemy definitions from XML into a dictionary keyed by each enemy's id attribute. Load()
 * and LoadFromIndex fetch the "enemydata" XML through GameResourceManager and pass its text to
 * Load(string). Load(string) clears EnemySets and rebuilds it, creating one EnemyData per
 * enemyData element. Each child of a record is matched by tag name to a field. Unknown children
 * are ignored, and absent ones keep the field initializers. Entries are never merged, so each load
 * replaces the whole set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using Gallerex.Sdk.Util;
/// <summary>
/// 敵データ
/// </summary>
public class EnemiesData : MonoBehaviour {
		
		/// <summary>
		/// Filled only by Load(string). An id that appears twice makes Dictionary.Add throw, which
		/// leaves in place the entries parsed before it.
		/// </summary>
		public Dictionary<int, EnemyData> EnemySets = new Dictionary<int, EnemyData>();
	
		void Start () {
				
		}
		
		void Update () {
				
		}
		
		string getString(XmlDocument doc, string tag) {
				XmlNodeList nodes = doc.GetElementsByTagName(tag);
				foreach ( XmlNode node in nodes ) {
						return node.InnerText;
				}
				return "0";
		}
		int getInt(XmlDocument doc, string tag) {
				return int.Parse(getString(doc, tag));
		}
	
		public void Load() {
				LoadFromIndex(0);
		}
	
		public void LoadFromIndex(int index) {
				Load(GameResourceManager.Instance.LoadXML("enemydata", "xml"));
		}
	
		public void Load(string text) {
				// Clearing happens before parsing. Malformed XML, a missing id attribute or a
				// non-numeric value therefore leaves EnemySets empty or partly filled, rather than
				// holding the previous data.
				EnemySets.Clear();
				
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.XmlResolver = null;
				xmldoc.LoadXml(text);
				// GetElementsByTagName searches the whole tree, so enemyData elements are found at
				// any depth and visited in document order.
				XmlNodeList nodes = xmldoc.GetElementsByTagName("enemyData");
				foreach ( XmlNode node in nodes ) {
						// A record without an id attribute throws NullReferenceException here, and
						// the id text must parse as an int.
						int id = int.Parse(node.Attributes["id"].InnerText);
						XmlNodeList childs = node.ChildNodes;
						EnemyData data = new EnemyData();
						// Int fields use int.Parse and throw FormatException on non-numeric text.
						// When a scalar child is repeated within one record, the later value
						// overwrites the earlier one.
						foreach ( XmlNode child in childs ) {
								if ( child.Name == "name" ) {
										data.name = child.InnerText;
								} else if ( child.Name == "debugInfoText" ) {
										data.debugInfoText = child.InnerText;
								} else if ( child.Name == "category" ) {
										data.category = int.Parse(child.InnerText);
								} else if ( child.Name == "imageID" ) {
										data.imageID = int.Parse(child.InnerText);
								} else if ( child.Name == "enemyLife" ) {
										data.enemyLife = int.Parse(child.InnerText);
								} else if ( child.Name == "attribution" ) {
										data.attribution = child.InnerText;
								} else if ( child.Name == "barrier" ) {
                    data.barrier = child.InnerText;
                } else if ( child.Name == "baseAttack" ) {
										data.baseAttack = int.Parse(child.InnerText);
								} else if ( child.Name == "dustAttack" ) {
										data.dustAttack = int.Parse(child.InnerText);
								} else if ( child.Name == "poisonAttack" ) {
										data.poisonAttack = int.Parse(child.InnerText);
								} else if ( child.Name == "dustHeal" ) {
										data.dustHeal = int.Parse(child.InnerText);
								} else if ( child.Name == "defW" ) {
										// The five defense values go into fixed slots of def: defW
										// 0, defR 1, defB 2, defG 3, defP 4.
										data.def[0] = int.Parse(child.InnerText);
								} else if ( child.Name == "defR" ) {
										data.def[1] = int.Parse(child.InnerText);
								} else if ( child.Name == "defB" ) {
										data.def[2] = int.Parse(child.InnerText);
								} else if ( child.Name == "defG" ) {
										data.def[3] = int.Parse(child.InnerText);
								} else if ( child.Name == "defP" ) {
										data.def[4] = int.Parse(child.InnerText);
								} else if ( child.Name == "voiceAtk_long_01" ) {
										// All numbered voice tags of one kind append to a single
										// list, so list order follows the order of the children in
										// the XML, not the suffix. For example, _03 written before
										// _01 ends up at index 0, and absent tags simply shorten
										// the list.
										data.voiceAtk_long.Add(child.InnerText);
								} else if ( child.Name == "voiceAtk_long_02" ) {
										data.voiceAtk_long.Add(child.InnerText);
								} else if ( child.Name == "voiceAtk_long_03" ) {
										data.voiceAtk_long.Add(child.InnerText);
								} else if ( child.Name == "voiceAtk_long_04" ) {
										data.voiceAtk_long.Add(child.InnerText);
								} else if ( child.Name == "voiceAtk_long_05" ) {
										data.voiceAtk_long.Add(child.InnerText);
								} else if ( child.Name == "voiceAtk_short_01" ) {
										data.voiceAtk_short.Add(child.InnerText);
								} else if ( child.Name == "voiceAtk_short_02" ) {
										data.voiceAtk_short.Add(child.InnerText);
								} else if ( child.Name == "voiceAtk_short_03" ) {
										data.voiceAtk_short.Add(child.InnerText);
								} else if ( child.Name == "voiceAtk_short_04" ) {
										data.voiceAtk_short.Add(child.InnerText);
								} else if ( child.Name == "voiceAtk_short_05" ) {
										data.voiceAtk_short.Add(child.InnerText);
								} else if ( child.Name == "voiceDmg01" ) {
										data.voiceDmg.Add(child.InnerText);
								} else if ( child.Name == "voiceDmg02" ) {
										data.voiceDmg.Add(child.InnerText);
								} else if ( child.Name == "voiceDmg03" ) {
										data.voiceDmg.Add(child.InnerText);
								} else if ( child.Name == "voiceStart" ) {
										data.voiceStart = child.InnerText;
								} else if ( child.Name == "voiceWin" ) {
										data.voiceWin = child.InnerText;
								} else if ( child.Name == "voiceLose" ) {
										data.voiceLose = child.InnerText;
								} else if ( child.Name == "event_type_01" ) {
										data.event_type_01 = child.InnerText;
								} else if ( child.Name == "event_type_02" ) {
										data.event_type_02 = child.InnerText;
								}
						}
						EnemySets.Add(id, data);
				}
		}
	
		/// <summary>
		/// Category values in the data: 0 is BOSS and 1 is ZAKO.
		/// </summary>
		public enum CATEGORY {
				BOSS = 0,
				ZAKO,
		};
		
		public class EnemyData {
				/// <summary>
				/// Casts the raw int without a range check, so a category of 5 yields an unnamed
				/// CATEGORY value rather than an error.
				/// </summary>
				public CATEGORY Category {
						get { return (CATEGORY)category; }
				}
				
				public string name;
				public string debugInfoText;
				public int category;
				public int imageID;
				public int enemyLife;
				public string attribution;
				public string barrier;
				/// <summary>
				/// Always five entries, filled in the slot order shown in Load(string). A missing
				/// def tag leaves its slot at 0.
				/// </summary>
				public int[] def = new int[5];
				
				public int baseAttack = 0;
				public int dustAttack = 0;
				/// <summary>
				/// Stays 800 when a record has no dustHeal element, while the other attack values
				/// fall back to 0.
				/// </summary>
				public int dustHeal = 800;
				public int poisonAttack = 0;
				
				public string voiceStart;
				public string voiceWin;
				public string voiceLose;
				public List<string> voiceAtk_long = new List<string>();
				public List<string> voiceAtk_short = new List<string>();
				public List<string> voiceDmg = new List<string>();

				public string event_type_01;
				public string event_type_02;

		};
}
