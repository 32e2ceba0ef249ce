/*
 * Holds game-wide tuning numbers read from the "gamesystemdata" XML: damage multipliers, combo and
 * goddess counts, per-element gem spawn rates and score parameters. Load(string) overwrites every
 * field from tags found anywhere in the document, each read through getString. A missing tag
 * therefore becomes 0 and replaces the initializer defaults in DmgData. Other code reads these
 * public fields after a load.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;
using Gallerex.Sdk.Util;
public class GameSystemData : MonoBehaviour {
		public int ComboBlockNum { get; set; }
		public int Goddess18Num { get; set; }
		public DmgData AttackData = new DmgData(); //ダメージ計算用データ
		public class DmgData {
				public float dmgRateGem = 0.25f; //鍵穴ダメージ倍率
				public float dmgRateCombo = 0.25f; //コンボブロックダメージ倍率
				public float dmgRateWeak = 0.25f; //弱点ダメージ倍率
				public float dmgRateResist = 0.5f; //耐性攻撃ダメージ倍率
				public float dmgRatePurpleWhite = 2.5f;//紫白攻撃ダメージ倍率
		};

		public GemElementRate GemCreateRateData = new GemElementRate();//ジェム属性出現率
		public class GemElementRate {
				public float[] rate = new float[7];
		};

		public ScoreCalc ScoreCalcData = new ScoreCalc();//スコア計算データ
		public class ScoreCalc {
				public float scoreBaseRarity;
				public float scoreRarityPow;
				public float scoreOverKillPow;
				public float scoreOverKillMax;
				public float score1TurnKillBonusRate;
				public float score18BonusRate;
		};
	
	
		void Start () {
				
		}
		
		void Update () {
				
		}

		/// <summary>
		/// The first element named tag wins. With none present the result is "0", which getInt and
		/// getFloat turn into 0.
		/// </summary>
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
	
		float getFloat(XmlDocument doc, string tag) {
				// Invariant culture makes "0.25" parse the same way on devices whose locale uses a
				// comma as the decimal separator.
				return float.Parse(getString(doc, tag), CultureInfo.InvariantCulture);
		}
		
		public void Load() {
				LoadFromIndex(0);		
		}
	
		public void LoadFromIndex(int index) {
		    Load(GameResourceManager.Instance.LoadXML("gamesystemdata", "xml"));
		}

		public void Load(string text) {
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.XmlResolver = null;
				xmldoc.LoadXml(text);
				
				AttackData.dmgRateGem = getFloat(xmldoc, "dmgRateGem");
				AttackData.dmgRateCombo = getFloat(xmldoc, "dmgRateCombo");
				AttackData.dmgRateWeak = getFloat(xmldoc, "dmgRateWeak");
				AttackData.dmgRateResist = getFloat(xmldoc, "dmgRateResist");
				AttackData.dmgRatePurpleWhite = getFloat(xmldoc, "dmgRatePurpleWhite");
				ComboBlockNum = getInt(xmldoc, "comboBlockNum");
				Goddess18Num = getInt(xmldoc, "goddess18Num");

				// Rates are reset first, so an element not listed under gemRate ends at 0 instead
				// of keeping a value from a previous load.
				for ( int i = 0 ; i < 7 ; ++i ) {
						GemCreateRateData.rate[i] = 0.0f;
				}
				{
						XmlNodeList nodes = xmldoc.GetElementsByTagName("gemRate");
						foreach ( XmlNode node in nodes ) {
								XmlNodeList childs = node.ChildNodes;
								foreach ( XmlNode child in childs ) {
										// Each child's tag name is mapped to an ELEMENT, and that
										// enum's int value is the index into rate. Children that
										// map to ANY are skipped. If several gemRate blocks exist,
										// later values overwrite earlier ones for the same
										// element.
										ELEMENT element = ElementUtil.Element(child.Name);
										if ( element != ELEMENT.ANY ) {
												GemCreateRateData.rate[(int)element] = float.Parse(child.InnerText, CultureInfo.InvariantCulture);
										}
								}
						}
				}
				
				ScoreCalcData.scoreBaseRarity = getFloat(xmldoc, "scoreBaseRarity");
				ScoreCalcData.scoreRarityPow = getFloat(xmldoc, "scoreRarityPow");
				ScoreCalcData.scoreOverKillPow = getFloat(xmldoc, "scoreOverKillPow");
				ScoreCalcData.scoreOverKillMax = getFloat(xmldoc, "scoreOverKillMax");
				ScoreCalcData.score1TurnKillBonusRate = getFloat(xmldoc, "score1TurnKillBonusRate");
				ScoreCalcData.score18BonusRate = getFloat(xmldoc, "score18BonusRate");

		}
	
		
}
