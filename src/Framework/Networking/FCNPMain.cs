using UnityEngine;

namespace TelmeLor.Framework.Networking
{
	/// <summary>
	/// Networking Main Utility
	/// </summary>
	public class FCNPMain : SingletonMonoBase<FCNPMain>
	{
		#region Constants

		#endregion

		#region Properties

		#endregion

		#region Init/Update/Cleanup
		#endregion
	}
}
