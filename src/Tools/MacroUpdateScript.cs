/*
 * Empty MonoBehaviourBase subclass with only an explicit public parameterless constructor.
 */
namespace TelmeLor.Tools
{
	using TelmeLor.Tools.Framework;

	public class MacroUpdateScript : MonoBehaviourBase
	{
		public MacroUpdateScript() {}
	}
}
