namespace TelmeLor.Complementary
{
	public enum SectorType
	{
		Blue, //ブルー
		Orange, //オレンジ
		Green, //グリーン
		/// <summary>
		/// None is last (3), unlike SectorPositionType where None is 0, so an unset sector reads as
		/// Blue.
		/// </summary>
		None //ニュートラル
	}
}
