/// <summary>
/// 事前ロード・アンロードタイプ
/// </summary>
public enum PreparationType
{
	/// <summary>
	/// Load is 0, so it is also the default value of this type.
	/// </summary>
	Preparation_Load,   ///< 事前ロード
	Preparation_Unload, ///< 事前アンロード
};
