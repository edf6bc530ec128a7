/*
 * Load or save result codes; NOT_INITIALIZED is zero, so it is the default.
 */
namespace TelmeLor.Complementary
{
	public enum LoadSaveState
	{
		NOT_INITIALIZED = 0,
	    SUCCESS,
	    NO_FREE_SPACE,
	    NOT_OWNER,
	    CORRUPT_DATA
	}
}
