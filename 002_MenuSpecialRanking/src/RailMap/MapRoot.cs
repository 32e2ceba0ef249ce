/*
 * Holds the serialized parts of one rail-map page (stage buttons, goddess, background and unlock
 * textures, tap collider) and fits them to the screen. SetResize stretches each texture to
 * RootViewController.fw wide and to a height scaled from the first background, matches the
 * collider to that size and scales the button parent. The getters return null when an array is
 * unassigned or the index is past its end.
 */
using System.Linq;
using UnityEngine;

namespace RailMap
{
	// マップ
	public class MapRoot : MonoBehaviour
	{
		[SerializeField]
		private Transform m_transform = null;
		// 親
		[SerializeField]
		private Transform m_parentButton = null;
		// ステージ
		[SerializeField]
		private GameObject[] m_buttons = null;
		// 女神
		[SerializeField]
		private GameObject m_goddess = null;
		// ボックスコライダー
		[SerializeField]
		private BoxCollider m_collider = null;
		// 背景
		[SerializeField]
		private UITexture[] m_backgrounds = null;
		// 解放の背景
		[SerializeField]
		private UITexture[] m_backgroundUnlocks = null;

		/// <summary>
		/// ステージを戻す
		/// </summary>
		/// <param name="index">インデックス</param>
		/// <returns>返ってきたオブジェクト</returns>
		public GameObject GetObjects(int index)
		{
			// An unassigned array or an index at or past the end gives null.
			if (m_buttons == null || m_buttons.Length <= index) 
			{
				return null;
			}
			return m_buttons[index];
		}

		/// <summary>
		/// 位置設定
		/// </summary>
		/// <param name="position">位置</param>
		public void SetPosition(Vector2 position)
		{
			m_transform.localPosition = position;
		}

		/// <summary>
		/// 画面サイズからスケールや位置調整
		/// </summary>
		/// <param name="scale">スケール</param>
		public void SetResize(float scale)
		{
			// The height is read from the first background before anything is resized, so every
			// texture gets the same value; a height of 1136 with br 0.5 becomes 568, truncated by
			// the int cast.
			int height = (int)(m_backgrounds[0].height * RootViewController.br);
			// 画面やマップの横サイズから随時調整
			foreach(var texture in m_backgrounds)
			{
				texture.SetDimensions(RootViewController.fw, height);
			}
			// Unlock textures are optional; m_backgrounds is used without a null check and must be
			// set.
			if (m_backgroundUnlocks != null) 
			{
				foreach(var texture in m_backgroundUnlocks)
				{
					texture.SetDimensions(RootViewController.fw, height);
				}
			}
			// タップ位置設定調整
			m_collider.size = new Vector2(RootViewController.fw, height);
			// スケール適用
			m_parentButton.localScale = new Vector2(scale, scale);
		}

		/// <summary>
		/// バックグラウンドの高さを取得
		/// </summary>
		/// <returns></returns>
		public int GetHeight()
		{
			// Sums the current heights of all backgrounds, so after SetResize two textures at 568
			// give 1136.
			return m_backgrounds.Select(_texture => _texture.height).Sum();
		}

		/// <summary>
		/// 女神を取得する
		/// </summary>
		/// <returns></returns>
		public GameObject GetGoddess()
		{
			return m_goddess;
		}

		/// <summary>
		/// 背景のテクスチャを取得する
		/// </summary>
		/// <param name="index">インデックス</param>
		/// <returns></returns>
		public UITexture GetBackgroundTexture(int index = 0)
		{
			if (m_backgrounds == null || m_backgrounds.Length <= index) 
			{
				return null;
			}
			return m_backgrounds[index];
		}

		/// <summary>
		/// 解放された背景のテクスチャを取得する
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public UITexture GetBackgroundUnlockTexture(int index = 0)
		{
			if (m_backgroundUnlocks == null || m_backgroundUnlocks.Length <= index) 
			{
				return null;
			}
			return m_backgroundUnlocks[index];
		}
	}
}
