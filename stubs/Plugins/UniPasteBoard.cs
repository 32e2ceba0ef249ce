// Stand-in for the UniPasteBoard clipboard plug-in: the clipboard is kept in memory.
public static class UniPasteBoard
{
	static string text = "";

	public static string GetClipBoardString() { return text; }
	public static void SetClipBoardString(string value) { text = value; }
}
