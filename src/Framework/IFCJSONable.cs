/*
 * Pairs DataToJson, which returns a JSONNode, with JsonToData, which takes one in.
 */
namespace TelmeLor.Framework
{
	/// <summary>
	/// JSONとの相互変換を行うクラスのインターフェースです。
	/// </summary>
	public interface IFCJSONable
	{
		JSONNode DataToJson();
		void JsonToData(JSONNode json);
	}
}
