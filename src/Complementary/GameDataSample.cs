/*
 * Defines a sample game data type that holds only a name, and a storage subclass that turns each
 * entry into a JSON object with a single "name" field and reads it back the same way; Clone
 * returns a new instance with the same name.
 */
namespace TelmeLor.Complementary
{
	using TelmeLor.Framework;

	public class GameDataSample : GameDataBase
	{
		public GameDataSample()
		{
			name = "New Sample";
		}

		public override object Clone()
		{
			return new GameDataSample()
			{
				name	= this.name
			};
		}
	}

	public class GameDataSampleStorage : GameDataDictionaryStorage<GameDataSample>
	{
		public GameDataSampleStorage(string dataName) : base(dataName)
		{
		}

		public override JSONNode DataToJsonNode(GameDataSample data)
		{
			JSONClass jc				= new JSONClass();
			jc["name"]					= data.name;
			return jc;
		}

		public override GameDataSample JsonNodeToData(JSONNode json)
		{
			GameDataSample gData		= new GameDataSample();
			gData.name					= json["name"].Value;
			return gData;
		}
	}
}
