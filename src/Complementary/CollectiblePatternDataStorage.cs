/*
 * Converts collectible pattern records to and from JSON for a dictionary-backed storage created
 * with the given data name. DataToJsonNode writes the name, the layer and group lists as JSON
 * arrays built from each element's own DataToJson, then the mirror, angle, snap and interval
 * settings. JsonNodeToData reads the same keys back into a new CollectiblePatternData, rebuilding
 * both lists through each element's JsonToData. Both methods must use identical key names, because
 * a value is only found again under the key it was written with.
 */
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
  public class CollectiblePatternDataStorage : GameDataDictionaryStorage<CollectiblePatternData>
  {
    public CollectiblePatternDataStorage (string dataName) : base(dataName)
    {
    }

    public override JSONNode DataToJsonNode (CollectiblePatternData data)
    {
      var json = new JSONClass ();
      json ["name"] = data.name;
      var layerJsonArr = new JSONArray ();

      // Only the first count entries of buffer are written, in list order, so each array index
      // matches the list position when the record is read back.
      for (int i = 0; i < data.layerDataList.count; i++) {
        layerJsonArr [i] = data.layerDataList.buffer [i].DataToJson ();
      }

      json ["layerDataList"] = layerJsonArr;

      var groupJsonArr = new JSONArray ();
      for (int i = 0; i < data.groupDataList.count; i++) {
        groupJsonArr [i] = data.groupDataList.buffer [i].DataToJson ();
      }

      json ["groupDataList"] = groupJsonArr;

      json ["canXMirror"].AsBool = data.canXMirror;
      json ["canYMirror"].AsBool = data.canYMirror;
      json ["isRandomAngle"].AsBool = data.isRandomAngle;
      json ["isSnap"].AsBool = data.isSnap;
      json ["snapAngle"].AsFloat = data.snapAngle;
      json ["intervalDist"].AsFloat = data.intervalDist;
      return json;
    }

    public override CollectiblePatternData JsonNodeToData (JSONNode json)
    {
      var data = new CollectiblePatternData ();
      data.name = json ["name"].Value;
      data.layerDataList = new LazyList<CollectibleLayerData> ();
      var layerJson = json ["layerDataList"].AsArray;
      for (int i = 0; i < layerJson.Count; i++) {
        var layer = new CollectibleLayerData ();
        layer.JsonToData (layerJson [i]);
        data.layerDataList.Add (layer);
      }
      data.groupDataList = new LazyList<GroupData> ();
      var groupJson = json ["groupDataList"].AsArray;
      for (int i = 0; i < groupJson.Count; i++) {
        var group = new GroupData ();
        group.JsonToData (groupJson [i]);
        data.groupDataList.Add (group);
      }

      // No field here falls back to a default value on load; each setting takes whatever its key's
      // node gives.
      data.canXMirror = json ["canXMirror"].AsBool;
      data.canYMirror = json ["canYMirror"].AsBool;
      data.isRandomAngle = json ["isRandomAngle"].AsBool;
      data.isSnap = json ["isSnap"].AsBool;
      data.snapAngle = json ["snapAngle"].AsFloat;
      data.intervalDist = json ["intervalDist"].AsFloat;

      return data;
    }
  }
}
