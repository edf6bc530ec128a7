/*
 * Build target platforms, with Default as zero ahead of the named platforms.
 */
namespace TelmeLor.Framework
{
	public enum ProcessBuildTarget
	{
		Default,
		Windows,
		PS4,
		PS3,
		PSVita,
		Android,
		IOS
	}
}
