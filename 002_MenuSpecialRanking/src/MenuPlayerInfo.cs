/*
 * Fills the player status labels once in Awake from the current save data. Each label is optional
 * and skipped when unassigned, and nothing refreshes them if the data changes later.
 */
using UnityEngine;

public class MenuPlayerInfo : MonoBehaviour
{
	#region Sim Impl
	[SerializeField] private UILabel lblCurRank;	// プレイヤーランク
	[SerializeField] private UILabel lblMaxRank;	// プレイヤー最大ランク
	[SerializeField] private UILabel lblNextRank;	// 次のランクまでの必要経験値
	[SerializeField] private UILabel lblGem;		// ジェム
	[SerializeField] private UILabel lblMoney;		// マネー
	[SerializeField] private UILabel lblDiverPoint;	// ディーバーポイント
	[SerializeField] private UILabel lblDiver;		// ディーバー最大数
	[SerializeField] private UILabel lblGoddess;	// 神々
	[SerializeField] private UILabel lblExchangePoint;	// ディーバー交換箱数
	[SerializeField] private UILabel lblCrown;		// 総王冠数

	void Awake()
	{
		SaveData.GameData data = SaveData.Data;

		if (null != lblCurRank) {
			lblCurRank.text = data.playerRank.ToString();
		}

		if (null != lblMaxRank) {
			lblMaxRank.text = string.Format("/{0}", SaveData.Data.playerRankMax);
		}

		if (null != lblNextRank) {
			lblNextRank.text = data.rankupRemainExp.ToString ();
		}

		// The gem figure is the sum of gift and bought points, e.g. 30 gift plus 120 bought shows
		// 150.
		int gem = data.GiftPoint + data.BuyPoint ;
		
		if (null != lblGem) {
			lblGem.text = gem.ToString ();
		}

		if (null != lblMoney) {
			lblMoney.text = data.Money.ToString();
		}

		if (null != lblDiverPoint) {
			lblDiverPoint.text = data.GachaPoint.ToString();
		}

		// With 11 list entries and CardMax 50, the label reads 10/50.
		int divers = data.diverList.Count - 1; // -１は非表示を調整
		int maxDivers = data.CardMax;

		if (null != lblDiver) {
			lblDiver.text = string.Format ("{0}/{1}", divers, maxDivers);
		}

		if (null != lblGoddess) {
			lblGoddess.text = data.goddessList.Count.ToString();
		}

		if (null != lblExchangePoint) {
			lblExchangePoint.text = data.ExChangePoint.ToString();
		}

		if (null != lblCrown) {
			lblCrown.text = data.TotalStars.ToString();
		}
	}
	#endregion
}
