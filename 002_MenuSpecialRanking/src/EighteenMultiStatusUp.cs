/*
 * Leader skill whose attack boosts come from generic key-value parameters read when the skill
 * loads. CallOnLoad turns each parameter dictionary into a Param. The attack lookups then return
 * the rate of the first Param whose status, element or diver type, and goddess-phase flag all
 * match, or 1 when none does.
 */
using UnityEngine;
using System.Collections.Generic;

public class EighteenMultiStatusUp : RateUpSkill {
	public EighteenMultiStatusUp() : base() {
	}

	/// <summary>
	/// SetParamList appends to this list on each CallOnLoad. Lookups take the first matching entry,
	/// so the order of the entries decides the result.
	/// </summary>
	private List<Param> paramList = new List<Param>();

	private void SetParamList() {
		// Each dictionary in genericParamDic becomes one Param. Keys other than the five handled
		// here are ignored, and unset fields keep their defaults: rate 1, element and diver type
		// NONE.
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
					case "flag":
						param.flag = StringParser.String2Flag(keyValuePair.Value);
						break;
				}
			}

			paramList.Add(param);
		}
	}

	protected override void CallOnLoad(int index) {
		SetParamList();
	}

	protected override float AtkRate(ELEMENT elem) {
		// Returns the rate of the first attack entry whose element matches, or is ANY, and whose
		// flag equals the goddess-phase state. For example, an entry flagged true counts only
		// while InGameGoddess() is true; no match yields 1.
		for (int i = 0; i < paramList.Count; i++) {
			if (paramList [i].targetStatus == DiverObject.STATUS_TYPE.ATTACK) {
				if (paramList [i].targetElem == ELEMENT.ANY || elem == paramList [i].targetElem) 
				{
					if (SingletonMonoBehaviour<GameSystem>.Instance.field.InGameGoddess() && paramList [i].flag) {
						return paramList [i].targetRate;
					}
					if (!SingletonMonoBehaviour<GameSystem>.Instance.field.InGameGoddess() && !paramList [i].flag) {
						return paramList [i].targetRate;
					}
				}
			}
		}
		return 1f;
	}

	/// <summary>
	/// Uses the same first-match and flag rule as the element overload but matches on diver type.
	/// Because targetDiverType defaults to NONE, an entry without a diverType key matches only a
	/// NONE type.
	/// </summary>
	protected override float AtkRate (DiverObject.DIVER_TYPE type) {		
		for (int i = 0; i < paramList.Count; i++) {
			if (paramList [i].targetStatus == DiverObject.STATUS_TYPE.ATTACK) {
				if (type == paramList [i].targetDiverType) {
					if (SingletonMonoBehaviour<GameSystem>.Instance.field.InGameGoddess() && paramList [i].flag) {
						return paramList [i].targetRate;
					}
					if (!SingletonMonoBehaviour<GameSystem>.Instance.field.InGameGoddess() && !paramList [i].flag) {
						return paramList [i].targetRate;
					}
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
		/// <summary>
		/// True limits the entry to the goddess phase, and false limits it to play outside that
		/// phase.
		/// </summary>
		public bool flag = false;
	}
}
