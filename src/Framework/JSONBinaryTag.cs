/*
 * Binary JSON node tags, each with an explicit value from 1 to 7.
 */
namespace TelmeLor.Framework
{
	public enum JSONBinaryTag
	{
		Array      = 1,
		Class      = 2,
		Value      = 3,
		IntValue   = 4,
		DoubleValue = 5, 
		BoolValue  = 6,
		FloatValue = 7,
	}
}
