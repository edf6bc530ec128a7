namespace TelmeLor.Framework
{
	public enum UniAxisCode
	{
		/// <summary>
		/// This is explicitly 0, so an unset axis reads as this error entry.
		/// </summary>
		None = 0, // エラー

		LStickX, // LスティックX軸
		LStickY, // LスティックY軸

		RStickX, // RスティックX軸
		RStickY, // RスティックY軸
		
		DPadX,   // 十字_X軸
		DPadY,   // 十字_Y軸

		L2, // L2ボタン
		R2, // R2ボタン
	}
}
