/*
 * Holds a serializable tunnel layout as a tree: a TunnelLayer owns TunnelList entries plus start
 * and end pieces, and each TunnelList owns TunnelPrefabData entries. Every level offers Clone and
 * a JSON round trip, where DataToJsonNode writes keys that the matching static JsonNodeToData
 * reads back, handling child nodes by calling the child type's own methods. TunnelPrefabData also
 * resolves its GameObject, either by building an asset path from a resource ID and a chapter
 * folder or from an asset bundle through ResourceManager, in which case the prefab reference stays
 * null until a load sets it.
 */
namespace TelmeLor.Complementary
{
	using System.Collections.Generic;
	using UnityEngine;
	using TelmeLor;
	using TelmeLor.Framework;

	/// <summary>
	/// Top of the layout tree; the constructor gives every field a non-null default, so a new layer
	/// can be serialized at once.
	/// </summary>
	[System.Serializable()]
	public class TunnelLayer : System.ICloneable
	{
		public TunnelLayer()
		{
			AllLists = new List<TunnelList>();
			IsSequential = false;
			SecondsToRepeatFor = 0;
			EndPrefab = new TunnelPrefabData();
			StartPrefab = new TunnelPrefabData();
			LimitedLoop = false;
		}

		public TunnelPrefabData StartPrefab;
		public List<TunnelList> AllLists;

		public bool IsSequential;

		public float SecondsToRepeatFor;

		public bool LimitedLoop;

		public TunnelPrefabData EndPrefab;

		/// <summary>
		/// Deep-copies each list via TunnelList.Clone, but StartPrefab and EndPrefab are assigned
		/// by reference, so the clone and the original share those two objects and edits to one
		/// show in the other.
		/// </summary>
		public object Clone()
		{
			TunnelLayer result = new TunnelLayer();
			result.AllLists = new List<TunnelList>();
			for (int i = 0; i < AllLists.Count; i++)
			{
				result.AllLists.Add(AllLists[i].Clone() as TunnelList);
			}

			result.IsSequential = IsSequential;
			result.SecondsToRepeatFor = SecondsToRepeatFor;
			result.LimitedLoop = LimitedLoop;
			result.StartPrefab = StartPrefab;
			result.EndPrefab = EndPrefab;

			return result;
		}

		/// <summary>
		/// Writes AllLists as an array of nested list nodes and the start and end pieces as nested
		/// prefab nodes; the key names must match those read in JsonNodeToData.
		/// </summary>
		public TelmeLor.Framework.JSONNode DataToJsonNode()
		{
			TelmeLor.Framework.JSONClass jsonClass = new TelmeLor.Framework.JSONClass();

			TelmeLor.Framework.JSONArray jsonArray = new TelmeLor.Framework.JSONArray();

			for (int i = 0; i < AllLists.Count; i++)
			{
				jsonArray.Add(AllLists[i].DataToJsonNode());
			}

			jsonClass["AllLists"] = jsonArray.AsArray;

			jsonClass["IsSequential"].AsBool = IsSequential;

			jsonClass["LimitedLoop"].AsBool = LimitedLoop;

			jsonClass["SecondsToRepeatFor"].AsFloat = SecondsToRepeatFor;

			jsonClass["StartPrefab"] = StartPrefab.DataToJsonNode();

			jsonClass["EndPrefab"] = EndPrefab.DataToJsonNode();

			return jsonClass;
		}

		/// <summary>
		/// Rebuilds a layer from a node written by DataToJsonNode; lists are parsed in array order,
		/// so their order survives the round trip.
		/// </summary>
		public static TunnelLayer JsonNodeToData(TelmeLor.Framework.JSONNode json)
		{
			TunnelLayer data = new TunnelLayer();

			data.AllLists = new List<TunnelList>();

			for (int i = 0; i < json["AllLists"].Count; i++)
			{
				data.AllLists.Add(TunnelList.JsonNodeToData(json["AllLists"][i]));
			}

			data.IsSequential = json["IsSequential"].AsBool;

			data.SecondsToRepeatFor = json["SecondsToRepeatFor"].AsFloat;

			data.LimitedLoop = json["LimitedLoop"].AsBool;

			// When the node for StartPrefab or EndPrefab compares equal to null, a default
			// TunnelPrefabData is used instead, so this method never leaves either field null.
			data.StartPrefab = json["StartPrefab"] != null ? TunnelPrefabData.JsonNodeToData(json["StartPrefab"]) : new TunnelPrefabData();

			data.EndPrefab = json["EndPrefab"] != null ? TunnelPrefabData.JsonNodeToData(json["EndPrefab"]) : new TunnelPrefabData();

			return data;
		}
	}

	[System.Serializable()]
	public class TunnelList : System.ICloneable
	{
		public TunnelList()
		{
			AllPrefabs = new List<TunnelPrefabData>();
			Loopable = false;
			LoopNumber = 0;
			RandomLoop = false;
		}

		public List<TunnelPrefabData> AllPrefabs;

		public bool Loopable;

		public int LoopNumber;

		public bool RandomLoop;

		/// <summary>
		/// Null entries are dropped rather than copied, so the clone can be shorter: a list of [a,
		/// null, b] clones to [a', b'], and indexes after the null shift down by one.
		/// </summary>
		public object Clone()
		{
			TunnelList result = new TunnelList();

			result.AllPrefabs = new List<TunnelPrefabData>();
			for (int i = 0; i < AllPrefabs.Count; i++)
			{
				if (AllPrefabs[i] != null)
				{
					result.AllPrefabs.Add(AllPrefabs[i].Clone() as TunnelPrefabData);
				}
			}

			result.Loopable = Loopable;
			result.LoopNumber = LoopNumber;
			result.RandomLoop = RandomLoop;

			return result;
		}

		public TelmeLor.Framework.JSONNode DataToJsonNode()
		{
			TelmeLor.Framework.JSONClass jsonClass = new TelmeLor.Framework.JSONClass();

			TelmeLor.Framework.JSONArray jsonArray = new TelmeLor.Framework.JSONArray();

			for (int i = 0; i < AllPrefabs.Count; i++)
			{
				jsonArray.Add(AllPrefabs[i].DataToJsonNode());
			}

			jsonClass["AllPrefabs"] = jsonArray.AsArray;

			jsonClass["Loopable"].AsBool = Loopable;

			jsonClass["LoopNumber"].AsInt = LoopNumber;

			jsonClass["RandomLoop"].AsBool = RandomLoop;

			return jsonClass;
		}

		public static TunnelList JsonNodeToData(TelmeLor.Framework.JSONNode json)
		{
			TunnelList data = new TunnelList();

			data.AllPrefabs = new List<TunnelPrefabData>();

			for (int i = 0; i < json["AllPrefabs"].Count; i++)
			{
				TunnelPrefabData prefabData = new TunnelPrefabData();
				prefabData = TunnelPrefabData.JsonNodeToData(json["AllPrefabs"][i]);
				data.AllPrefabs.Add(prefabData);
			}

			data.Loopable = json["Loopable"].AsBool;

			data.LoopNumber = json["LoopNumber"].AsInt;

			data.RandomLoop = json["RandomLoop"].AsBool;

			return data;
		}
	}

	[System.Serializable()]
	public class TunnelPrefabData : System.ICloneable
	{
		/// <summary>
		/// Empty strings rather than null for loadID and path let serialization and the loadID
		/// check in LoadPrefab work on a new instance.
		/// </summary>
		public TunnelPrefabData()
		{
			prefab = null;
			rotation = 0;
			triggerDistance = 0;
			OffsetDistance = 0;
			loadID = string.Empty;
			initialRotation = 0;
			path = string.Empty;
			localOffset = Vector2.zero;
		}

		/// <summary>
		/// loadID is taken from the prefab's name when a prefab is loaded, and from the loadID
		/// field otherwise.
		/// </summary>
		public TelmeLor.Framework.JSONNode DataToJsonNode()
		{
			TelmeLor.Framework.JSONClass jsonClass = new TelmeLor.Framework.JSONClass();

			jsonClass["rotation"].AsFloat = this.rotation;

			jsonClass["triggerDistance"].AsFloat = this.triggerDistance;

			// Stored under the lowercase key offsetDistance, which JsonNodeToData reads back into
			// OffsetDistance.
			jsonClass["offsetDistance"].AsFloat = this.OffsetDistance;

			// When prefab is null and loadID is empty, the loadID key is not written at all.
			if (this.prefab != null)
				jsonClass["loadID"] = this.prefab.name;
			else if (!string.IsNullOrEmpty(this.loadID))
				jsonClass["loadID"] = this.loadID;

			jsonClass["initialRotation"].AsFloat = this.initialRotation;

			jsonClass["path"] = this.path;

			// Written as a nested object with x and y members, read back component by component in
			// JsonNodeToData.
			TelmeLor.Framework.JSONNode vectorJsonNode = new TelmeLor.Framework.JSONClass();
			vectorJsonNode["x"].AsFloat = this.localOffset.x;
			vectorJsonNode["y"].AsFloat = this.localOffset.y;
			jsonClass["localOffset"] = vectorJsonNode;

			return jsonClass;
		}

		/// <summary>
		/// Restores loadID, path and the placement values but not the prefab reference, so a
		/// GameObject is only available after LoadPrefab or LoadPrefabAsync sets it.
		/// </summary>
		public static TunnelPrefabData JsonNodeToData(TelmeLor.Framework.JSONNode json)
		{
			TunnelPrefabData data = new TunnelPrefabData();

			data.loadID = json["loadID"].Value;

			data.path = json["path"].Value;

			data.OffsetDistance = json["offsetDistance"].AsFloat;

			data.triggerDistance = json["triggerDistance"].AsFloat;

			data.rotation = json["rotation"].AsFloat;

			data.initialRotation = json["initialRotation"].AsFloat;

			data.localOffset = new Vector2
			(
				json["localOffset"]["x"].AsFloat,
				json["localOffset"]["y"].AsFloat
			);
			return data;
		}

		/// <summary>
		/// Copies every field; the prefab is a shared reference, while localOffset, being a Vector2
		/// struct, is copied by value.
		/// </summary>
		public object Clone()
		{
			return new TunnelPrefabData
			{
				prefab = this.prefab,
				loadID = this.loadID,
				rotation = this.rotation,
				initialRotation = this.initialRotation,
				OffsetDistance = this.OffsetDistance,
				triggerDistance = this.triggerDistance,
				path = this.path,
				localOffset = this.localOffset
			};
		}

		/// <summary>
		/// Sets Loading Path for the platform
		/// </summary>
		/// <param name="resourceID">Resource I.</param>
		public static GameObject GetPrefabPerPlatform(string resourceID)
		{
			// Builds the path from the resource ID alone: resourceID "Gate" loads
			// Assets/Prefabs/TunnelToolPrefabs/Tunnel/Gate.prefab, and the as cast yields null
			// when the loaded asset is not a GameObject.
			GameObject returnValue = null;
			string bundleName = string.Empty;
			if (bundleName == string.Empty)
			{
				// if there is no bundle name, assume it is PC build (normal mode)
				returnValue = UnityEngine.Resources.LoadAssetAtPath
					("Assets/Prefabs/TunnelToolPrefabs/Tunnel/" + resourceID + ".prefab",
						typeof(GameObject)) as GameObject;
				return returnValue;
			}
			else
			{
				returnValue = UnityEngine.Resources.LoadAssetAtPath
					("Assets/OptimizedTunnelPrefab/Mobile/Prefabs" + resourceID + ".prefab",
						typeof(GameObject)) as GameObject;
				return returnValue;
			}
		}

		public static GameObject GetPrefabPerPlatform(string resourceID, string dataPath)
		{
			GameObject returnValue = null;
			// getTranslation decides the branch: an unlisted folder name yields an empty string
			// and the tool path, a listed one its mobile folder name.
			string bundleName = getTranslation(dataPath);
			// For an unmapped dataPath "Foo" and resourceID "Gate" this loads
			// Assets/Prefabs/TunnelToolPrefabs/Tunnel/Foo/Gate.prefab.
			if (bundleName == string.Empty)
			{
				// if there is no bundle name, assume it is PC build (normal mode)
				returnValue = UnityEngine.Resources.LoadAssetAtPath
					("Assets/Prefabs/TunnelToolPrefabs/Tunnel/" + dataPath + @"/" + resourceID + ".prefab",
						typeof(UnityEngine.GameObject)) as UnityEngine.GameObject;
				return returnValue;
			}
			else
			{
				// For dataPath "Chapter4_Canyon" and resourceID "Gate" this loads
				// Assets/OptimizedTunnelPrefab/Mobile/Prefabs/Chapter 4/Gate.prefab.
				returnValue = UnityEngine.Resources.LoadAssetAtPath
					("Assets/OptimizedTunnelPrefab/Mobile/Prefabs/" + bundleName + @"/" +
						resourceID + ".prefab", typeof(UnityEngine.GameObject)) as UnityEngine.GameObject;
				return returnValue;
			}
		}

		/// <summary>
		/// Transalate the path that saved in data to build the prefab ID
		/// </summary>
		/// <param name="pathName">Path name.</param>
		private static string getTranslation(string pathName)
		{
			// Matching is exact and case-sensitive; any name not listed, including null, falls to
			// default and leaves the empty string.
			string returnValue = string.Empty;
			switch (pathName)
			{
				case "Chapter1_Dark v3":
					returnValue = "Chapter 1";
					break;
				case "Chapter2_City v2":
					returnValue = "Chapter 2";
					break;
				case "Chapter3_Ice v2":
					returnValue = "Chapter 3";
					break;
				case "Chapter4_Canyon":
					returnValue = "Chapter 4";
					break;
				case "Chapter5_volcano v2":
					returnValue = "Chapter 5";
					break;
				case "Chapter6_Hillside v3":
					returnValue = "Chapter 6";
					break;
				case "Chapter7_Sunrise v3":
					returnValue = "Chapter 7";
					break;
				case "Chapter8_Cloud v2":
					returnValue = "Chapter 8";
					break;
				case "Chapter9_Light v2":
					returnValue = "Chapter 9";
					break;
				case "Chapter_Challenge_earth":
					returnValue = "Earth";
					break;
				case "Chapter_Challenge_fire":
					returnValue = "Fire";
					break;
				case "Chapter_Challenge_water":
					returnValue = "Water";
					break;
				case "Chapter_Challenge_wood":
					returnValue = "Wood";
					break;
				case "Chapter_Challenge_metal":
					returnValue = "Metal";
					break;
				case "Tutorial":
					returnValue = "Tutorial";
					break;
				default:
					break;
			}
			return returnValue;

		}

		void LoadPrefabResources()
		{
		}

		/// <summary>
		/// Load Tunnel Prefab
		/// </summary>
		/// <param name="bundleName">Bundle name.</param>
		public void LoadPrefab(string bundleName)
		{
			// Without asset bundles the method returns before touching prefab, so prefab keeps
			// whatever value it had.
			if (!SingletonMonoBase<ResourceManager>.Instance.useAssetBundle)
			{
				LoadPrefabResources();
				return;
			}

			// A null or empty loadID skips the bundle load and leaves prefab unchanged; otherwise
			// the bundle lookup result replaces it.
			if (loadID != null && loadID != string.Empty)
			{
				prefab = SingletonMonoBase<ResourceManager>.Instance.LoadResourceFromBundle(bundleName, loadID);
			}
		}

		/// <summary>
		/// Load Tunnel Prefab
		/// </summary>
		/// <param name="holder">Request holder.</param>
		public void LoadPrefabAsync(FCRequestHolder holder)
		{
			// Same asset-bundle gate as LoadPrefab, and a null holder also leaves prefab
			// untouched; this method never sets prefab itself, which changes only when UpdateRef
			// is called with the loaded object.
			if (!SingletonMonoBase<ResourceManager>.Instance.useAssetBundle)
			{
				LoadPrefabResources();
				return;
			}

			if (holder == null)
			{
				return;
			}

			// Requests asset load
			holder.DoRequest(loadID, typeof(UnityEngine.GameObject), UpdateRef);
		}

		/// <summary>
		/// Updates the reference to the game object so pools can be created and maintained
		/// </summary>
		private void UpdateRef(UnityEngine.Object objRef)
		{
			// A null argument or an object that is not a GameObject sets prefab to null, and then
			// no pool is created.
			prefab = objRef as UnityEngine.GameObject;

			// Create a pool for each tunnel prefab with an additional 1 instance for life cycle execution.
			if (prefab != null)
				RecycleManager.CreatePool(prefab, 1, true, 0);
		}

		public void UnloadPrefab()
		{

		}

		/// <summary>
		/// Tunnel Prefab
		/// </summary>
		public GameObject prefab;

		public string path;

		/// <summary>
		/// Resource Load ID for Asset Bundle Builder
		/// </summary>
		public string loadID;

		/// <summary>
		/// Rotation
		/// </summary>
		public float rotation;

		/// <summary>
		/// If this tunnel prefab is left with more than the trigger distance, spawn a new tunnel.
		/// </summary>
		public float triggerDistance;

		/// <summary>
		/// Offset the next tunnel prefab by x distance
		/// </summary>
		public float OffsetDistance;

		/// <summary>
		/// INITIAL ROTATION, WHEN REACHES ZERO SECONDS, CHANGE ITS ROTATION
		/// </summary>
		public float initialRotation;

		public Vector2 localOffset;
	}
}
