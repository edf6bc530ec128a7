using UnityEngine;

namespace TelmeLor.Framework
{
	public enum CreditsLineType
	{
		/// <summary>
		/// Empty is 0, so an unset line type means an empty line.
		/// </summary>
		Empty,  // 空行
		Single, // １行
		Double  // ２行
	}
}
