/*
 * Costs the party hit points without ever taking it below one, plays a sound, and, when the turn
 * count is positive, gives an attack buff either to the activating diver or to every diver whose
 * element is named in the target string. StartSkill arms the skill. The first Update after the
 * texture loads starts the cut-in, and the next one applies the effects and returns DIRECT.
 */
using UnityEngine;

public class SkillExplosivePower : Skill
{
	bool b_Active;
	bool b_Ready;

	int iDamage;
	string sTypeDmg;
	
	int iBuff;
	string sTypeBuff;
	
	string aTarget;
	
	int iTurn;
	
	//コンストラクタ
	public SkillExplosivePower ( int skillID, int imageID, int elementID, int dmg, string dtype, int buff, string btype, string target, int turn ) {
		Id = skillID;
		ElementID = elementID;
		
		iDamage = dmg;		
		sTypeDmg = dtype;
		iBuff = buff;		
		sTypeBuff = btype;
		aTarget = target;
		iTurn = turn;
		
		DebugParameters();
		createCutin( skillID, imageID, elementID );
	}

	//デストラクタ
	~SkillExplosivePower (){
	}

	public override void StartSkill (){
		b_Active = true;
		b_Ready = false;
	}
	
	public override Skill.RESULT Update(){
		if( !b_Active )return Skill.RESULT.IDLE;
		if( !IsLoadTexture ){
			return Skill.RESULT.IDLE;
		}
		
		//発動ロジック
		if( !b_Ready ){
			//発動準備
			b_Ready = true;
			startCutin();
		}
		else {
			b_Active = false;
			DiverManager diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
			//Play!
			
			//ダメージ
			int dmg = CalcDamageWithType(sTypeDmg);
			// The cost is applied to the party through the diver manager, without a damage effect.
			diver_manager.SetDamageWithoutEffect( dmg, ELEMENT.NONE );
			
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("sys_stagedive" );
			
			//バフ
			if( 0 < iTurn ){
				if( aTarget.Contains("self") ){
					DiverObject diver = diver_manager.Diver( Index );
					SetBuffToDiver( diver );
				}
				else {
					// Each name's array position is compared with the diver's element as an
					// integer, so position 0 matches element value 0, and so on; the order of this
					// array sets the mapping.
					string[] elemType = new string[]{"white","red","blue","green","purple"};
					int elemCount = 0;
					foreach( string elem in elemType ){
						if( aTarget.Contains(elem) ){
							for( int i=0; i<diver_manager.GetDiverNum(); i++ ){
								DiverObject diver = diver_manager.Diver( i );
								if( elemCount == (int)diver.Element ){
									SetBuffToDiver( diver );
								}
							}
						}
						// The index grows on every name, matched or not, so it always follows the
						// array position.
						elemCount++;
					}
				}
			}
			
			return Skill.RESULT.DIRECT;
		}

		return Skill.RESULT.IDLE;
	}
	
	int CalcDamageWithType( string type ){
		int hp  = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Hitpoint;
		int max = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.MaxHitpoint;
		int dmg = 0;
		
		if( type.Contains("percent") ){
			// The percent is capped at 99; for example max 1000 and iDamage 30 give 300, and with
			// only 250 hp left this becomes 249.
			dmg = ( iDamage > 99 ) ? (int)(max * 0.99 ) : (int)(max * ( iDamage * 0.01 ));
			if( dmg >= hp ){
				dmg = hp-1;
			}
		}
		else if( type.Contains("fixed") ){
			// Fixed damage at or above hp becomes hp-1.
			dmg = ( iDamage >= hp ) ? hp-1 : iDamage;
		}
		else{
			// Any type that is neither percent nor fixed leaves the party at exactly one hit
			// point.
			dmg = hp-1;
		}
		
		return dmg;
	}
	
	/// <summary>
	/// Sets the remaining turns and the message, then writes either a flat bonus (type contains
	/// "fixed") or a rate; only one of the two fields is written.
	/// </summary>
	void SetBuffToDiver( DiverObject diver ){
		diver.buffTurnLeft = iTurn;
		diver.SetBuffMsg( iTurn, true );
				
		if( sTypeBuff.Contains("fixed") ){
			diver.buffAtkDmg = iBuff;
		}
		else {
			diver.buffAtkRate = iBuff;
		}
	}
	
	void DebugParameters(){
		Debug.LogWarning("<color=magenta>do explosive..." +
					"  damage="+iDamage+" : type="+sTypeDmg+
					"  buff="+iBuff+" : type="+sTypeBuff+" : target="+aTarget+" : turn="+iTurn+
					"</color>");
	}
}
