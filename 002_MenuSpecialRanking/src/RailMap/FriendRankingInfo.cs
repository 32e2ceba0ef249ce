using UnityEngine;

namespace RailMap
{
	public class FriendRankingInfo : MonoBehaviour
	{
		[SerializeField]
		private Transform m_transform = null;

		// アイコン
		[SerializeField]
		private GameObject m_faceIcon = null;
		// フレンド名
		[SerializeField]
		private UILabel m_userName = null;
		// スコア
		[SerializeField]
		private UILabel m_score = null;
		// 順位
		[SerializeField]
		private UILabel m_rank = null;
		// スコアランキングの枠
		[SerializeField]
		private UISprite m_frame = null;

		// インデックス
		private int m_index = 0;
		// 選択時コールバック
		private System.Action<int> m_callback = null;

		/// <summary>
		/// アイコン設定
		/// </summary>
		/// <param name="imageId"></param>
		public void SetIcon(int imageId)
		{
			// Icons are named by four-digit id, e.g. 12 gives "chF_0012".
			MenuUtil.TextureASync(m_faceIcon,string.Empty,string.Format("chF_{0:D4}",imageId),null,".png");
		}

		/// <summary>
		/// 位置設定
		/// </summary>
		/// <param name="position"></param>
		public void SetPosition(Vector3 position)
		{
			m_transform.localPosition = position;
		}

		/// <summary>
		/// ユーザー名設定
		/// </summary>
		/// <param name="name"></param>
		public void SetUserName(string name)
		{
			m_userName.text = name;
		}

		/// <summary>
		/// スコア設定
		/// </summary>
		/// <param name="score"></param>
		public void SetScore(string score)
		{
			m_score.text = score;
		}

		/// <summary>
		/// 順位設定
		/// </summary>
		/// <param name="rank"></param>
		public void SetRank(string rank)
		{
			m_rank.text = rank;
		}
	
		/// <summary>
		/// フレーム設定
		/// </summary>
		/// <param name="rank"></param>
		public void SetFrame(int rank)
		{
			// Frame sprites use two digits, e.g. 4 gives "rank_frame_04".
			m_frame.spriteName = string.Format("rank_frame_{0:D2}", rank);
		}

		/// <summary>
		/// 選択時に呼ばれるコールバック設定
		/// </summary>
		/// <param name="index">インデックス</param>
		public void CallbackRegister(int index , System.Action<int> callback) 
		{
			m_index = index;
			m_callback = callback;
		}

		/// <summary>
		/// 選択された時に実行され登録されているコールバック呼び出し
		/// </summary>
		public void TapCallback()
		{
			// Taps before CallbackRegister do nothing.
			if (m_callback != null) 
			{
				m_callback(m_index);
			}
		}
	}
}
