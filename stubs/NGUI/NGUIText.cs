// Stand-in for NGUI's NGUIText: only the symbol style enum the scripts name.
public static class NGUIText
{
	public enum SymbolStyle { None, Normal, Colored }
}
