namespace TelmeLor.Framework
{
	public enum ChainType
	{
		/// <summary>
		/// Once is 0 and the default for an unset chain.
		/// </summary>
		Once,   // 一回
		Repeat, // 繰り返し
	}
}
