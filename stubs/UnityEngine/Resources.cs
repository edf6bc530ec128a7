// Stand-in for the Unity engine's Resources, TextAsset and AssetBundle: text assets come from the Resources folder beside the program; art the project does not hold is a blank placeholder.
using System;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		internal static Object Placeholder(string path, Type type)
		{
			string name = Path.GetFileNameWithoutExtension(path);
			Debug.Log("Placeholder " + type.Name + " for " + path + ": the art is not part of this build.");
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				GameObject go = new GameObject(name);
				GameObject.all.Remove(go);
				return go;
			}
			Object o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		static TextAsset LoadText(string path)
		{
			string dir = Path.GetDirectoryName(Path.Combine(root, path));
			if (!Directory.Exists(dir))
				return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
			{
				return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
			}
			return null;
		}

		public static Object Load(string path)
		{
			return LoadText(path);
		}

		public static Object Load(string path, Type type)
		{
			TextAsset text = LoadText(path);
			if (text != null && type.IsInstanceOfType(text))
				return text;
			// Unity's Resources.Load gives null when the asset is missing; this stub gives null
			// only when a TextAsset is asked for, and any other type gets a blank placeholder.
			return type == typeof(TextAsset) ? null : Placeholder(path, type);
		}

		public static Object[] LoadAll(string path, Type type)
		{
			// This is always empty here, whatever the folder holds, whereas Unity's LoadAll
			// returns the assets found at the path.
			return (Object[])Array.CreateInstance(type, 0);
		}

		public static Object LoadAssetAtPath(string assetPath, Type type)
		{
			return Placeholder(assetPath, type);
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { isDone = true };
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	/// <summary>
	/// The asset bundles are art the project does not hold: every bundle is empty and its loads give placeholders.
	/// </summary>
	public class AssetBundle : Object
	{
		public static AssetBundle CreateFromFile(string path)
		{
			Debug.Log("Placeholder bundle for " + path + ": the bundles are not part of this build.");
			return new AssetBundle { name = Path.GetFileNameWithoutExtension(path) };
		}

		public Object Load(string name, Type type)
		{
			return Resources.Placeholder(name, type);
		}

		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			return new AssetBundleRequest { asset = Load(name, type), isDone = true };
		}

		public Object[] LoadAll()
		{
			return new Object[0];
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}
}
