namespace DIVER
{
	// Starting value of the parameter power-up limit before the base diver is known.
	public enum MATERIAL_LIMIT
	{
		DEFAULT = 0,
	}
}
