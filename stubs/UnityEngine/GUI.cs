// Stand-in for UnityEngine's immediate-mode GUI: draws nothing; buttons are never pressed, text fields return their text.
namespace UnityEngine
{
	public static class GUI
	{
		public static GUISkin skin { get; } = new GUISkin();
		public static void Label(Rect position, string text, GUIStyle style) { }
	}

	public static class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) => false;
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => false;
		public static string TextField(string text, params GUILayoutOption[] options) => text;
		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) => text;
		public static void Box(Texture image, params GUILayoutOption[] options) { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void Space(float pixels) { }
	}

	public sealed class GUILayoutOption { }

	public sealed class GUISkin
	{
		public GUIStyle button { get; } = new GUIStyle();
	}

	public class GUIStyle
	{
		public GUIStyleState normal { get; } = new GUIStyleState();
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; }
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { fontSize = other.fontSize; alignment = other.alignment; normal.textColor = other.normal.textColor; }
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}
}
