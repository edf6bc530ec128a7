/*
 * Value struct of spiral parameters: arm and part counts, spacing, offset, turn speed, fade and
 * size.
 */
using UnityEngine;

public struct SpiralSettings
{
	public int numArms;
	public int numPPA;
	public float partSep;
	public float turnDist;
	public float vertDist;
	public float originOffset;
	public float turnSpeed;
	public float fade;
	public float size;
}
