namespace TelmeLor.Framework
{
	public enum UniButtonCode
	{
		/// <summary>
		/// This is 0, so an unset button reads as this error entry, and real buttons start at Cross
		/// = 1.
		/// </summary>
		None, // エラー

		Cross,  // クロスボタン
		Circle, // サークルボタン
		Triangle, // △ボタン
		Square, // □ボタン
		L1, // L1ボタン
		R1, // R1ボタン
		L2, // L2ボタン
		R2, // R2ボタン
		L3, // L3ボタン
		R3, // R3ボタン
			
		Select, // セレクトボタン
		Start, // スタートボタン
			
		DPadRight, // 右ボタン
		DPadLeft,  // 左ボタン
		DPadUp,    // 上ボタン
		DPadDown,  // 下ボタン
			
		LStickRight, // Lスティック右
		LStickLeft,  // Lスティック左
		LStickUp,    // Lスティック上
		LStickDown,  // Lスティック下
			
		RStickRight, // Rスティック右
		RStickLeft,  // Rスティック左
		RStickUp,    // Rスティック上
		RStickDown,  // Rスティック下
			
		Share,    // シェアボタン
		Option,   // オプションボタン
		TouchPad, // タッチパッドボタン
		
		/// <summary>
		/// Confirm is 28 and Cancel 29, placed after all physical buttons.
		/// </summary>
		Confirm, // Confirmボタン
		Cancel, // Cancelボタン

		DPadX_Press, DPadX_InvPress, DPadY_Press, DPadY_InvPress,
		LStickX_Press, LStickX_InvPress, LStickY_Press, LStickY_InvPress,
		RStickX_Press, RStickX_InvPress, RStickY_Press, RStickY_InvPress,
	}
}
