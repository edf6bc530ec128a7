/// <summary>
/// RTPC値の適用種別
/// </summary>
public enum RTPCValue_type
{
	/// <summary>
	/// Default is 0, so a field of this type starts as Default.
	/// </summary>
	RTPCValue_Default, ///< デフォルトの値（デフォルトボリュームやゲーム中のセットを無視して元の値を利用）
	RTPCValue_Global, ///< グローバル値（デフォルトボリュームやゲーム中のセット値）
	RTPCValue_GameObject, ///< ゲームオブジェクト値（アッセット上で設定された値）
	RTPCValue_Unavailable ///< 未設定（その場合はこの設定値は利用されない場合を想定）
};
