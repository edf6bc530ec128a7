/*
 * Holds one interpolated position on a broken line; Clone copies it into a new point.
 */
using UnityEngine;
using System;
namespace TelmeLor.Framework
{
public class BrokenLinePoint2D : ICloneable
{
	public Vector2	position;
	public BrokenLinePoint2D()
	{
	}
	
	//
	//	utility
	//
	public object	Clone()
	{
		BrokenLinePoint2D	newPoint		=	new BrokenLinePoint2D();
		newPoint.position		=	position;
		return	newPoint;
	}
}
}
