/*
 * Describes an obstacle as a tree of plain data objects and keeps their copies, comparisons and
 * JSON form in step. An ObstacleData holds a list of LayerData, each with its SectorData list, and
 * a list of GroupData, each with its GroupLayerHelper list, plus obstacle-wide motion and
 * mirroring settings. ObstacleDataStorage turns that tree into JSON and back. Each data class
 * offers Clone for a deep copy, Equals for a field-by-field comparison, and CopyFrom to overwrite
 * an existing instance in place, reusing child objects where indices overlap. A new field must be
 * added to Clone, Equals, CopyFrom and both JSON directions, or copies and saved data will leave
 * it out.
 */
using UnityEngine;
using System;
using TelmeLor.Framework;
namespace TelmeLor.Complementary
{
  /// <summary>
  /// Group settings plus one GroupLayerHelper per list entry, serialized inside obstacles and also
  /// read by the collectible pattern storage.
  /// </summary>
  public class GroupData : ICloneable
  {
    public float rotateSpeed;
    public float scaleSpeed;
    public float scaleMaxAngle;
    public float scaleMinAngle;
    public float greenRotateLimitAngle;

    public GroupRotateOption groupRotateOption;
    public SectorRotateOption sectorRotateOption;
    /// <summary>
    /// True for a newly built group; JsonToData overwrites it with the stored value.
    /// </summary>
    public bool isRandomStartAngle = true;
    public float intervalAngle;
    public SectorType type;

    /// <summary>
    /// Within this class the list is always replaced by a new one (initializer, Clone, JsonToData)
    /// or edited in place (CopyFrom), and is never set to null.
    /// </summary>
    public LazyList<GroupLayerHelper> groupLayerHelperList = new LazyList<GroupLayerHelper> ();

    #region ICloneable implementation
    /// <summary>
    /// Deep copy: each helper is cloned, so edits to the copy's helpers do not reach this group.
    /// </summary>
    public object Clone ()
    {
      var newGroup = new GroupData ();
      newGroup.rotateSpeed = rotateSpeed;
      newGroup.scaleSpeed = scaleSpeed;
      newGroup.scaleMaxAngle = scaleMaxAngle;
      newGroup.scaleMinAngle = scaleMinAngle;
      newGroup.greenRotateLimitAngle = greenRotateLimitAngle;
      newGroup.groupRotateOption = groupRotateOption;
      newGroup.sectorRotateOption = sectorRotateOption;
      newGroup.isRandomStartAngle = isRandomStartAngle;
      newGroup.intervalAngle = intervalAngle;
      newGroup.type = type;
      newGroup.groupLayerHelperList = new LazyList<GroupLayerHelper> ();
      foreach (var item in groupLayerHelperList) {
        newGroup.groupLayerHelperList.Add (item.Clone () as GroupLayerHelper);
      }

      return newGroup;
    }
    #endregion

    /// <summary>
    /// Only the first count helpers in buffer are written, in order, so JsonToData rebuilds the
    /// list with the same positions.
    /// </summary>
    public JSONNode DataToJson ()
    {
      var json = new JSONClass ();
      json ["rotateSpeed"].AsFloat = rotateSpeed;
      json ["scaleSpeed"].AsFloat = scaleSpeed;
      json ["scaleMaxAngle"].AsFloat = scaleMaxAngle;
      json ["scaleMinAngle"].AsFloat = scaleMinAngle;
      json ["greenRotateLimitAngle"].AsFloat = greenRotateLimitAngle;
      // Enum fields are written by member name, so JsonToData needs those same names to exist when
      // the data is read.
      json ["groupRotateOption"] = groupRotateOption.ToString ();
      json ["sectorRotateOption"] = sectorRotateOption.ToString ();
      json ["isRandomStartAngle"].AsBool = isRandomStartAngle;
      json ["intervalAngle"].AsFloat = intervalAngle;
      json ["type"] = type.ToString ();

      var groupLayerHelperListJson = new JSONArray ();
      for (int i = 0; i < groupLayerHelperList.count; i++) {
        groupLayerHelperListJson [i] = groupLayerHelperList.buffer [i].DataToJson ();
      }
      json ["groupLayerHelperList"] = groupLayerHelperListJson;
      return json;
    }

    public void JsonToData (JSONNode json)
    {
      rotateSpeed = json ["rotateSpeed"].AsFloat;
      scaleSpeed = json ["scaleSpeed"].AsFloat;
      scaleMaxAngle = json ["scaleMaxAngle"].AsFloat;
      scaleMinAngle = json ["scaleMinAngle"].AsFloat;
      greenRotateLimitAngle = json ["greenRotateLimitAngle"].AsFloat;
      // Enum.Parse throws on text that names no member, so one group with an outdated enum name
      // fails the whole load instead of falling back to a default.
      groupRotateOption = (GroupRotateOption)((int)Enum.Parse (typeof(GroupRotateOption), json ["groupRotateOption"].Value));
      sectorRotateOption = (SectorRotateOption)((int)Enum.Parse (typeof(SectorRotateOption), json ["sectorRotateOption"].Value));
      isRandomStartAngle = json ["isRandomStartAngle"].AsBool;
      intervalAngle = json ["intervalAngle"].AsFloat;
      type = (SectorType)((int)Enum.Parse (typeof(SectorType), json ["type"].Value));
      // The helper list is replaced rather than cleared, so any code still holding the previous
      // list keeps its old contents.
      groupLayerHelperList = new LazyList<GroupLayerHelper> ();
      var jsonArr = json ["groupLayerHelperList"].AsArray;
      for (int i = 0, count = jsonArr.Count; i < count; i++) {
        var groupLayerHelper = new GroupLayerHelper ();
        groupLayerHelper.JsonToData (jsonArr [i]);
        groupLayerHelperList.Add (groupLayerHelper);
      }
    }

    /// <summary>
    /// This is an overload taking GroupData, so == and collections that use object.Equals do not
    /// call it. Helper counts are compared first. Then every helper pair is compared in order with
    /// &amp;=, with no early exit, before the scalar fields are checked. Floats must match exactly.
    /// </summary>
    public bool Equals (GroupData other)
    {
      if (other == null) {
        return false;
      }
      if (groupLayerHelperList.count != other.groupLayerHelperList.count) {
        return false;
      }
      var isEqual = true;
      for (int i = 0; i < groupLayerHelperList.count; i++) {
        
        isEqual &= groupLayerHelperList.buffer [i].Equals (other.groupLayerHelperList.buffer [i]);
      }
      return isEqual && rotateSpeed == other.rotateSpeed && scaleSpeed == other.scaleSpeed &&
      scaleMaxAngle == other.scaleMaxAngle && scaleMinAngle == other.scaleMinAngle && greenRotateLimitAngle == other.greenRotateLimitAngle
      && groupRotateOption == other.groupRotateOption && sectorRotateOption == other.sectorRotateOption && isRandomStartAngle == other.isRandomStartAngle && intervalAngle == other.intervalAngle && type == other.type;
    }

    /// <summary>
    /// Overwrites this group in place from other, which must not be null. Example: with 4 helpers
    /// here and 2 in other, TrimEndClear(2, true) is called and helpers 0 and 1 take other's values
    /// through CopyFrom. With 1 helper here and 3 in other, helper 0 is copied in place and helpers
    /// 1 and 2 are appended as clones.
    /// </summary>
    public void CopyFrom (GroupData other)
    {
      rotateSpeed = other.rotateSpeed;
      scaleSpeed = other.scaleSpeed;
      scaleMaxAngle = other.scaleMaxAngle;
      scaleMinAngle = other.scaleMinAngle;
      greenRotateLimitAngle = other.greenRotateLimitAngle;
      groupRotateOption = other.groupRotateOption;
      sectorRotateOption = other.sectorRotateOption;
      isRandomStartAngle = other.isRandomStartAngle;
      intervalAngle = other.intervalAngle;
      type = other.type;    
      if (groupLayerHelperList.count > other.groupLayerHelperList.count) {
        groupLayerHelperList.TrimEndClear (other.groupLayerHelperList.count, true);
      }
      for (int i = 0; i < other.groupLayerHelperList.count; i++) {
        if (i < groupLayerHelperList.count) {
          groupLayerHelperList.buffer [i].CopyFrom (other.groupLayerHelperList.buffer [i]);
        } else {
          groupLayerHelperList.Add (other.groupLayerHelperList.buffer [i].Clone () as GroupLayerHelper);  
        }
      }
    }
  }

  public class GroupLayerHelper : ICloneable
  {
    public int sign;
    public float intervalAngle;
    public bool isOverrideGroupIntervalAngle;

    #region ICloneable implementation
    /// <summary>
    /// Every field is a value type, so this member-wise copy is already a full deep copy.
    /// </summary>
    public object Clone ()
    {
      return new GroupLayerHelper () {
        sign = this.sign,
        intervalAngle = this.intervalAngle,
        isOverrideGroupIntervalAngle = this.isOverrideGroupIntervalAngle
      };
    }
    #endregion

    public JSONNode DataToJson ()
    {
      var json = new JSONClass ();
      json ["sign"].AsInt = sign;
      json ["intervalAngle"].AsFloat = intervalAngle;
      json ["isOverrideGroupIntervalAngle"].AsBool = isOverrideGroupIntervalAngle;
      return json;
    }

    /// <summary>
    /// Fills this existing helper from the node; the caller creates the helper first, as
    /// GroupData.JsonToData does.
    /// </summary>
    public void JsonToData (JSONNode json)
    {
      sign = json ["sign"].AsInt;
      intervalAngle = json ["intervalAngle"].AsFloat;
      isOverrideGroupIntervalAngle = json ["isOverrideGroupIntervalAngle"].AsBool;
    }

    /// <summary>
    /// Exact comparison of all three fields; a null other gives false.
    /// </summary>
    public bool Equals (GroupLayerHelper other)
    {
      if (other == null) {
        return false;
      }
      return sign == other.sign && intervalAngle == other.intervalAngle && isOverrideGroupIntervalAngle == other.isOverrideGroupIntervalAngle;
    }

    /// <summary>
    /// Assigns each field from other, which must not be null; GroupData.CopyFrom uses it to update
    /// helpers without replacing them.
    /// </summary>
    public void CopyFrom (GroupLayerHelper other)
    {
      sign = other.sign;
      intervalAngle = other.intervalAngle;
      isOverrideGroupIntervalAngle = other.isOverrideGroupIntervalAngle;
    }
  }

  public class LayerData : ICloneable
  {
    public float distToPrev;
    public float distToFirst;
    public bool isOverrideObstacleInterval;
    public LazyList<SectorData> sectorDataList = new LazyList<SectorData> ();

    #region ICloneable implementation

    /// <summary>
    /// Each SectorData is cloned one by one, so the new layer shares no sector objects with this
    /// one.
    /// </summary>
    public object Clone ()
    {
      var newLayer = new LayerData ();
      newLayer.distToPrev = distToPrev;
      newLayer.distToFirst = distToFirst;
      newLayer.isOverrideObstacleInterval = isOverrideObstacleInterval;

      newLayer.sectorDataList = new LazyList<SectorData> ();
      foreach (var item in sectorDataList) {
        newLayer.sectorDataList.Add (item.Clone () as SectorData);
      }

      return newLayer;
    }
    #endregion

    public JSONNode DataToJson ()
    {
      var json = new JSONClass ();
      var sectorDataListJson = new JSONArray ();

      // Each sector is written through its own DataToJson; only indices below count are read from
      // buffer.
      for (int i = 0; i < sectorDataList.count; i++) {
        sectorDataListJson [i] = sectorDataList.buffer [i].DataToJson ();
      }

      json ["sectorDataList"] = sectorDataListJson;
      json ["distToPrev"].AsFloat = distToPrev;
      json ["distToFirst"].AsFloat = distToFirst;
      json ["isOverrideObstacleInterval"].AsBool = isOverrideObstacleInterval;
      return json;
    }

    /// <summary>
    /// The sector list is replaced by a new one. Reading order does not matter here, because each
    /// value comes from its own key.
    /// </summary>
    public void JsonToData (JSONNode json)
    {
      sectorDataList = new LazyList<SectorData> ();
      var jsonArr = json ["sectorDataList"].AsArray;
      for (int i = 0, count = jsonArr.Count; i < count; i++) {
        var sector = new SectorData ();
        sector.JsonToData (jsonArr [i]);
        sectorDataList.Add (sector);
      }
      distToPrev = json ["distToPrev"].AsFloat;
      distToFirst = json ["distToFirst"].AsFloat;
      isOverrideObstacleInterval = json ["isOverrideObstacleInterval"].AsBool;
    }

    /// <summary>
    /// Same scheme as GroupData.Equals: sector counts must match, every sector pair is compared in
    /// order, and then the three scalar fields must be exactly equal.
    /// </summary>
    public bool Equals (LayerData other)
    {
      if (other == null) {
        return false;
      }
      if (sectorDataList.count != other.sectorDataList.count) {
        return false;
      }
      var isEqual = true;
      for (int i = 0; i < sectorDataList.count; i++) {

        isEqual &= sectorDataList.buffer [i].Equals (other.sectorDataList.buffer [i]);
      }
      return isEqual && distToPrev == other.distToPrev && distToFirst == other.distToFirst && isOverrideObstacleInterval == other.isOverrideObstacleInterval;
    }

    /// <summary>
    /// Updates this layer in place, so existing SectorData objects at shared indices keep their
    /// identity. When this list is longer than other's, TrimEndClear is called with other's count;
    /// sectors that other has beyond this list's length are appended as clones.
    /// </summary>
    public void CopyFrom (LayerData other)
    {
      distToPrev = other.distToPrev;
      distToFirst = other.distToFirst;
      isOverrideObstacleInterval = other.isOverrideObstacleInterval;

      if (sectorDataList.count > other.sectorDataList.count) {
        sectorDataList.TrimEndClear (other.sectorDataList.count, true);
      }
      for (int i = 0; i < other.sectorDataList.count; i ++) {
        if (i < sectorDataList.count) {
          sectorDataList.buffer [i].CopyFrom (other.sectorDataList.buffer [i]);
        } else {
          sectorDataList.Add (other.sectorDataList.buffer [i].Clone () as SectorData);
        }
      }
    }
  }

  /// <summary>
  /// Top-level obstacle record kept by ObstacleDataStorage under its name.
  /// </summary>
  public class ObstacleData : GameDataBase
  {
    /// <summary>
    /// Defaults to 15, and the storage also turns a loaded value of 0 into 15.
    /// </summary>
    public float intervalDist = 15;
    public float rotateSpeed;

    public ObstacleRotateOption obstacleRotateOption = ObstacleRotateOption.OverrideParentSpeed;
    public bool canPassMiddleLine;
    public bool isRandomLockGroup;
    public bool isRandomSymmetric;

    /// <summary>
    /// Both are true for a newly built obstacle; loaded obstacles take the stored values.
    /// </summary>
    public bool canXMirror = true;
    public bool canYMirror = true;
    public bool canSpeedMirror;

    public int maxHitCount = 1;

    public LazyList<LayerData> layerDataList = new LazyList<LayerData> ();
    public LazyList<GroupData> groupDataList = new LazyList<GroupData> ();

    public ObstacleData ()
    {
      name = "obstacle";
    }

    #region ICloneable override
    /// <summary>
    /// Deep copy of both lists and every setting, including name.
    /// </summary>
    public override object Clone ()
    {
      var newObstacle = new ObstacleData ();
      newObstacle.name = name;
      newObstacle.layerDataList = new LazyList<LayerData> (layerDataList.count);
      for (int i = 0; i < layerDataList.count; i++) {
        newObstacle.layerDataList.Add (layerDataList.buffer [i].Clone () as LayerData);
      }
      newObstacle.groupDataList = new LazyList<GroupData> (groupDataList.count);
      for (int i = 0; i < groupDataList.count; i++) {
        newObstacle.groupDataList.Add (groupDataList.buffer [i].Clone () as GroupData);
      }

      newObstacle.intervalDist = intervalDist;
      newObstacle.rotateSpeed = rotateSpeed;
      newObstacle.obstacleRotateOption = obstacleRotateOption;
      newObstacle.canPassMiddleLine = canPassMiddleLine;
      newObstacle.isRandomLockGroup = isRandomLockGroup;
      newObstacle.isRandomSymmetric = isRandomSymmetric;

      newObstacle.canXMirror = canXMirror;
      newObstacle.canYMirror = canYMirror;

      newObstacle.canSpeedMirror = canSpeedMirror;
      
      newObstacle.maxHitCount = maxHitCount;

      return newObstacle;
    }
    #endregion

    /// <summary>
    /// Compares list lengths first, then every layer pair and group pair in order, then the
    /// obstacle settings. name is not compared, so two obstacles that differ only in name count as
    /// equal.
    /// </summary>
    public bool Equals (ObstacleData other)
    {
      if (other == null) {
        return false;
      }

      if (layerDataList.count != other.layerDataList.count) {
        return false;
      }
      if (groupDataList.count != other.groupDataList.count) {
        return false;
      }

      bool isLayerEqual = true;
      for (int i = 0; i < layerDataList.count; i++) {
        isLayerEqual &= layerDataList.buffer [i].Equals (other.layerDataList.buffer [i]);
      }

      bool isGroupEqual = true;
      for (int i = 0; i < groupDataList.count; i++) {
        isGroupEqual &= groupDataList.buffer [i].Equals (other.groupDataList.buffer [i]);
      }

      return isGroupEqual && isLayerEqual && intervalDist == other.intervalDist && rotateSpeed == other.rotateSpeed
      && obstacleRotateOption == other.obstacleRotateOption && canPassMiddleLine == other.canPassMiddleLine && isRandomLockGroup == other.isRandomLockGroup
      && isRandomSymmetric == other.isRandomSymmetric
      && canXMirror == other.canXMirror && canYMirror == other.canYMirror
      && canSpeedMirror == other.canSpeedMirror
      && maxHitCount == other.maxHitCount;
    }

    /// <summary>
    /// Copies other into this instance without replacing its lists. Layers and groups at shared
    /// indices are updated through their own CopyFrom; when a list here is longer, TrimEndClear is
    /// called with other's count; entries that only other has are appended as clones. Code holding
    /// references to this obstacle's layers or groups therefore sees the new values.
    /// </summary>
    public void CopyFrom (ObstacleData other)
    {
      name = other.name;

      if (layerDataList.count > other.layerDataList.count) {
        layerDataList.TrimEndClear (other.layerDataList.count, true);
      }
      for (int i = 0; i < other.layerDataList.count; i++) {
        if (i < layerDataList.count) {
          layerDataList.buffer [i].CopyFrom (other.layerDataList.buffer [i]);
        } else {
          layerDataList.Add (other.layerDataList.buffer [i].Clone () as LayerData);
        }
      }
      if (groupDataList.count > other.groupDataList.count) {
        groupDataList.TrimEndClear (other.groupDataList.count, true);
      }
      for (int i = 0; i < other.groupDataList.count; i++) {
        if (i < groupDataList.count) {
          groupDataList.buffer [i].CopyFrom (other.groupDataList.buffer [i]);
        } else {
          groupDataList.Add (other.groupDataList.buffer [i].Clone () as GroupData);
        }
      }
      intervalDist = other.intervalDist;
      rotateSpeed = other.rotateSpeed;
      obstacleRotateOption = other.obstacleRotateOption;
      canPassMiddleLine = other.canPassMiddleLine;
      isRandomLockGroup = other.isRandomLockGroup;
      isRandomSymmetric = other.isRandomSymmetric;
      canXMirror = other.canXMirror;
      canYMirror = other.canYMirror;
      canSpeedMirror = other.canSpeedMirror;
      maxHitCount = other.maxHitCount;
    }
  }

  /// <summary>
  /// Reads and writes ObstacleData as JSON for the dictionary-backed storage; the key names used
  /// here are the stored format.
  /// </summary>
  public class ObstacleDataStorage : GameDataDictionaryStorage<ObstacleData>
  {
    public ObstacleDataStorage (string dataName) : base(dataName)
    {
    }

    /// <summary>
    /// Writes the layer and group arrays from the first count entries of each list, then each
    /// setting, with the rotate option written by enum name.
    /// </summary>
    public override JSONNode DataToJsonNode (ObstacleData data)
    {
      var json = new JSONClass ();
      json ["name"] = data.name;
      var layerJsonArr = new JSONArray ();

      for (int i = 0; i < data.layerDataList.count; i++) {
        layerJsonArr [i] = data.layerDataList.buffer [i].DataToJson ();
      }

      json ["layerDataList"] = layerJsonArr;

      var groupJsonArr = new JSONArray ();
      for (int i = 0; i < data.groupDataList.count; i++) {
        groupJsonArr [i] = data.groupDataList.buffer [i].DataToJson ();
      }

      json ["groupDataList"] = groupJsonArr;
      json ["intervalDist"].AsFloat = data.intervalDist;
      json ["rotateSpeed"].AsFloat = data.rotateSpeed;
      json ["obstacleRotateOption"] = data.obstacleRotateOption.ToString ();
      json ["canPassMiddleLine"].AsBool = data.canPassMiddleLine;
      json ["isRandomLockGroup"].AsBool = data.isRandomLockGroup;
      json ["isRandomSymmetric"].AsBool = data.isRandomSymmetric;
      json ["canXMirror"].AsBool = data.canXMirror;
      json ["canYMirror"].AsBool = data.canYMirror;

      json ["canSpeedMirror"].AsBool = data.canSpeedMirror;
      json ["maxHitCount"].AsInt = data.maxHitCount;
      return json;
    }

    /// <summary>
    /// Builds a new ObstacleData from a node in the form DataToJsonNode writes, rebuilding both
    /// lists through LayerData.JsonToData and GroupData.JsonToData.
    /// </summary>
    public override ObstacleData JsonNodeToData (JSONNode json)
    {
      var data = new ObstacleData ();
      data.name = json ["name"].Value;
      data.layerDataList = new LazyList<LayerData> ();
      var layerJson = json ["layerDataList"].AsArray;
      for (int i = 0; i < layerJson.Count; i++) {
        var layer = new LayerData ();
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

      data.intervalDist = json ["intervalDist"].AsFloat;
      data.rotateSpeed = json ["rotateSpeed"].AsFloat;
      // Throws when the stored text names no ObstacleRotateOption member.
      data.obstacleRotateOption = (ObstacleRotateOption)((int)Enum.Parse (typeof(ObstacleRotateOption), json ["obstacleRotateOption"].Value));
      data.canPassMiddleLine = json ["canPassMiddleLine"].AsBool;
      data.isRandomLockGroup = json ["isRandomLockGroup"].AsBool;
      data.isRandomSymmetric = json ["isRandomSymmetric"].AsBool;
      data.canXMirror = json ["canXMirror"].AsBool;
      data.canYMirror = json ["canYMirror"].AsBool;
      data.canSpeedMirror = json ["canSpeedMirror"].AsBool;
      data.maxHitCount = json ["maxHitCount"].AsInt;

      // Restores the default of 15 when the loaded value is 0. Example: stored 0 gives 15 and
      // stored 8 gives 8; a negative value is kept as it is.
      if (data.intervalDist == 0) {
        data.intervalDist = 15;
      }

      return data;
    }
  }
}
