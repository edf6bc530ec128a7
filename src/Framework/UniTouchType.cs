namespace TelmeLor.Framework
{
	public enum UniTouchType
	{
		/// <summary>
		/// ScreenTouch is 0 and the default source of a touch.
		/// </summary>
		ScreenTouch,     // 画面上のタッチ
		RearTouch,       // 背面タッチ
		ControllerTouch, // コントローラータッチ
	}
}
