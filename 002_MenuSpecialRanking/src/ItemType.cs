public enum ItemType {
	/// <summary>
	/// NONE is 0, the value of an unset ItemType field.
	/// </summary>
	NONE = 0,
	GEM, //ジェム
	COIN, //ゲーム内通貨
	GACHA_POINT, //ガチャポイント
	CARD,
	ITEM//アイテム
}
