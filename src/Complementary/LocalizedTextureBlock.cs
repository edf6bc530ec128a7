/*
 * Serializable pair of a language and its texture.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	[System.Serializable]
	public class LocalizedTextureBlock
	{
		public LanguageOption language;
		public Texture2D tex;
	}
}
