/// <summary>
/// ステージ状態 (Tips.cs が Point の別名で参照する)
/// </summary>
public class StageState
{
	public struct Point
	{
		public int x;
		public int y;
	}
}
