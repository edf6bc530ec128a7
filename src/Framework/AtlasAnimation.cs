using System;
using System.Collections.Generic;

namespace JalveZo
{
	/// <summary>
	/// One named run of atlas frames, selectedStartFrame to selectedEndFrame inclusive, that
	/// PackableAnimatedTexture plays at fps. The fields after endDelay are its playing state.
	/// </summary>
	[Serializable]
	public class AtlasAnimation
	{
		public string name;
		public float fps;
		public int selectedStartFrame;
		public int selectedEndFrame;
		public bool loop;
		public bool playOnStart;
		public bool addRandomDelayAtEnd;
		public float endDelay;

		[NonSerialized]
		public float timePerFrame;
		[NonSerialized]
		public int currentFrame;
		[NonSerialized]
		public bool isPlaying;
		[NonSerialized]
		public Dictionary<int, Action> frameCallbackDict;
	}
}
