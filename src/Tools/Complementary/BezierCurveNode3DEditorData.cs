using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Tools.Complementary
{
	/// <summary>
	/// The editor object of one BezierCurveNode3D, as BrokenLineNode2DEditorData is for a 2D node.
	/// </summary>
	[ExecuteInEditMode]
	public class BezierCurveNode3DEditorData : MonoBehaviourBase
	{
		public BezierCurveNode3D nodeData;
	}
}
