/// <summary>
/// マルチキュー種別
/// </summary>
public enum MultiPositionType
{
	/// <summary>
	/// Values are implicit 0 to 2, so inserting a member renumbers those after it.
	/// </summary>
	MultiPositionType_SingleSource,  // シングル・ソース
	MultiPositionType_MultiSources,  // マルチ・ソース
	MultiPositionType_MultiDirections, // マルチ・ディレクション
};
