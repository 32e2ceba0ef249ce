/// <summary>
/// Attack kinds, each tagged with a one-letter Alias; UNKNOWN is -1 and NORMAL starts at 0.
/// </summary>
public enum ATTACK_TYPE {
    [Alias("U")]
    UNKNOWN = -1,
    [Alias("N")]
    NORMAL,
    [Alias("S")]
    SKILL,
    /// <summary>女神</summary>
    [Alias("G")]
    GODDESS,
    /// <summary>回復</summary>
    [Alias("H")]
    HEAL
}
