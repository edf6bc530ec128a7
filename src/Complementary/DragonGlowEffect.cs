/*
 * Selective glow that runs only while glowFactor is above zero.
 */
using UnityEngine;

namespace TelmeLor.Complementary
{
	[ExecuteInEditMode]
	public class DragonGlowEffect : SelectiveGlowEffect {
		protected override void Update()
		{
			isGlowActive = glowFactor > 0;
		}
	}
}
