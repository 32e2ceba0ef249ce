// Stand-in for UnityEngine's immediate-mode GUI: draws nothing but records each label, text field and button of the frame
// (EngineLoop.GuiDrawn); a button is pressed when the host names its label for the frame (EngineLoop.GuiPress).
namespace UnityEngine
{
	public static class GUI
	{
		public static GUISkin skin { get; } = new GUISkin();
		public static void Label(Rect position, string text, GUIStyle style) => EngineLoop.GuiDrawn.Add(text);
	}

	public static class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) => Button(text, null, options);
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			EngineLoop.GuiDrawn.Add("[" + text + "]");
			return text == EngineLoop.guiPressing;
		}
		public static string TextField(string text, params GUILayoutOption[] options) => TextField(text, null, options);
		/// <summary>
		/// TextField hands the text back unchanged, so nothing typed ever edits it, unlike Unity,
		/// where the returned string carries the user's edits.
		/// </summary>
		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			EngineLoop.GuiDrawn.Add(text);
			return text;
		}
		/// <summary>
		/// Box and the layout group and spacing calls do nothing here, while Unity draws the box
		/// and uses the groups to place and size the controls that follow.
		/// </summary>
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
