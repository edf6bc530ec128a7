/*
 * Holds one asset bundle entry: a name, a path, extra text and an override flag. It can copy
 * itself, compare field by field, and round-trip through a JSON object whose keys match the field
 * names.
 */
using System;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class AssetBundleInfo:ICloneable
	{
		public bool isOverride;
		public string name = string.Empty;
		public string path = string.Empty;
		public string extraInfo = string.Empty;

		public AssetBundleInfo()
		{
		}
		
		/// <summary>
		/// Copies each field into a new instance; the fields are strings or a bool, so the copy
		/// shares no mutable state with the original.
		/// </summary>
		public object Clone()
		{
			AssetBundleInfo newInfo = new AssetBundleInfo();
			newInfo.name = this.name;
			newInfo.path = this.path;
			newInfo.extraInfo = this.extraInfo;
			newInfo.isOverride = this.isOverride;
			return newInfo;
		}
		
		public JSONNode DataToJson()
		{
			JSONClass jsonNode = new JSONClass();
			jsonNode["name"] = name;
			jsonNode["path"] = path;
			jsonNode["extraInfo"] = extraInfo;
			jsonNode["isOverride"].AsBool = isOverride;
			return jsonNode;
		}
		
		public void JsonToData(JSONNode json)
		{
			this.name = json["name"].Value;
			this.path = json["path"].Value;
			this.extraInfo = json["extraInfo"].Value;
			this.isOverride = json["isOverride"].AsBool;
		}
		
		public bool Equals(AssetBundleInfo other)
		{
			return (name == other.name && path == other.path && extraInfo == other.extraInfo && isOverride == other.isOverride );
		}
	}

}
