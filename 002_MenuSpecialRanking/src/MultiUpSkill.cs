/*
 * Leader skill that can raise attack, heal and life from a list of generic parameters loaded at
 * CallOnLoad. Each lookup first filters entries by status type, then matches either element or
 * diver type. It returns the first matching entry's rate, or 1 when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiUpSkill : RateUpSkill {
	public MultiUpSkill() : base() {
	}

	/// <summary>
	/// SetParamList adds one entry per dictionary in genericParamDic during CallOnLoad. Every rate
	/// lookup walks the list in order and stops at the first match.
	/// </summary>
	private List<Param> paramList = new List<Param>();

	/// <summary>
	/// Keys other than diverColor, diverType, statusType and rate are ignored, and unset fields
	/// keep their defaults: element and diver type NONE, rate 1.
	/// </summary>
	private void SetParamList() {
		for (int i = 0; i < skillData.genericParamDic.Count; i++) {
			var param = new Param();
			foreach (var keyValuePair in skillData.genericParamDic[i])
			{
				switch (keyValuePair.Key)
				{
					case "diverColor":
						param.targetElem = StringParser.String2Element(keyValuePair.Value, triggerElement);
						break;
					case "diverType":
						param.targetDiverType = StringParser.String2DiverType(keyValuePair.Value, triggerDiverType);
						break;
					case "statusType":
						param.targetStatus = StringParser.String2StatusType(keyValuePair.Value);
						break;
					case "rate":
						param.targetRate = StringParser.String2Float(keyValuePair.Value);
						break;
				}
			}

			paramList.Add(param);
		}
	}

	protected override void CallOnLoad(int index) {
		SetParamList();
	}

	protected override float LifeRate(ELEMENT elem, ELEMENT elemSub) {
		for (int i = 0; i < paramList.Count; i++) {
			if (paramList [i].targetStatus == DiverObject.STATUS_TYPE.LIFE) {
				// The sub element counts only when it is not NONE, so an entry left at the default
				// targetElem NONE cannot match through a missing sub element. The main element is
				// compared without that guard.
				if (paramList [i].targetElem == ELEMENT.ANY || elem == paramList [i].targetElem || (elemSub != ELEMENT.NONE && elemSub == paramList [i].targetElem)) {
					return paramList [i].targetRate;
				}
			}
		}
		return 1f;
	}

	/// <summary>
	/// Matches on diver type alone. RateUpSkill multiplies this result by the element result, so a
	/// single entry that sets both diverColor and diverType and matches both applies twice; for
	/// example, a rate of 1.5 becomes 2.25.
	/// </summary>
	protected override float LifeRate (DiverObject.DIVER_TYPE type) {		
		for (int i = 0; i < paramList.Count; i++) {
			if (paramList [i].targetStatus == DiverObject.STATUS_TYPE.LIFE) {
				if (type == paramList [i].targetDiverType) {
					return paramList [i].targetRate;
				}
			}
		}
		return 1f;
	}

	protected override float HealRate(ELEMENT elem, ELEMENT elemSub) {
		for (int i = 0; i < paramList.Count; i++) {
			if (paramList [i].targetStatus == DiverObject.STATUS_TYPE.HEAL) {
				if (paramList [i].targetElem == ELEMENT.ANY || elem == paramList [i].targetElem || (elemSub != ELEMENT.NONE &&  elemSub == paramList [i].targetElem)) {
					return paramList [i].targetRate;
				}
			}
		}
		return 1f;
	}

	protected override float HealRate (DiverObject.DIVER_TYPE type) {		
		for (int i = 0; i < paramList.Count; i++) {
			if (paramList [i].targetStatus == DiverObject.STATUS_TYPE.HEAL) {
				if (type == paramList [i].targetDiverType) {
					return paramList [i].targetRate;
				}
			}
		}
		return 1f;
	}

	/// <summary>
	/// Attack matching looks only at the main element, unlike life and heal, which also accept the
	/// sub element.
	/// </summary>
	protected override float AtkRate(ELEMENT elem) {
		for (int i = 0; i < paramList.Count; i++) {
			if (paramList [i].targetStatus == DiverObject.STATUS_TYPE.ATTACK) {
				if (paramList [i].targetElem == ELEMENT.ANY || elem == paramList [i].targetElem) {
					return paramList [i].targetRate;
				}
			}
		}
		return 1f;
	}

	protected override float AtkRate(DiverObject.DIVER_TYPE type) {
		for (int i = 0; i < paramList.Count; i++) {
			if (paramList [i].targetStatus == DiverObject.STATUS_TYPE.ATTACK) {
				if (type == paramList [i].targetDiverType) {
					return paramList [i].targetRate;
				}
			}
		}
		return 1f;
	}


	private class Param {
		public DiverObject.DIVER_TYPE targetDiverType = DiverObject.DIVER_TYPE.NONE;
		public DiverObject.STATUS_TYPE targetStatus;
		public ELEMENT targetElem = ELEMENT.NONE;
		public float targetRate = 1f;
	}
}
