/*
 * On load, sets num by parsing every value in genericParamDic. The last value parsed wins, and num
 * stays unchanged when the list is empty.
 */
using System.Collections.Generic;

public class GoddessTurnPlus : LeaderSkill {
	public int num;
	private void SetParamList(){
		// 要素の数だけループを回す
		for(int slotNum = 0; slotNum < skillData.genericParamDic.Count; slotNum++) {
			foreach (KeyValuePair<string, string> p in skillData.genericParamDic[slotNum]) {
				num = StringParser.String2Int (p.Value);
			}
		}
	}
	protected override void CallOnLoad(int index) {
		SetParamList ();
	}
}
