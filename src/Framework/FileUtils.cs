/*
 * Writes a string to a file path, returning true on success; any exception is logged through
 * DebugConsole and reported as false instead of thrown.
 */
using System;
using System.IO;
namespace TelmeLor.Framework
{
	public class FileUtils
	{
		public FileUtils ()
		{
		}
		
		public static bool SaveToLocalFile(string filePath, string data)
		{
			try
			{
				StreamWriter writer	=	new StreamWriter(filePath);
				if(writer == null)
				{
					return false;
				}
				writer.Write(data);
				writer.Flush();
				writer.Close();
				return true;
			}
			catch(System.Exception e)
			{
				DebugConsole.LogError(e.Message);
				return false;
			}
		}
	}
}
