using System.Globalization;
using System.Threading;
using TelmeLor.Complementary;
using TelmeLor.Framework;
using Xunit;

namespace Game.Tests
{
	public class JsonTests
	{
		/// <summary>
		/// Chapter 1 has an escaped quote, negative and fractional numbers and a nested curve.
		/// Water leaves most keys out, so its defaults are tested.
		/// </summary>
		const string Chapters = "{\"Chapter 1\":{\"name\":\"Chapter 1\",\"stages\":[{\"name\":\"S1\",\"probability\":0.25,\"rotateSpeed\":-12.5}],\"collectibles\":[],"
			+ "\"phases\":[{\"obstacleSpeed\":3.5,\"startStage\":1}],\"genDist\":150.75,\"displayName\":\"A \\\"quoted\\\" name\",\"tunnelID_vita\":\"T1\","
			+ "\"speedCurveNormal\":{\"nodes\":[{\"position\":{\"x\":0,\"y\":30.5}},{\"position\":{\"x\":10,\"y\":40}}]}},"
			+ "\"Water\":{\"name\":\"Water\",\"chapterType\":\"Challenge\",\"stages\":[],\"collectibles\":[]}}";

		[Fact]
		public void SaveReadsBackThroughUpdateState()
		{
			Engine.Boot();
			JSONNode before = StatusManager.getJsonNode();
			string save = "{\"chapters\":{\"Chapter 1\":{\"locked\":false,\"highscore\":4321,\"unlockables\":[{\"isUnlocked\":true,\"isViewed\":false},{\"isUnlocked\":false,\"isViewed\":true}]},"
				+ "\"Water\":{\"locked\":true,\"highscore\":77}},\"ControlSettings\":{\"sensitivity\":0.625,\"useVibration\":true},"
				+ "\"AudioSettings\":{\"musicVolume\":0.5,\"soundVolume\":0.25},\"Misc\":{\"canSkipIntro\":true,\"numberOfTimesLevelPlayed\":6}}";
			StatusManager.UpdateState(JSON.Parse(save));

			Assert.False(StatusManager.IsChapterLocked("Chapter 1"));
			Assert.True(StatusManager.IsChapterLocked("Water"));
			Assert.Equal(4321, StatusManager.GetHighScore("Chapter 1"));
			Assert.True(StatusManager.IsItemUnlocked("Chapter 1", 0));
			Assert.True(StatusManager.IsItemViewed("Chapter 1", 1));
			Assert.Equal(0.625f, UserSettings.Instance.controlSettings.sensitivity);
			Assert.Equal(6, StatusManager.GetNumberOfTimesLevelPlayed());

			CultureInfo old = Thread.CurrentThread.CurrentCulture;
			// de-DE writes decimals with a comma, for example 0,625. The save must still come out
			// as JSON that parses back to the same state.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				string written = StatusManager.getJsonNode().ToString();
				Assert.Equal(4321, JSON.Parse(written)["chapters"]["Chapter 1"]["highscore"].AsInt);
				StatusManager.UpdateState(JSON.Parse(written));
				// Parsing the written save and writing it again must give the identical string, so
				// no value drifts on a round trip.
				Assert.Equal(written, StatusManager.getJsonNode().ToString());
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = old;
				// Puts back the state from before the test, because StatusManager is shared by
				// every test.
				StatusManager.UpdateState(before);
			}
		}

		[Fact]
		public void StorageParsesItsOwnToString()
		{
			ChapterDataStorage first = new ChapterDataStorage("Chapter");
			Assert.True(first.Parse(Chapters));
			ChapterDataStorage second = new ChapterDataStorage("Chapter");
			Assert.True(second.Parse(first.ToString()));

			Assert.Equal(2, second.Count);
			// This compares the two parsed ChapterData objects through Equals, not by reference.
			Assert.True(first["Chapter 1"].Equals(second["Chapter 1"]));
			Assert.Equal("A \"quoted\" name", second["Chapter 1"].displayName);
			Assert.Equal(150.75f, second["Chapter 1"].genDist);
			Assert.Equal(first.ToString(), second.ToString());
		}

		[Fact]
		public void MissingKeysAndNonArrays()
		{
			ChapterDataStorage storage = new ChapterDataStorage("Chapter");
			storage.Parse(Chapters);
			ChapterData water = storage["Water"];
			Assert.Empty(water.phases);
			// Water has no speedCurveNormal and no tunnelID_vita, so these are the defaults filled
			// in on parse.
			Assert.Equal(30f, water.trailNormalSpeed);
			Assert.Equal("Chapter1_Dark", water.tunnelID_vita);

			JSONNode json = JSON.Parse("{\"n\":5,\"o\":{}}");
			// A missing key compares equal to null, yet the node can still be used: AsArray on it
			// gives an empty array.
			Assert.True(json["missing"] == null);
			Assert.False(json["missing"] != null);
			Assert.Null(json["missing"] as JSONArray);
			Assert.Null(json["n"] as JSONArray);
			Assert.Equal(0, json["missing"].AsArray.Count);
			Assert.True(json["o"] != null);

			JSONClass built = new JSONClass();
			// Assigning through missing keys creates each object on the way, here a, b and then c.
			built["a"]["b"]["c"].AsBool = true;
			JSONArray list = new JSONArray();
			// Indexing past the end of an empty array adds the element.
			list[0]["x"].AsFloat = 0.1f;
			built["list"] = list;
			JSONNode back = JSON.Parse(built.ToString());
			Assert.True(back["a"]["b"]["c"].AsBool);
			Assert.Equal(0.1f, back["list"][0]["x"].AsFloat);
		}
	}
}
