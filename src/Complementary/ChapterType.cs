/*
 * Chapter kinds; Empty is -1, so Story, Challenge and Tutorial take 0, 1 and 2.
 */
namespace TelmeLor.Complementary
{
	public enum ChapterType
	{
		Empty = -1,
		Story,
		Challenge,
		Tutorial
	}
}
