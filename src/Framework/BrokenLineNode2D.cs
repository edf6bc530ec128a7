using UnityEngine;
using System;
using LitJson;

namespace TelmeLor.Framework
{
/// <summary>
/// Tangent and lineLengthToNext are cached from the next node and are set only by OnChangeNext.
/// </summary>
public class BrokenLineNode2D : IFCJSONable, ICloneable
{
	/// <summary>
	/// The position.
	/// </summary>
	public Vector2	position;

	/// <summary>
	/// The tangent.
	/// </summary>
	public Vector2  tangent;

	/// <summary>
	/// The length of the line to next.
	/// </summary>
	public float    lineLengthToNext;

	/// <summary>
	/// Whether this node is auto destructed, default is false.
	/// </summary>
	public bool     isAutoDestruct;

	/// <summary>
	/// Initializes a new instance of the <see cref="BrokenLineNode2D"/> class.
	/// </summary>
	public BrokenLineNode2D() : base()
	{
	}

	/// <summary>
	/// Handling when changing next node to a target.
	/// </summary>
	/// <param name="nextNode">Next node.</param>
	public void OnChangeNext(BrokenLineNode2D nextNode)
	{
		// Update tangent direction first
		tangent					=	(nextNode.position - position).normalized;
		// Update distance with new tangent direction
		lineLengthToNext		=	Vector2.Distance(position,nextNode.position);
	}

	/// <summary>
	/// Handling when changing prev node to a target.
	/// </summary>
	/// <param name="prevNode">Previous node.</param>
	public void OnChangePrev(BrokenLineNode2D prevNode)
	{
	}
		
	//
	//	utility
	//

	public object	Clone()
	{
		// isAutoDestruct is not copied, so clones default to false.
		BrokenLineNode2D	newLineNode		=	new BrokenLineNode2D();
		newLineNode.position	=	position;
		newLineNode.tangent		=	tangent;
		newLineNode.lineLengthToNext		=	lineLengthToNext;
		return	newLineNode;
	}
	
	/// <summary>
	/// isAutoDestruct is not saved either.
	/// </summary>
	public JSONNode		DataToJson()
	{
		JSONClass jsonClass		=	new JSONClass();
		jsonClass["position"]	=	position.DataToJson();
		jsonClass["tangent"]	=	tangent.DataToJson();
		jsonClass["lineLengthToNext"].AsFloat	=	lineLengthToNext;
		return jsonClass;
	}
	
	public void		JsonToData(JSONNode json)
	{
		position				=	position.JsonToData(json["position"]);
		tangent					=	tangent.JsonToData(json["tangent"]);
		lineLengthToNext		=	json["lineLengthToNext"].AsFloat;
	}

	public bool		Equals(BrokenLineNode2D other)
	{
		if(other == null)	return false;

		// Tangent and isAutoDestruct are ignored by equality. Vector2 == compares approximately.
		return	(position == other.position) && (lineLengthToNext == other.lineLengthToNext);
	}
}
}
