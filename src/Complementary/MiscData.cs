/*
 * Holds one set of game-wide tuning values, score settings and per-size collectible info, and can
 * deep-copy it. Each CollectibleSizeTypeInfo entry also converts itself to JSON and back, writing
 * its size type as the enum name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TelmeLor.Framework;


namespace TelmeLor.Complementary
{
  public class MiscData : GameDataBase
  {
    /// <summary>
    /// Left null by the constructor, yet Clone calls ScoreData.Clone, so this must be set before
    /// cloning; the misc storage loader always assigns it.
    /// </summary>
    public ScoreConfigData ScoreData;

    public int maxLives = 3;

    public float dragonCatchDistance = 5;
    public float dragonCatchSpeedUpDistance = 10;
    public float dragonWaitDistance = 70f;
    public float dragonExitDistance = 50f;

    public float dragonCollectiblesRequired = 20;
    public float dragonDashMeterMax = 22;
    public float dragonDashMeterMaxPS3 = 22;
    public float dragonDashMeterMaxVita = 22;
    public float dragonSensitivityBase = 0.28f;

    /// <summary>
    /// Each key should equal the type held in its value, because the storage loader builds the keys
    /// from that type.
    /// </summary>
    public Dictionary<CollectibleSizeType, CollectibleSizeTypeInfo> collectibleSizeDic = new Dictionary<CollectibleSizeType, CollectibleSizeTypeInfo> ();

    public MiscData() {
      this.name = "New Sample";
    }

    public override object Clone ()
    {
      var misc = new MiscData ();
      misc.name = name;
      misc.maxLives = maxLives;
      misc.dragonCatchDistance = dragonCatchDistance;
      misc.dragonCatchSpeedUpDistance = dragonCatchSpeedUpDistance;
      misc.dragonWaitDistance = dragonWaitDistance;
      misc.dragonExitDistance = dragonExitDistance;
      misc.dragonCollectiblesRequired = dragonCollectiblesRequired;
      misc.dragonDashMeterMax = dragonDashMeterMax;
      misc.dragonDashMeterMaxPS3 = dragonDashMeterMaxPS3;
      misc.dragonDashMeterMaxVita = dragonDashMeterMaxVita;
      misc.dragonSensitivityBase = dragonSensitivityBase;

      misc.ScoreData = ScoreData.Clone () as ScoreConfigData;

      // Each value is cloned into the copy's own new dictionary, so editing a size entry on the
      // copy leaves this instance unchanged.
      foreach (var item in collectibleSizeDic.Keys) {
        misc.collectibleSizeDic [item] = collectibleSizeDic [item].Clone () as CollectibleSizeTypeInfo;
      }

      return misc;
    }
  }

  public class CollectibleSizeTypeInfo : ICloneable
  {
    public CollectibleSizeType type;
    public int count;
    public float scale;

    public CollectibleSizeTypeInfo ()
    {
    }

    #region ICloneable implementation
    public object Clone ()
    {
      return new CollectibleSizeTypeInfo () {
        type = this.type,
        count = this.count,
        scale = this.scale,
      };
    }
    #endregion
    public JSONNode DataToJson ()
    {
      var json = new JSONClass ();
      json ["type"] = type.ToString ();
      json ["count"].AsInt = count;
      json ["scale"].AsFloat = scale;
      return json;
    }

    public void JsonToData (JSONNode json)
    {
      // Enum.Parse throws when the stored text is neither a name nor a number of
      // CollectibleSizeType, so renaming an enum member breaks loading of data saved earlier.
      type = (CollectibleSizeType)((int)Enum.Parse(typeof(CollectibleSizeType), json ["type"].Value));
      count = json ["count"].AsInt;
      scale = json ["scale"].AsFloat;
    }
  }
}
