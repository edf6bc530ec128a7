using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

namespace TelmeLor.Framework
{
	public static class GameDataStorageSettings
	{
		// The root path of resources folder
		public static string resourcePath = Application.dataPath + "/Resources/";
		// The game path from resource root. ex. "MyGameName/
		public static string gameDataPath = "GameData/";
		
		// The backup path relateve to the resource root. ex. "Backups/"
		public static string backupPath = "GameDataBackup/";
		
		// The editor preference path, but since it save all the games versions, so the game name is used after the string. ex. "TelmeLor_MyGame_AndroidSettings"
		public static string editorPrefPath = "TelmeLor_";
		
		// The data path from the root of Assets folder. ex. "Assets/MyPath/"
		public static string assetPath = "Assets/";
		
		public static List<GameDataStorageBase> registerList;
		
		public static bool isDebug = false;
		
		static GameDataStorageSettings()
		{
			registerList = new List<GameDataStorageBase>();
			// The static constructor runs once, on first access to any member.
			LoadPrefGlobal();
		}
		
		public static string GetPrefPath(string name, string gameName)
		{
			return string.Format("{0}{1}_{2}", editorPrefPath, gameName, name);
		}
		
		public static string GetResourcePath(string name)
		{
			return string.Format("{0}{1}", gameDataPath, name);
		}
		
		public static string GetLocalFilePath(string name)
		{
			return string.Format("{0}{1}{2}.txt", resourcePath, gameDataPath , name);
		}
		
		public static string GetLocalFolderPath(string name)
		{
			return string.Format("{0}{1}{2}/", resourcePath, gameDataPath, name);
		}

		public static string GetLocalFileAssetPath(string name)
		{
			return string.Format("{0}Resources/{1}{2}.txt", assetPath, gameDataPath , name);
		}
		
		public static bool CheckLocalFileExists(string name)
		{
			if(!CheckOrCreateGameDataDirectory())
				return false;
			
			return File.Exists(GetLocalFilePath(name));
		}
		
		public static bool CheckOrCreateGameDataDirectory()
		{
			string fullPath = string.Format("{0}{1}", resourcePath, gameDataPath);
			
			return CheckOrCreateDirectory(fullPath);
		}
		
		// Return true if directory exists
		public static bool CheckOrCreateDirectory(string dirPath)
		{
			// Check existence, create if non-exists
			if(!Directory.Exists(dirPath))
			{
				Directory.CreateDirectory(dirPath);
				// Returns false after creating the folder; callers read false as "the folder was
				// empty or missing", not as an error.
				return false;
			}
			
			return true;
		}
		
		public static bool CleanOrCreateSubGameDataDirectory(string folderName)
		{
			string fullPath = GetLocalFolderPath(folderName);
			
			if(CheckOrCreateDirectory(fullPath))
			{
				// Directory exists, so try cleaning it
				string[] files = Directory.GetFiles(fullPath);

				foreach( string filePath in files )
				{
				    try
					{
				    	File.Delete( filePath );
					}
					
					catch(Exception e)
					{
						// The first failed delete stops the cleanup, so some files may be left
						// behind.
						return false;
					}
				}
				
				return true;
			}
			else
			{
				// Directory created, no files exists
				return true;
			}
		}
		
		public static string[] GetFilePathsFromSubGameDataDirectory(string folderName)
		{
			string fullPath = GetLocalFolderPath(folderName);
			
			if(CheckOrCreateDirectory(fullPath))
			{
				List<string> returnList = new List<string>();
				// Directory exists, so collect its text files
				string[] files = Directory.GetFiles(fullPath);

				foreach( string filePath in files )
				{
				    if(filePath.EndsWith(".txt"))
					{
						returnList.Add(filePath);
					}
				}
				
				return returnList.ToArray();
			}
			else
			{
				return new string[]{};
			}
		}
		
		// Backup the GameData folder
		public static void Backup()
		{
			if(!Directory.Exists(resourcePath + backupPath))
			{
				Directory.CreateDirectory(resourcePath + backupPath);
			}
			
			// The folder name is a timestamp accurate to the second; a second backup within the
			// same second makes File.Copy throw because the files already exist.
			string folderName = DateTime.Now.ToString("yyyyMMdd_HHmmss/");
			
			// Create the backup folder if it doesn't exist yet
			if(!Directory.Exists(resourcePath + backupPath + folderName))
			{
				Directory.CreateDirectory(resourcePath + backupPath + folderName);
			}
			
			// Copy all the game data to the backup folder
			string[] filePaths = Directory.GetFiles(resourcePath + gameDataPath);
			
			foreach(string filePath in filePaths)
			{
				File.Copy(filePath, resourcePath + backupPath  + folderName + Path.GetFileName(filePath));
			}
		}
		
		// Pack all game data from distributed files. Return a list of failed files' name
		public static string[] PackAll()
		{
			List<string> failedList = new List<string>();
			
			foreach(GameDataStorageBase eachStorage in registerList)
			{
				// A storage whose distributed files fail to load is skipped and is added to
				// the failed list.
				if(eachStorage.LoadFromDistributedFiles())
				{
					if(!eachStorage.SaveToPackedFile())
					{
						failedList.Add(eachStorage.Name);
					}
				}
				else
				{
					failedList.Add(eachStorage.Name);
				}
			}
			
			return failedList.ToArray();
		}
		
		public static string[] GetAllPackedGameDataPath()
		{
			List<string> returnList = new List<string>();
			
			foreach(GameDataStorageBase eachStorage in registerList)
			{
				returnList.Add(GetLocalFileAssetPath(eachStorage.Name));
			}
			
			return returnList.ToArray();
		}
		
		public static bool RegisterStorage(GameDataStorageBase storage)
		{
			// Registering the same storage again is rejected, and its preferences are not loaded a
			// second time.
			if(registerList.Contains(storage))
			{
				return false;
			}
			
			registerList.Add(storage);

			LoadPref(storage);
			return true;
		}
		
		public static void UnregisterStorage(GameDataStorageBase storage)
		{
			registerList.Remove(storage);
		}
		
		public static void SavePref()
		{
		}
		
		public static void LoadPrefGlobal()
		{
		}
		
		public static void LoadPref(GameDataStorageBase storage)
		{
		}
	}
}
