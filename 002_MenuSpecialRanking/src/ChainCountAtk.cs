/// <summary>
/// Combo counts only when at least skillData.num blocks are selected; ComboCheck does nothing.
/// </summary>
public class ChainCountAtk : ComboRate {
	public ChainCountAtk() {
	}

	public override void Combo() {
		FieldCombo( skillData , selectedBlocks => selectedBlocks.Count >= skillData.num );
	}

	public override void ComboCheck() {}
}
