/*
 * Loads and saves game data as JSON text, either as one packed text file per storage or as one
 * file per entry. GameDataStorageBase holds the shared file and Resources plumbing. Its paths come
 * from GameDataStorageSettings, under Application.dataPath/Resources/GameData/. GameDataStorage<T>
 * keeps a single object, and GameDataDictionaryStorage<T> keeps named GameDataBase entries.
 * Subclasses supply the JSON conversion through DataToJsonNode and JsonNodeToData, while ToString
 * and Parse handle the whole document. After any failed load, each subclass resets its data to a
 * fresh empty value.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

namespace TelmeLor.Framework
{
	// A base data that contains a name(string) field.
	// So that data type can be accessed by the name.
	public abstract class GameDataBase : ICloneable
	{
		/// <summary>
		/// Serves as the dictionary key in GameDataDictionaryStorage and, when saving per entry,
		/// indirectly names the entry's file.
		/// </summary>
		public string name;
		
		public abstract object Clone();
	}
	
	// A common game data storage, it can store anything.
	// Load() loads the packed data from the resources folder once.
	public abstract class GameDataStorageBase
	{
		/// <summary>
		/// Used both as the Resources path suffix (GameData/dataName) and as the local file or
		/// folder name.
		/// </summary>
		protected string dataName;
		protected bool isLoaded;
		
		public abstract override string ToString();
		public abstract bool Parse(string text);
		
		public GameDataStorageBase(string dataName)
		{
			this.dataName = dataName;
		}
		
		public string Name { get { return dataName; } }
		
		public virtual bool Save()
		{
			return SaveToPackedFile();
		}
		
		/// <summary>
		/// isLoaded becomes true only after a successful load, so once loaded, later calls return
		/// at once without reading again. A failed load is retried on the next call.
		/// </summary>
		public virtual bool Load()
		{
			if(!isLoaded)
				isLoaded = LoadFromPackedResource();
			
			return isLoaded;
		}
		
		/// <summary>
		/// Serializes through the subclass's ToString, makes sure the GameData folder exists, and
		/// then writes GameData/dataName.txt.
		/// </summary>
		public virtual bool SaveToPackedFile()
		{
			string data = ToString();
			
			GameDataStorageSettings.CheckOrCreateGameDataDirectory();
			return SaveToLocalFile(GameDataStorageSettings.GetLocalFilePath(dataName), data);
		}
		
		public virtual bool LoadFromPackedResource()
		{
			// Reads through Resources rather than the file system, so the path has no Resources
			// prefix and no .txt extension.
			string data = LoadFromResource(GameDataStorageSettings.GetResourcePath(dataName));
			
			if(data == null)
			{
				return false;
			}
				
			return Parse(data);
		}
		
		public virtual bool LoadFromPackedFile()
		{
			// CheckLocalFileExists also creates the GameData folder if it is missing, and then
			// reports false.
			if(!GameDataStorageSettings.CheckLocalFileExists(dataName))
				return false;
			
			string data = LoadFromLocalFile(GameDataStorageSettings.GetLocalFilePath(dataName));
			
			if(data == null)
			{
				return false;
			}
				
			return Parse(data);
		}
		
		public virtual bool SaveToDistributedFiles()
		{
			return SaveToPackedFile();
		}
		
		public virtual bool LoadFromDistributedFiles()
		{
			return LoadFromPackedFile();
		}
		
		/// <summary>
		/// Any exception while opening or writing ends the save with false instead of propagating.
		/// </summary>
		protected virtual bool SaveToLocalFile(string filePath, string data)
		{
			// Try saving the file
			try
		    {
		        var textWriter = new StreamWriter( filePath );
		 
				if(textWriter == null)
				{
					return false;
				}
		        textWriter.Write( data );
		        textWriter.Flush();
		        textWriter.Close();
		    }
		    catch( Exception e )
		    {
				return false;
		    }
			
			return true;
		}
		
		/// <summary>
		/// Reads the whole file. An exception (missing file, access error) yields null, which
		/// callers treat as a failed load.
		/// </summary>
		protected virtual string LoadFromLocalFile(string filePath)
		{
			try
		    {
		        var textReader = new StreamReader(filePath);
		 
				if(textReader == null)
				{
					return null;
				}
		        string content = textReader.ReadToEnd();
				textReader.Close();
				
				return content;
		    }
		    catch( Exception e )
		    {
				return null;
		    }
		}
		
		protected virtual string LoadFromResource(string resourcePath)
		{
			TextAsset textAsset = (TextAsset)Resources.Load(resourcePath, typeof(TextAsset));
			
			if(textAsset == null)
			{
				return null;
			}
			
			return textAsset.text;
		}
	}
	
	/// <summary>
	/// Holds one object of type T, which starts as new T() so Data is never left at its default
	/// after construction.
	/// </summary>
	public abstract class GameDataStorage<T> : GameDataStorageBase where T : new()
	{
		protected T data;
		
		public GameDataStorage(string dataName) : base(dataName)
		{
			data = new T();
		}
		
		public T Data { get { return data; } 
			set { data = value; } }
		
		/// <summary>
		/// On failure, data is replaced with a fresh T, so callers never keep half-parsed or stale
		/// content after a reported failure.
		/// </summary>
		public override bool LoadFromPackedFile()
		{
			if(!base.LoadFromPackedFile())
			{
				data = new T();
				return false;
			}
			
			return true;
		}
		
		public override bool LoadFromPackedResource()
		{
			if(!base.LoadFromPackedResource())
			{
				data = new T();
				return false;
			}
			
			return true;
		}
		
		public override string ToString()
		{
			return DataToJsonNode(data).ToString();
		}
		
		/// <summary>
		/// When JsonNodeToData returns null, data is reset to new T() and Parse reports false. For
		/// a value-type T that null check never matches.
		/// </summary>
		public override bool Parse(string text)
		{
			JSONNode node = JSONNode.Parse(text);
			data = JsonNodeToData(node);
			
			if(data == null)
			{
				data = new T();
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// The defaults produce empty JSON and default(T), so a subclass must override both methods
		/// for saving and loading to carry any data.
		/// </summary>
		public virtual JSONNode DataToJsonNode(T data)
		{
			return string.Empty;
		}
		
		public virtual T JsonNodeToData(JSONNode json)
		{
			return default(T);
		}
	}
	
	/// <summary>
	/// Stores entries by their name field. Save writes one file per entry, while Load reads the
	/// single packed resource.
	/// </summary>
	public abstract class GameDataDictionaryStorage<T> : GameDataStorageBase where T : GameDataBase, new()
	{
		protected Dictionary<string, T> dataDictionary;
		
		public GameDataDictionaryStorage(string dataName) : base(dataName)
		{
			dataDictionary = new Dictionary<string, T>();
		}
		
		public Dictionary<string, T> DataDictionary { get { return dataDictionary; } }
		public int Count { get { return dataDictionary.Count; } }
		
		public T this[string name]
		{
			get { return GetData(name); }
		}
		
		public List<string> DataNames { get { return new List<string>(dataDictionary.Keys); } }

		public T GetData(string name)
		{
			T returnData;
			
			if(!dataDictionary.TryGetValue(name, out returnData))
			{
				return null;
			}
			
			return returnData;
		}
		
		public bool TryGetData(string name, out T data)
		{
			return dataDictionary.TryGetValue(name, out data);
		}

		/// <summary>
		/// Refuses a duplicate name and returns false, so an existing entry is never overwritten.
		/// Replacing an entry means calling Remove and then Add.
		/// </summary>
		public bool Add(T data)
		{
			if(dataDictionary.ContainsKey(data.name))
			{
				return false;
			}
			
			dataDictionary[data.name] = data;
			return true;
		}
		
		public T Remove(string name)
		{
			if(!dataDictionary.ContainsKey(name))
			{
				return null;
			}
			
			T returnValue =  dataDictionary[name];
			dataDictionary.Remove(name);
			
			return returnValue;
		}
		
		public bool Contains(string name)
		{
			return dataDictionary.ContainsKey(name);
		}
		
		// Overides
		public override bool Save()
		{
			return SaveToDistributedFiles();
		}
		
		public override bool Load()
		{
			if(!isLoaded)
				isLoaded = LoadFromPackedResource();
			
			return isLoaded;
		}
		
		public override bool LoadFromPackedFile()
		{
			if(!base.LoadFromPackedFile())
			{
				dataDictionary = new Dictionary<string, T>();
				return false;
			}
			
			return true;
		}
		
		public override bool LoadFromPackedResource()
		{
			if(!base.LoadFromPackedResource())
			{
				dataDictionary = new Dictionary<string, T>();
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Empties the dataName subfolder first, so entries removed from the dictionary leave no
		/// stale files. Each entry goes to GameData/dataName/key.txt. The &amp;= keeps writing the
		/// rest after a failure, and the method reports false if any write failed.
		/// </summary>
		public override bool SaveToDistributedFiles()
		{
			bool checkPoint = true;
			
			if(!GameDataStorageSettings.CleanOrCreateSubGameDataDirectory(dataName))
			{
				return false;
			}
			
			foreach(string key in dataDictionary.Keys)
			{
				string text = DataToJsonNode(dataDictionary[key]).ToString();
				string filePath = GameDataStorageSettings.GetLocalFilePath(string.Format("{0}/{1}", dataName, key));
				
				checkPoint &= SaveToLocalFile(filePath, text);
			}
			
			return checkPoint;
		}
		
		/// <summary>
		/// Reads every .txt file in the subfolder and keys each entry by its parsed name, not by
		/// its file name. The dictionary is not cleared first, so existing entries stay and entries
		/// with the same name are replaced.
		/// </summary>
		public override bool LoadFromDistributedFiles()
		{
			bool checkPoint = true;
			
			string[] filePaths = GameDataStorageSettings.GetFilePathsFromSubGameDataDirectory(dataName);
			
			foreach(string filePath in filePaths)
			{
				string text = LoadFromLocalFile(filePath);
				if(text == null)
				{
					checkPoint = false;
					continue;
				}
				
				JSONNode node = JSONNode.Parse(text);

				T data = JsonNodeToData(node);
				
				if(data != null)
				{
					dataDictionary[data.name] = data;
				}
				else
				{
					checkPoint = false;
				}
			}
			
			return checkPoint;
		}
		
		/// <summary>
		/// Produces one JSON object whose keys are the dictionary keys. Parse reads that shape back
		/// child by child.
		/// </summary>
		public override string ToString()
		{
			JSONClass jsonClass = new JSONClass();
			
			foreach(string key in dataDictionary.Keys)
			{
				jsonClass[key] = DataToJsonNode(dataDictionary[key]);
			}
			
			return jsonClass.ToString();
		}
		
		/// <summary>
		/// Clears the dictionary first, then adds each child that converts. A child that yields
		/// null sets the result to false but does not stop the rest from loading.
		/// </summary>
		public override bool Parse(string text)
		{
			dataDictionary.Clear();
			
			JSONNode node = JSONNode.Parse(text);
			bool checkPoint = true;
			
			foreach(JSONNode eachNode in node.Childs)
			{
				T data = JsonNodeToData(eachNode);
				
				if(data != null)
				{
					dataDictionary[data.name] = data;
				}
				else
				{
					checkPoint = false;
				}
			}
			
			return checkPoint;
		}
		
		public virtual JSONNode DataToJsonNode(T data)
		{
			return string.Empty;
		}
		
		/// <summary>
		/// Returning null makes every entry count as a failure in Parse and
		/// LoadFromDistributedFiles until a subclass overrides this.
		/// </summary>
		public virtual T JsonNodeToData(JSONNode json)
		{
			return null;
		}
	}
}
