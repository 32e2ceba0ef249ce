using UnityEngine;

public static class ClipboardHelper
{
    /// <summary>
    /// クリップボードに指定した文字列をコピー
    /// </summary>
    /// <param name="value">指定した文字列</param>
    public static void SetString(string value)
    {
        // All clipboard access goes through UniPasteBoard. These wrappers add no handling of their
        // own.
        UniPasteBoard.SetClipBoardString(value);
    }

    /// <summary>
    /// クリップボードにコピーしてある文字を呼び出す
    /// </summary>
    /// <returns>クリップボードにコピーしてある文字列</returns>
    public static string GetString()
    {
        return UniPasteBoard.GetClipBoardString();
    }
}
