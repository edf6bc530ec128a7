/*
 * Callback that takes a Bezier curve node and returns prevNodeObj and nextNodeObj through out
 * parameters.
 */
namespace TelmeLor.Tools.Complementary
{
    public delegate void GetNodeObjDelegate(BezierCurveNode3DEditorData nodeObj, out BezierCurveNode3DEditorData prevNodeObj, out BezierCurveNode3DEditorData nextNodeObj);
};
