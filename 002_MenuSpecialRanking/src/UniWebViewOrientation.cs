using UnityEngine;

/// <summary>
/// WebView orientation type
/// </summary>
public enum UniWebViewOrientation : int {
    /// <summary>
    /// Portrait is 0, so an unset orientation reads as Portrait.
    /// </summary>
    Portrait = 0,
    LandScape = 1,
}
