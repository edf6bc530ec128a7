/*
 * Holds the full description of a tunnel level: prefab slots for lights, particles, sky box, open
 * space and vignette; layer lists for the story, outer, loopable and dragon sections; nested lists
 * of loopable tunnel prefabs; camera settings; three fog presets; and post-effect values. The
 * constructor gives most reference members an empty object or list, and Clone rebuilds the lists
 * and clones each prefab, layer and fog object, so a copy shares no nested data. TunnelDataStorage
 * writes one tunnel to a JSON object and reads it back, checking many optional keys for null so
 * that data without them still loads with defaults. TunnelFogData has its own Clone and JSON
 * conversion, which the tunnel methods call.
 */
using TelmeLor.Framework;
using System.Collections.Generic;
using UnityEngine;

namespace TelmeLor.Complementary
{

	/// <summary>
	/// Tunnel's data.
	/// </summary>
	public class TunnelDataNew : GameDataBase
	{
		/// <summary>
		/// These numbers are what the storage writes under "DragonSectionType" and what its switch
		/// matches when reading, so they must stay 0 and 1.
		/// </summary>
		public enum DragonSectionType
		{
			OpenSpace = 0,
			Tunnel = 1
		}

		/// <summary>
		/// The global Lights
		/// </summary>
		public TunnelPrefabData GeneralLights;
		/// <summary>
		/// The cookie lights.
		/// </summary>
		public TunnelPrefabData CookieLights;
		/// <summary>
		/// The environmental particles.
		/// </summary>
		public TunnelPrefabData GeneralParticles;
		public TunnelPrefabData SkyBoxPrefab;

		public TunnelPrefabData OpenSpaceStub;

		public TunnelPrefabData OpenSpace;
        public List<TunnelLayer> DragonLayers;

		public List<TunnelLayer> StoryLayers;
		public List<TunnelPrefabData> storyPrefabs;

		public TunnelPrefabData TunnelVignette;

		/// <summary>
		/// The start loopable tunnel.
		/// </summary>
		public TunnelPrefabData StartLoopableTunnel;
		/// <summary>
		/// The end loopable tunnel.
		/// </summary>
		public TunnelPrefabData EndLoopableTunnel;

		public List<TunnelLayer> OuterLayers;

		public List<TunnelLayer> LoopableLayers;
		/// <summary>
		/// Each inner list is one group of prefab data, and the storage writes the whole structure
		/// as an array of arrays under "loopableTunnelList".
		/// </summary>
		public List<List<TunnelPrefabData>> LoopableTunnelList;

		/// <summary>
		/// The start position.
		/// </summary>
		public Vector3 StartPosition;

		public string Path;

		/// <summary>
		/// The preview number, used to store striped tunnel preview number.
		/// </summary>
		public int PreviewNumber;

		/// <summary>
		/// The camera values start at 0 in the constructor and are copied as plain numbers by
		/// Clone.
		/// </summary>
		public float CameraFOV;
		public float CameraNearPlane;
		public float CameraFarPlane;
		public Color CameraBackgroundColor;
		public bool useGameplayTriggers;
		public bool useFogTriggers;
		public bool initialOpenSpaceRender;
		/// <summary>
		/// When read from JSON, a missing CameraFadeDistance becomes 100, not the constructor's 0.
		/// </summary>
		public float CameraFadeDistance;

		/// <summary>
		/// Three separate fog presets, one each for the story, loopable and dragon sections, each
		/// cloned and serialised through TunnelFogData.
		/// </summary>
		public TunnelFogData StoryTunnelFog;
		public TunnelFogData LoopableTunnelFog;
		public TunnelFogData DragonTunnelFog;


		public float BloomIntensity;
		public float BloomThreshold;
		public float BlurSize;
		public int BlurIterations;
		public bool EnableVignette;
		public string VignetteTextureID;
		public float GeneralMotionBlurIntensity;
		public float StarModeMotionBlurIntensity;
		public float VignetteIntensity;
		/// <summary>
		/// Starts as Tunnel, and the reader keeps that value when the stored number is missing or
		/// is neither 0 nor 1.
		/// </summary>
		public TunnelDataNew.DragonSectionType TypeOfDragon;




		/// <summary>
		/// Sets defaults so that a new instance has no null list or prefab slot except the start
		/// and end loopable tunnels. JsonNodeToData depends on this, because it adds to these lists
		/// without creating them.
		/// </summary>
		public TunnelDataNew()
		{
			//	defaultValue Setting
			name = "New Tunnel";

			StoryLayers = new List<TunnelLayer> ();
			storyPrefabs = new List<TunnelPrefabData>();

			// These two stay null until they are set, and both Clone and DataToJsonNode check for
			// null before using them.
			StartLoopableTunnel = null;
			EndLoopableTunnel = null;
			LoopableTunnelList = new List<List<TunnelPrefabData>>();

			PreviewNumber = 0;

			StartPosition = Vector3.zero;

			OuterLayers = new List<TunnelLayer> ();

			LoopableLayers = new List<TunnelLayer> ();


			Path = string.Empty;


			CameraFOV = 0f;
			CameraNearPlane = 0f;
			CameraFarPlane = 0f;
			CameraFadeDistance = 0f;

			TypeOfDragon = DragonSectionType.Tunnel;
			DragonLayers = new List<TunnelLayer> ();
			OpenSpace =new TunnelPrefabData();
			GeneralLights = new TunnelPrefabData();
			CameraBackgroundColor = Color.black;

			CookieLights = new TunnelPrefabData();

			GeneralParticles = new TunnelPrefabData();

			TunnelVignette = new TunnelPrefabData();

			StoryTunnelFog = new TunnelFogData();
			LoopableTunnelFog = new TunnelFogData();
			DragonTunnelFog = new TunnelFogData();
			BloomIntensity = 0f;
			BloomThreshold = 0f;
			// The blur values start at 0.25 and 1 iteration, while the other post-effect values
			// start at 0.
			BlurSize = 0.25f;
			BlurIterations = 1;
			EnableVignette = false;
			VignetteTextureID = string.Empty;
			GeneralMotionBlurIntensity = 0f;
			StarModeMotionBlurIntensity = 0f;
			VignetteIntensity = 0f;

			useGameplayTriggers = false;
			useFogTriggers = false;
			SkyBoxPrefab = new TunnelPrefabData ();

			OpenSpaceStub = new TunnelPrefabData();

			initialOpenSpaceRender = false;
		}

		/// <summary>
		/// Clone.
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			// The constructor has already made empty lists, but each one is replaced below by a
			// new list filled with clones of the source's entries.
			TunnelDataNew data = new TunnelDataNew();
			data.name = name;
			data.storyPrefabs = new List<TunnelPrefabData> ();
			for (int i = 0; i < storyPrefabs.Count; i++) {
				data.storyPrefabs.Add(storyPrefabs[i].Clone() as TunnelPrefabData);
			}

			data.StoryLayers = new List<TunnelLayer> ();
			for (int i = 0; i < StoryLayers.Count; i++) {
				data.StoryLayers.Add (StoryLayers [i].Clone () as TunnelLayer);
			}

			// A null start or end tunnel stays null in the copy; any other value is cloned.
			data.StartLoopableTunnel = StartLoopableTunnel != null ? StartLoopableTunnel.Clone() as TunnelPrefabData : null;
			data.EndLoopableTunnel = EndLoopableTunnel != null ? EndLoopableTunnel.Clone() as TunnelPrefabData : null;
			data.LoopableTunnelList = new List<List<TunnelPrefabData>>();
			for (int i = 0; i < LoopableTunnelList.Count; i++) {
				data.LoopableTunnelList.Add (new List<TunnelPrefabData> ());
				for (int j = 0; j < LoopableTunnelList [i].Count; j++) {
					// Null inner entries are left out, so an inner list in the copy can be shorter
					// than its source, with the later entries moved to lower indices.
					if (LoopableTunnelList [i] [j] != null) {
						data.LoopableTunnelList [i].Add (LoopableTunnelList [i] [j].Clone () as TunnelPrefabData);
					}
				}
			}
			data.PreviewNumber = PreviewNumber;
			// Vector3 and Color are structs, so these assignments copy the values outright.
			data.StartPosition = StartPosition;

			data.OuterLayers = new List<TunnelLayer> ();
			for (int i = 0; i < OuterLayers.Count; i++) {
				data.OuterLayers.Add (OuterLayers [i].Clone () as TunnelLayer);
			}

			data.LoopableLayers = new List<TunnelLayer> ();
			for (int i = 0; i < LoopableLayers.Count; i++) {
				data.LoopableLayers.Add (LoopableLayers [i].Clone () as TunnelLayer);
			}
			data.Path = Path;

			data.CameraFOV = CameraFOV;
			data.CameraNearPlane = CameraNearPlane;
			data.CameraFarPlane = CameraFarPlane;
			data.CameraBackgroundColor = CameraBackgroundColor;
			data.CameraFadeDistance = CameraFadeDistance;


			data.DragonLayers = new List<TunnelLayer> ();
			for (int i = 0; i < DragonLayers.Count; i++) {
				data.DragonLayers.Add (DragonLayers [i].Clone () as TunnelLayer);
			}

			data.TypeOfDragon = TypeOfDragon;
			// These prefab and fog members are cloned, so the copy and the source can be edited
			// independently.
			data.OpenSpace =  OpenSpace.Clone() as TunnelPrefabData;

			// Unlike the start and end loopable tunnels, these members are cloned without a null
			// check, so each must be set. The constructor gives each one a fresh object.
			data.GeneralLights = GeneralLights.Clone() as TunnelPrefabData;
			data.CookieLights = CookieLights.Clone() as TunnelPrefabData;


			data.GeneralParticles = GeneralParticles.Clone() as TunnelPrefabData;

			data.StoryTunnelFog = StoryTunnelFog.Clone() as TunnelFogData;
			data.LoopableTunnelFog = LoopableTunnelFog.Clone() as TunnelFogData;
			data.DragonTunnelFog = DragonTunnelFog.Clone() as TunnelFogData;

			data.BloomIntensity = BloomIntensity;
			data.BloomThreshold = BloomThreshold;
			data.BlurIterations = BlurIterations;
			data.BlurSize = BlurSize;

			data.EnableVignette = EnableVignette;
			data.VignetteTextureID = VignetteTextureID;

			data.GeneralMotionBlurIntensity = GeneralMotionBlurIntensity;
			data.StarModeMotionBlurIntensity = StarModeMotionBlurIntensity;
			data.VignetteIntensity = VignetteIntensity;

			data.useGameplayTriggers = useGameplayTriggers;
			data.useFogTriggers = useFogTriggers;

			// The sky box, open-space stub and tunnel vignette are prefab slots too and are cloned
			// in the same way, not shared.
			data.SkyBoxPrefab = SkyBoxPrefab.Clone() as TunnelPrefabData;

			data.OpenSpaceStub = OpenSpaceStub.Clone() as TunnelPrefabData;

			data.initialOpenSpaceRender = initialOpenSpaceRender;
			
			data.TunnelVignette = TunnelVignette.Clone() as TunnelPrefabData;
			return data;
		}
	}

	/// <summary>
	/// tunnel data storage.
	/// </summary>
	public class TunnelDataStorage : GameDataDictionaryStorage<TunnelDataNew>
	{
		/// <summary>
		/// Supplies the JSON conversion of a single TunnelDataNew to the generic dictionary storage
		/// it derives from. dataName is passed unchanged to the base constructor.
		/// </summary>
		public TunnelDataStorage(string dataName) : base(dataName) { }

		/// <summary>
		/// Datas to json node.
		/// </summary>
		/// <returns>The to json node.</returns>
		/// <param name="data">Data.</param>
		public override JSONNode DataToJsonNode(TunnelDataNew data)
		{

			JSONClass json = new JSONClass();

			json["name"] = data.name;

			// The start position is written as an object with x, y and z keys, which
			// JsonNodeToData rebuilds into a Vector3, or into zero when the key is missing.
			JSONNode startPosition = new JSONClass();
			startPosition["x"].AsFloat = data.StartPosition.x;
			startPosition["y"].AsFloat = data.StartPosition.y;
			startPosition["z"].AsFloat = data.StartPosition.z;
			json["startPosition"] = startPosition;

			json ["generalLights"] = data.GeneralLights.DataToJsonNode ();
			json ["cookieLights"] = data.CookieLights.DataToJsonNode ();
			json ["generalParticles"] = data.GeneralParticles.DataToJsonNode ();

			JSONArray storyTunnelDataList = new JSONArray();

			// Story prefabs go into an array under "storyPrefabData" in list order, each converted
			// by TunnelPrefabData.DataToJsonNode.
			for (int i = 0; i < data.storyPrefabs.Count; i++) {
				JSONNode TunnelSectionDataJson = new JSONNode ();
				TunnelSectionDataJson = data.storyPrefabs [i].DataToJsonNode ();
				storyTunnelDataList.Add (TunnelSectionDataJson);
			}

			json ["storyPrefabData"] = storyTunnelDataList.AsArray;





			JSONArray TunnelLayerList = new JSONArray ();

			for (int i = 0; i < data.StoryLayers.Count; i++) {
				TunnelLayerList.Add (data.StoryLayers [i].DataToJsonNode ());
			}

			json ["StoryLayers"] = TunnelLayerList.AsArray;

			// The start and end loopable tunnels are written only when set. For a null member the
			// key is left out, and the reader then leaves that member null.
			JSONNode startTunnel = new JSONNode ();
			if (data.StartLoopableTunnel != null) {
				startTunnel = data.StartLoopableTunnel.DataToJsonNode ();
				json ["startLoopable"] = startTunnel;
			}

			JSONNode endTunnel = new JSONNode ();
			if (data.EndLoopableTunnel != null) {
				endTunnel = data.EndLoopableTunnel.DataToJsonNode ();
				json ["endLoopable"] = endTunnel;
			}
			json ["previewNumber"].AsInt = data.PreviewNumber;

			// Each inner list becomes its own array, giving an array of arrays. For example, two
			// groups of three prefabs and one prefab give [[a,b,c],[d]].
			JSONArray tunnelList = new JSONArray ();
			for (int i = 0; i < data.LoopableTunnelList.Count; i++) {
				JSONArray tackOfTunnelList = new JSONArray ();
				for (int j = 0; j < data.LoopableTunnelList [i].Count; j++) {
					tackOfTunnelList.Add (data.LoopableTunnelList [i] [j].DataToJsonNode ());
				}
				tunnelList.Add (tackOfTunnelList);
			}
			json ["loopableTunnelList"] = tunnelList.AsArray;

			JSONArray OuterLayerList = new JSONArray ();
			for (int i = 0; i < data.OuterLayers.Count; i++) {
				OuterLayerList.Add (data.OuterLayers [i].DataToJsonNode ());
			}

			json ["OuterLayers"] = OuterLayerList.AsArray;

			JSONArray LoopableTunnelLayerList = new JSONArray ();
			for (int i = 0; i < data.LoopableLayers.Count; i++) {
				LoopableTunnelLayerList.Add (data.LoopableLayers [i].DataToJsonNode ());
			}

			json ["LoopableLayers"] = LoopableTunnelLayerList.AsArray;

			json ["Path"] = data.Path;

			json ["CameraFOV"].AsFloat = data.CameraFOV;
			json ["CameraNearPlane"].AsFloat = data.CameraNearPlane;
			json ["CameraFarPlane"].AsFloat = data.CameraFarPlane;

			// The background colour is written as an object with r, g, b and a keys, which the
			// reader turns back into a Color, or into black when the key is missing.
			JSONNode cameraColor = new JSONClass();
			cameraColor["r"].AsFloat = data.CameraBackgroundColor.r;
			cameraColor["g"].AsFloat = data.CameraBackgroundColor.g;
			cameraColor["b"].AsFloat = data.CameraBackgroundColor.b;
			cameraColor["a"].AsFloat = data.CameraBackgroundColor.a;
			json["CameraColor"] = cameraColor;

			// The section type is stored as its enum number, 0 for OpenSpace or 1 for Tunnel.
			json ["DragonSectionType"].AsInt = (int)data.TypeOfDragon;
			JSONArray dragonLayerList = new JSONArray();

			for (int i = 0; i < data.DragonLayers.Count; i++) {
				dragonLayerList.Add(data.DragonLayers[i].DataToJsonNode());
			}

			json["DragonLayers"] = dragonLayerList.AsArray;


			// The key names differ from the field names: OpenSpace goes under "DragonOpenSpace"
			// and OpenSpaceStub under "DragonOpenSpaceStub". The reader uses the same keys, so
			// both places must change together.
			json ["DragonOpenSpace"] = data.OpenSpace.DataToJsonNode();
			json ["TunnelVignette"] = data.TunnelVignette.DataToJsonNode();
			json ["StoryTunnelFog"] = data.StoryTunnelFog.DataToJsonNode();
			json ["LoopableTunnelFog"] = data.LoopableTunnelFog.DataToJsonNode();
			json ["DragonTunnelFog"] = data.DragonTunnelFog.DataToJsonNode();

			json ["BloomIntensity"].AsFloat=data.BloomIntensity;
			json ["BloomThreshold"].AsFloat=data.BloomThreshold;
			json ["BlurSize"].AsFloat= data.BlurSize;
			json ["BlurIterations"].AsInt=data.BlurIterations;


			json ["GeneralMotionBlurIntensity"].AsFloat=data.GeneralMotionBlurIntensity;
			json ["StarModeMotionBlurIntensity"].AsFloat=data.StarModeMotionBlurIntensity;
			json ["VignetteIntensity"].AsFloat=data.VignetteIntensity;
		
			// These keys are singular ("UseGameplayTrigger", "UseFogTrigger") while the fields are
			// plural. The reader uses the same singular keys.
			json ["UseGameplayTrigger"].AsBool = data.useGameplayTriggers;
			json ["UseFogTrigger"].AsBool = data.useFogTriggers;

			json ["DragonOpenSpaceStub"] = data.OpenSpaceStub.DataToJsonNode();

			json ["SkyBox"] = data.SkyBoxPrefab.DataToJsonNode ();

			json["InitialOpenSpaceRender"].AsBool = data.initialOpenSpaceRender;

			// CameraFadeDistance is written last. When the reader finds it missing, it uses 100.
			json ["CameraFadeDistance"].AsFloat = data.CameraFadeDistance;

			return json;
		}

		/// <summary>
		/// Jsons the node to data.
		/// </summary>
		/// <returns>The node to data.</returns>
		/// <param name="json">Json.</param>
		public override TunnelDataNew JsonNodeToData(JSONNode json)
		{

			// Starts from a constructed instance, so the lists already exist and the constructor
			// defaults remain for every member that the checks below do not replace.
			TunnelDataNew data = new TunnelDataNew();

			data.name = json["name"].Value;

			// Optional objects are checked against null and replaced by defaults when missing: a
			// zero start position here, and empty prefab or fog objects in the lines that follow.
			data.StartPosition = json ["startPosition"] != null ? new Vector3(json ["startPosition"]["x"].AsFloat,json ["startPosition"]["y"].AsFloat,json ["startPosition"]["z"].AsFloat) : Vector3.zero;
			data.GeneralLights = json ["generalLights"] != null ? TunnelPrefabData.JsonNodeToData (json ["generalLights"]) : new TunnelPrefabData ();

			data.CookieLights = json ["cookieLights"] != null ? TunnelPrefabData.JsonNodeToData (json ["cookieLights"]) : new TunnelPrefabData ();

			data.GeneralParticles = json ["generalParticles"] != null? TunnelPrefabData.JsonNodeToData (json ["generalParticles"]) : new TunnelPrefabData ();

			// The bound re-reads "storyPrefabData" as an array on every pass, and the entries are
			// converted by TunnelPrefabData.JsonNodeToData in order.
			for (int i = 0; i < json["storyPrefabData"].AsArray.Count; i++) {
				TunnelPrefabData data1 = TunnelPrefabData.JsonNodeToData(json["storyPrefabData"][i]);
				data.storyPrefabs.Add(data1);
			}

			for (int i = 0; i < json["StoryLayers"].AsArray.Count; i++) {
				data.StoryLayers.Add (TunnelLayer.JsonNodeToData(json ["StoryLayers"] [i]));
			}

			// A missing "startLoopable" or "endLoopable" key leaves the member at the
			// constructor's null, which matches the writer leaving out null tunnels.
			if (json ["startLoopable"] != null) {
				data.StartLoopableTunnel =TunnelPrefabData.JsonNodeToData(json ["startLoopable"]);
			}

			if (json ["endLoopable"] != null) {
				data.EndLoopableTunnel = TunnelPrefabData.JsonNodeToData(json ["endLoopable"]);
			}

			data.PreviewNumber = json ["previewNumber"].AsInt;

			// Rebuilds the array of arrays by adding one new inner list for each outer element and
			// then filling it, so the group sizes and order match the JSON.
			for (int i = 0; i < json ["loopableTunnelList"].AsArray.Count; i++) {
				data.LoopableTunnelList.Add (new List<TunnelPrefabData>());
				for (int j = 0; j < json ["loopableTunnelList"] [i].AsArray.Count; j++) {
					data.LoopableTunnelList [i].Add(TunnelPrefabData.JsonNodeToData(json ["loopableTunnelList"] [i] [j]));
				}
			}

			for (int i = 0; i < json["OuterLayers"].Count; i++) {
				data.OuterLayers.Add (TunnelLayer.JsonNodeToData(json ["OuterLayers"] [i]));
			}

			for (int i = 0; i < json ["LoopableLayers"].Count; i++) {
				data.LoopableLayers.Add (TunnelLayer.JsonNodeToData(json ["LoopableLayers"] [i]));
			}

			data.Path =json ["Path"].Value;

			data.CameraFOV = json ["CameraFOV"].AsFloat;
			data.CameraNearPlane = json ["CameraNearPlane"].AsFloat;
			data.CameraFarPlane = json ["CameraFarPlane"].AsFloat;

			data.CameraBackgroundColor = json ["CameraColor"] != null ? new Color(json ["CameraColor"]["r"].AsFloat,json ["CameraColor"]["g"].AsFloat,json ["CameraColor"]["b"].AsFloat,json ["CameraColor"]["a"].AsFloat) : Color.black;
			// A missing key gives 100, while a stored 0 is kept as 0.
			data.CameraFadeDistance = json ["CameraFadeDistance"] != null ? json ["CameraFadeDistance"].AsFloat : 100f;

			// Only 0 and 1 are recognised. Any other number, or a missing key, leaves the
			// constructor default Tunnel.
			if (json ["DragonSectionType"] != null) {
				switch (json ["DragonSectionType"].AsInt) {
				case 0:
					data.TypeOfDragon = TunnelDataNew.DragonSectionType.OpenSpace;
					break;
				case 1:
					data.TypeOfDragon = TunnelDataNew.DragonSectionType.Tunnel;
					break;	
				}
			}

			for (int i = 0; i < json["DragonLayers"].Count; i++) {
				data.DragonLayers.Add (TunnelLayer.JsonNodeToData(json ["DragonLayers"] [i]));
			}

			// As with the objects above, a missing prefab or fog key gives a fresh empty object,
			// so these members are never left null after a successful read.
			data.OpenSpace = json ["DragonOpenSpace"] != null ? TunnelPrefabData.JsonNodeToData (json ["DragonOpenSpace"]) : new TunnelPrefabData();
			data.TunnelVignette  = json ["TunnelVignette"] != null ? TunnelPrefabData.JsonNodeToData (json ["TunnelVignette"]) : new TunnelPrefabData ();
			data.StoryTunnelFog = json ["StoryTunnelFog"] != null ? TunnelFogData.JsonNodeToData (json ["StoryTunnelFog"]) : new TunnelFogData ();
			data.LoopableTunnelFog = json ["LoopableTunnelFog"] != null ? TunnelFogData.JsonNodeToData (json ["LoopableTunnelFog"]) : new TunnelFogData ();
			data.DragonTunnelFog = json ["DragonTunnelFog"] != null ? TunnelFogData.JsonNodeToData (json ["DragonTunnelFog"]) : new TunnelFogData ();

			//	Post Effect Values
			data.BloomIntensity = json["BloomIntensity"].AsFloat;
			data.BloomThreshold =json["BloomThreshold"].AsFloat;
			// These values are read without a presence check, unlike CameraFadeDistance, so the
			// constructor defaults of 0.25 and 1 are always overwritten by whatever the conversion
			// returns.
			data.BlurSize = json["BlurSize"].AsFloat;
			data.BlurIterations = json["BlurIterations"].AsInt; 


			data.GeneralMotionBlurIntensity = json["GeneralMotionBlurIntensity"].AsFloat;
			data.StarModeMotionBlurIntensity = json["StarModeMotionBlurIntensity"].AsFloat;
			data.VignetteIntensity = json["VignetteIntensity"].AsFloat;

			// The singular key names match those used by DataToJsonNode.
			data.useGameplayTriggers = json ["UseGameplayTrigger"].AsBool;
			data.useFogTriggers = json["UseFogTrigger"].AsBool;


			data.OpenSpaceStub =json ["DragonOpenSpaceStub"] != null ? TunnelPrefabData.JsonNodeToData (json ["DragonOpenSpaceStub"]) : new TunnelPrefabData ();
			data.SkyBoxPrefab = json ["SkyBox"] != null ? TunnelPrefabData.JsonNodeToData (json ["SkyBox"]) : new TunnelPrefabData ();

			// This is read without a presence check and always overwrites the constructor's false.
			data.initialOpenSpaceRender = json["InitialOpenSpaceRender"].AsBool;
			return data;
		}


	}
	/// <summary>
	/// Fog settings for one tunnel section. Every field is a value type or enum, so copies made by
	/// Clone are fully independent.
	/// </summary>
	[System.Serializable]
	public class TunnelFogData : System.ICloneable
	{
		[SerializeField]
		public bool FogEnabled;
		[SerializeField]
		public Color FogColor;
		[SerializeField]
		public FogMode FMode;
		[SerializeField]
		public float FogDensity;
		[SerializeField]
		public float FogStart;
		[SerializeField]
		public float FogEnd;

		/// <summary>
		/// The defaults are fog switched off, transparent white, ExponentialSquared mode, density
		/// 0.01 and a range from 0 to 300. In Unity's fog model, start and end apply to Linear mode
		/// and density applies to the exponential modes.
		/// </summary>
		public TunnelFogData ()
		{
			FogEnabled = false;
			FogColor = new Color (1.0f, 1.0f, 1.0f, 0.0f);
			FMode = FogMode.ExponentialSquared;
			FogDensity = 0.01f;
			FogStart = 0.0f;
			FogEnd = 300.0f;
		}

		/// <summary>
		/// This member-wise copy is complete, because all six fields are values.
		/// </summary>
		public object Clone(){
			TunnelFogData fog = new TunnelFogData();
			fog.FogEnabled = FogEnabled;
			fog.FogColor = FogColor;
			fog.FMode = FMode;
			fog.FogDensity = FogDensity;
			fog.FogStart = FogStart;
			fog.FogEnd = FogEnd;
			return fog;
		}
		public JSONNode DataToJsonNode(){
			JSONClass json = new JSONClass();

			json ["FogEnabled"].AsBool = FogEnabled;
			JSONNode colorJson = new JSONClass ();
			colorJson ["r"].AsFloat = FogColor.r;
			colorJson ["g"].AsFloat = FogColor.g;
			colorJson ["b"].AsFloat = FogColor.b;
			colorJson ["a"].AsFloat = FogColor.a;
			json ["FogColor"] = colorJson;

			// The mode is stored as its Unity enum number: 1 Linear, 2 Exponential, 3
			// ExponentialSquared. The reader's switch maps these numbers back.
			json ["FogMode"].AsInt= (int)FMode;
			json ["FogDensity"].AsFloat = FogDensity;
			json ["FogStart"].AsFloat = FogStart;
			json ["FogEnd"].AsFloat = FogEnd;

			return json;
		}

		/// <summary>
		/// Builds a new object, so the constructor's ExponentialSquared stays for any stored mode
		/// outside 1 to 3. For example, a stored 0 keeps ExponentialSquared.
		/// </summary>
		public static TunnelFogData JsonNodeToData(JSONNode json){
			TunnelFogData fog = new TunnelFogData ();

			fog.FogEnabled = json ["FogEnabled"].AsBool;
			switch (json ["FogMode"].AsInt) {
			case 1:
				fog.FMode = FogMode.Linear;
				break;
			case 2:
				fog.FMode = FogMode.Exponential;
				break;
			case 3:
				fog.FMode = FogMode.ExponentialSquared;
				break;
			}

			// When the key is missing, the colour falls back to the same transparent white that
			// the constructor sets.
			fog.FogColor = json["FogColor"] != null? new Color(json ["FogColor"]["r"].AsFloat,json ["FogColor"]["g"].AsFloat,json ["FogColor"]["b"].AsFloat,json ["FogColor"]["a"].AsFloat): new Color (1.0f, 1.0f, 1.0f, 0.0f);

			// Density, start and end are read without presence checks, so they overwrite the
			// constructor defaults even when their keys are missing.
			fog.FogDensity = json ["FogDensity"].AsFloat;
			fog.FogStart = json ["FogStart"].AsFloat;
			fog.FogEnd = json ["FogEnd"].AsFloat;
			return fog;
		}
	}
}
