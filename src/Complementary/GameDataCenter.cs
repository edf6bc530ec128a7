/*
 * Builds one storage object per kind of game data, each given its data name, registers each with
 * GameDataStorageSettings, and keeps each in a public static field for other code to reach.
 * InitOnce must run before LoadAll, because until then those fields are null. LoadAll calls Load
 * on the chapter, stage, obstacle, tunnel, track, misc and asset bundle storages, in that order.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
  /// <summary>
  /// Creates, registers and loads the game data storages.
  /// </summary>
  public static class GameDataCenter
  {
    public static StageDataStorage stageDataStorage;
    public static ObstacleDataStorage obstatcleDataStorage;
    public static CollectiblePatternDataStorage collectiblePatternDataStorage;
    public static TunnelDataStorage tunnelDataStorage;
    public static TrackDataStorage trackDataStorage;
    public static ChapterDataStorage chapterDataStorage = null;
    public static MiscDataStorage miscDataStorage;
    public static AssetBundleInfoDataStorage assetBundleDataStorage;

    /// <summary>
    /// Set only after every storage has been created and registered, so a call that returns at the
    /// guard never creates or registers a second set.
    /// </summary>
    static bool isInitDone;

    public static void InitOnce ()
    {
      if (isInitDone) {
        return;
      }
      chapterDataStorage = new ChapterDataStorage ("Chapter");
      GameDataStorageSettings.RegisterStorage (chapterDataStorage);

      stageDataStorage = new StageDataStorage ("Stage");
      GameDataStorageSettings.RegisterStorage (stageDataStorage);

      obstatcleDataStorage = new ObstacleDataStorage ("Obstacle");
      GameDataStorageSettings.RegisterStorage (obstatcleDataStorage);

      collectiblePatternDataStorage = new CollectiblePatternDataStorage ("Collectible");
      GameDataStorageSettings.RegisterStorage (collectiblePatternDataStorage);

      tunnelDataStorage = new TunnelDataStorage ("Tunnel");
      GameDataStorageSettings.RegisterStorage (tunnelDataStorage);

      trackDataStorage = new TrackDataStorage ("Track");
      GameDataStorageSettings.RegisterStorage (trackDataStorage);

      miscDataStorage = new MiscDataStorage ("Misc");
      GameDataStorageSettings.RegisterStorage (miscDataStorage);

      assetBundleDataStorage = new AssetBundleInfoDataStorage ("AssetBundleInfo");
      GameDataStorageSettings.RegisterStorage (assetBundleDataStorage);

      isInitDone = true;
    }

    public static void LoadAll ()
    {
      chapterDataStorage.Load ();
      stageDataStorage.Load ();
      obstatcleDataStorage.Load ();
      tunnelDataStorage.Load ();
      trackDataStorage.Load ();
      miscDataStorage.Load ();
      assetBundleDataStorage.Load ();
    }
  }
}
