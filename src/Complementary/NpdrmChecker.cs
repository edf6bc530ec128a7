using System.Runtime.InteropServices;

namespace TelmeLor.Complementary
{
	public static class NpdrmChecker
	{
		public static bool CheckKey()
		{
			// Always returns true. The native checkKey import is never called.
			return true;
		}
		
		public static void Init()
		{
			CheckCallback();
		}
		
		private static void CheckCallback()
		{
			// isValid stays false until Init runs.
			isValid = CheckKey();
		}
		
		public static bool isValid = false;
		
		[DllImport("PS3_PPU_Blank", EntryPoint = "checkKey")]
		private static extern bool checkKey();
	}
}
