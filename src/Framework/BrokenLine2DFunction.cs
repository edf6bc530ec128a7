/*
 * Uses a broken line as a piecewise-linear function of x: Sort orders nodes by x, ties by y, and
 * Evaluate interpolates y between neighbouring nodes, holding end values outside the range, so it
 * expects sorted nodes.
 */
using UnityEngine;
using System;
using LitJson;
namespace TelmeLor.Framework
{
public class BrokenLine2DFunction : BrokenLine2D
{
	public BrokenLine2DFunction() : base()
	{
	}
	
	//
	//	Utility
	//
	
	public override object	Clone()
	{
		BrokenLine2DFunction	newFunction		=	new BrokenLine2DFunction();
		// Copy takes the base clone's nodes, so the result keeps this subclass type with cloned
		// nodes.
		newFunction.Copy(base.Clone() as BrokenLine2D);
		
		return newFunction;
	}

	public void	Sort()
	{
		nodes.Sort
		(
			delegate(BrokenLineNode2D x, BrokenLineNode2D y)
			{
				// x < y
				// x == y
				// x > y
				if(x.position.x == y.position.x)
				{
					return	x.position.y.CompareTo(y.position.y);
				}
				else
				{
					return	x.position.x.CompareTo(y.position.x);
				}
			}
		);
	}

	public float	Evaluate(float x)
	{
		if(nodes == null || nodes.count == 0) return 0f;
		if(x < nodes.buffer[0].position.x)	return	nodes.buffer[0].position.y;
		if(x >= nodes.buffer[nodes.count-1].position.x)	return	nodes.buffer[nodes.count-1].position.y;

		for(int i=0;i<nodes.count-1;i++)
		{
			if(x >= nodes.buffer[i+1].position.x)	continue;
			// For nodes (0,0) and (2,4), x = 1 gives ratio 0.5 and y = 2.
			return Mathf.Lerp(nodes.buffer[i].position.y,nodes.buffer[i+1].position.y,(x-nodes.buffer[i].position.x)/(nodes.buffer[i+1].position.x-nodes.buffer[i].position.x));
		}

		return 0;
	}
}
}
