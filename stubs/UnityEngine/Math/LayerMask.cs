// Stand-in for the Unity engine's LayerMask: NameToLayer and the int conversions the game uses.
namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers; the project's own layer names (its tag manager is not in the repo) get free slots from 8 up as first asked for.
		static readonly System.Collections.Generic.Dictionary<string, int> _layers = new System.Collections.Generic.Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 },
		};
		static int _nextLayer = 8;

		int _mask;

		public static int NameToLayer(string layerName)
		{
			int layer;
			if (_layers.TryGetValue(layerName, out layer))
				return layer;
			if (_nextLayer > 31)
				return -1;
			_layers[layerName] = _nextLayer;
			return _nextLayer++;
		}

		public static implicit operator int(LayerMask mask) { return mask._mask; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { _mask = mask }; }
	}
}
