/*
 * Serializes the game-wide misc settings to a JSON object and back for a dictionary-backed
 * storage. JsonNodeToData supplies defaults for every key it checks against null, and those
 * defaults match MiscData's own field initializers, so records written before those keys existed
 * still load. Fields read without that check take whatever the JSON node returns for them.
 */
using UnityEngine;
using System.Collections.Generic;
using TelmeLor.Framework;


namespace TelmeLor.Complementary
{
  public class MiscDataStorage : GameDataDictionaryStorage<MiscData>
  {

    public MiscDataStorage(string dataName): base(dataName) {
    }

    public override JSONNode DataToJsonNode (MiscData data)
    {
      var json = new JSONClass ();
      json ["name"] = data.name;
      json ["maxLives"].AsInt = data.maxLives;
      json ["dragonCatchDistance"].AsFloat = data.dragonCatchDistance;
      json ["dragonCatchSpeedUpDistance"].AsFloat = data.dragonCatchSpeedUpDistance;
      json ["dragonWaitDistance"].AsFloat = data.dragonWaitDistance;
      json ["dragonExitDistance"].AsFloat = data.dragonExitDistance;
      // ScoreData must not be null here, because its DataToJsonNode is called directly.
      json ["scoreConfigData"] = data.ScoreData.DataToJsonNode ();

      json ["dragonCollectiblesRequired"].AsFloat = data.dragonCollectiblesRequired;
      json ["dragonDashMeterMax"].AsFloat = data.dragonDashMeterMax;
      json ["dragonDashMeterMaxPS3"].AsFloat = data.dragonDashMeterMaxPS3;
      json ["dragonDashMeterMaxVita"].AsFloat = data.dragonDashMeterMaxVita;
      json ["dragonSensitivityBase"].AsFloat = data.dragonSensitivityBase;
      // The dictionary is written as a plain array of its values with no keys; each value carries
      // its own type, and the loader rebuilds the keys from it.
      var collectibleSizeJsonArr = new JSONArray ();
      int i = 0;
      foreach (var item in data.collectibleSizeDic.Values) {
        collectibleSizeJsonArr [i] = item.DataToJson ();
        i++;
      }

      json ["collectibleSizeDic"] = collectibleSizeJsonArr;

      return json;
    }

    public override MiscData JsonNodeToData (JSONNode json)
    {
      var data = new MiscData ();
      data.name = json ["name"].Value;
      data.maxLives = json ["maxLives"].AsInt;
      data.dragonCatchDistance = json ["dragonCatchDistance"].AsFloat;
      data.dragonCatchSpeedUpDistance = json ["dragonCatchSpeedUpDistance"].AsFloat;
      data.dragonWaitDistance = json ["dragonWaitDistance"].AsFloat;
      // Example: a record without dragonCollectiblesRequired loads 20, the same as a new MiscData,
      // while a record storing 0 keeps 0, since only a node that compares equal to null triggers
      // the fallback.
      data.dragonCollectiblesRequired = json ["dragonCollectiblesRequired"] != null ? json ["dragonCollectiblesRequired"].AsFloat : 20f;
      data.dragonDashMeterMax = json ["dragonDashMeterMax"] != null ? json ["dragonDashMeterMax"].AsFloat : 22f;
      data.dragonDashMeterMaxPS3 = json ["dragonDashMeterMaxPS3"] != null ? json ["dragonDashMeterMaxPS3"].AsFloat : 22f;
      data.dragonDashMeterMaxVita = json ["dragonDashMeterMaxVita"] != null ? json ["dragonDashMeterMaxVita"].AsFloat : 22f;
      data.dragonSensitivityBase = json ["dragonSensitivityBase"] != null ? json ["dragonSensitivityBase"].AsFloat : 0.28f;

      data.ScoreData = json ["scoreConfigData"] != null ? ScoreConfigData.JsonNodeToData (json ["scoreConfigData"]) : new ScoreConfigData ();
      data.collectibleSizeDic = new Dictionary<CollectibleSizeType, CollectibleSizeTypeInfo> ();
      // The as-cast gives null when the node is not a JSONArray, which leaves the dictionary empty
      // instead of failing.
      var collectibleSizeJsonArr = json ["collectibleSizeDic"] as JSONArray;
      if (collectibleSizeJsonArr != null) {
        for (int i = 0; i < collectibleSizeJsonArr.Count; i++) {
          var collectibleSizeTypeInfo = new CollectibleSizeTypeInfo ();
          collectibleSizeTypeInfo.JsonToData (collectibleSizeJsonArr [i]);
          // Entries with the same type overwrite one another, so the last one wins; for example,
          // two entries of one type with counts 3 then 5 leave count 5.
          data.collectibleSizeDic [collectibleSizeTypeInfo.type] = collectibleSizeTypeInfo;
        }
      }

      data.dragonExitDistance = json ["dragonExitDistance"] != null ? json ["dragonExitDistance"].AsFloat : 50f;

      return data;
    }
  }
}
