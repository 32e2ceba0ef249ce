using System.Collections.Generic;

/// <summary>
/// コンポーネントを所持し　ScreenTransition　を扱えるようになるコンポーネント。
/// </summary>
public interface IScreenTransition
{
	/// <summary>
	/// 受け取ったパラメータを保持する。次のシーンで　GetParameters　するまで保持され続ける。
	/// </summary>
	void SetParameters(Dictionary<string, object> parameters);
}
