using UnityEngine;
using System;
using System.Collections.Generic;

namespace JalveZo
{
	/// <summary>
	/// A named list of frames in one texture; PackableWidgetQuadAtlas shows one frame at a time.
	/// </summary>
	[Serializable]
	public class Atlas
	{
		public string name;
		public List<AtlasFrame> frames;
	}

	/// <summary>
	/// The frame's area of the texture in uv space: position plus size.
	/// </summary>
	[Serializable]
	public class AtlasFrame
	{
		public Rect uvRect;
	}
}
