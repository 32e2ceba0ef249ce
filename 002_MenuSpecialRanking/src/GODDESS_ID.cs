// Goddess (picture book) ids, in area order (GlobalParamObject.getPieceId).
public enum GODDESS_ID
{
	KUSHINADA_I = 1,
	KUSHINADA_II,
	KUSHINADA_III,
	KUSHINADA_IV,
	NADA_I,
	NADA_II,
	NADA_III,
	NADA_IV,
	NADA_Ⅴ,
	NADA_VI,
}
