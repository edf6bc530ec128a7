namespace TelmeLor.Framework
{
	public enum UIType
	{
		/// <summary>
		/// UI2D is 0, so an unset type reads as UI2D.
		/// </summary>
		UI2D, // UI2Dで管理しているもの
		UI3D  // UI3Dで管理しているもの
	}
}
