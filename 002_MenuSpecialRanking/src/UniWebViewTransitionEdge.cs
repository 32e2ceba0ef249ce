using UnityEngine;

/// <summary>
/// Indicates the transition edge when shows or hides the web view.
/// </summary>
public enum UniWebViewTransitionEdge : int {
    /// <summary>
    /// None is 0, so an unset edge field reads as None.
    /// </summary>
    None = 0,
    Top = 1,
    Left = 2,
    Bottom = 3,
    Right = 4,
}
