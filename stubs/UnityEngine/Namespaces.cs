// Stand-in for the Unity engine namespaces UnityEngine.UI, UnityEngine.SocialPlatforms and UnityEngine.Rendering: the game only names them in using lines.
namespace UnityEngine.UI
{
	static class Placeholder
	{
	}
}

namespace UnityEngine.SocialPlatforms
{
	static class Placeholder
	{
	}
}

namespace UnityEngine.Rendering
{
	static class Placeholder
	{
	}
}
