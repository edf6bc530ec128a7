/*
 * Supported languages with explicit codes 1 to 12; Unknown is 0, the default value.
 */
namespace TelmeLor.Framework
{
	public enum LanguageOption
	{
		Unknown = 0,
		English_US = 1,
		French = 2,
		Spanish_Latam = 3,
		Portuguese_Brazilian = 4,
		English_UK = 5,
		Italian = 6,
		German = 7,
		Spanish = 8,
		Polish = 9,
		Portuguese = 10,
		Russian = 11,
		Japanese = 12,
	}
}
