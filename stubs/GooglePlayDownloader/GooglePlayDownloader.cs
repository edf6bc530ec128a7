// Stand-in for the Google Play OBB downloader plugin: the expansion folder is a folder under Application.persistentDataPath, and the download writes the main expansion file there.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	const string MainOBBName = "main.1.game.obb";

	public static string GetExpansionFilePath()
	{
		return Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "obb")).FullName;
	}

	public static string GetMainOBBPath(string expPath)
	{
		string path = Path.Combine(expPath, MainOBBName);
		return File.Exists(path) ? path : null;
	}

	public static void FetchOBB()
	{
		string path = Path.Combine(GetExpansionFilePath(), MainOBBName);
		File.WriteAllBytes(path, new byte[0]);
		Debug.Log("GooglePlayDownloader: fetched " + path);
	}
}
