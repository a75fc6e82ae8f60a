using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System.Reflection;
using Newtonsoft.Json;

//-----------------------------------------------------------------------------
// Class:	LbResource
// 
// Description:	This class represents the game resource manager.
//	It abstracts how files are accessed.  Files can
//	be accessed from native resources or the local file system.
//
//	Names are stored as strings and can contain directories such as:
//		"Data/file.html"
//	
//	When saving asset data to the file system, the Resources path is
//	attached to the front so the resource path is:
//		ROOT + "Data/file.html"
//-----------------------------------------------------------------------------
[AddComponentMenu("GamePlay Systems/Library/Resource Manager")]
public class LbResource : MonoBehaviour 
{
	public enum LoadingMode 
	{ 
		LocalOnly,
		RemoteOnly, 
	};

	public enum ResourceType 
	{ 
		AssetData, 
		PlayerData, 
	};

	public enum Options 
	{ 
		FailIfNotFound, 
		LoadIfNotFound, 
		CreateIfNotFound,
	};

	// required for the Resources model to work
	protected static List<LbPersistentDataTable>		mPDTList = new List<LbPersistentDataTable>();
	protected static JsonSerializerSettings				mJsonSettings = new JsonSerializerSettings() { SerializationBinder = new GameTypesBinder() };


	public static LbPersistentDataTable LoadPersistentDataTable(string name, ResourceType type = ResourceType.AssetData)
	{
		if (mPDTList != null)
		{
			// create new one and load
			LbPersistentDataTable PDT = new LbPersistentDataTable(name, type);
			if (PDT != null)
			{
				PDT.Deserialize();
				mPDTList.Add(PDT);
				return PDT;
			}
		}
		return null;
	}

	public static LbPersistentDataTable AddPersistentDataTable(string name, ResourceType type = ResourceType.AssetData)
	{
		if (mPDTList != null)
		{
			// create a blank one
			LbPersistentDataTable PDT = new LbPersistentDataTable(name, type);
			if (PDT != null)
			{
				mPDTList.Add(PDT);
				return PDT;
			}
		}
		return null;
	}

	public static void RemovePersistentDataTable(string name)
	{
		// find the one to remove
		if (mPDTList != null)
		{
			foreach (LbPersistentDataTable PDT in mPDTList)
			{
				if (PDT.mName == name)
				{
					mPDTList.Remove(PDT);
					break;
				}
			}
		}
	}

	public static void RemoveAllPersistentDataTables()
	{
		if (mPDTList != null)
		{
			mPDTList.Clear();
		}
	}

	public static bool SerializedDataTableExists(string name, ResourceType type = ResourceType.AssetData)
	{
		return LbPersistentDataTable.SerializedDataTableExists(name, type);
	}

	public static LbPersistentDataTable GetPersistentDataTable(string name, ResourceType type, Options options = Options.FailIfNotFound)
	{
		// find if already in list
		if (mPDTList != null)
		{
			// look through the running list
			foreach (LbPersistentDataTable PDT in mPDTList)
			{
				if (PDT.mName == name)
				{
					return PDT;
				}
			}
			
			if (options == Options.LoadIfNotFound)
			{
				// load the table from a file
				LbPersistentDataTable PDT = LoadPersistentDataTable(name, type);  // this puts it in the list
				if (PDT != null)
				{
					// if empty then the file just didn't exist
					if (PDT.KeyCount() == 0)
					{
						// remove it
						RemovePersistentDataTable(name);
						return null;
					}
					return PDT;
				}
			}
			else if (options == Options.CreateIfNotFound)
			{
				return AddPersistentDataTable(name, type);
			}
		}
		
		return null;
	}

	public static void UnmarshallData(LbPersistentDataTable table, object data)
	{
		// get the type
		System.Type dataType = data.GetType();

		// get the fields
		FieldInfo[] fields = dataType.GetFields();
		foreach (FieldInfo field in fields)
		{
			// get the attributes for this field member
			Attribute[] attributes = Attribute.GetCustomAttributes(field);
			foreach (Attribute attribute in attributes)
			{
				// only pick off certain attributes so we don't have to tag each one
				if (!(attribute is LbSerializedData) && !(attribute is LbSerializedDataReadOnly))   
				{
					continue;
				}

				// get the value
				object dataValue = table.GetStandardizedObject(field.Name);
				if (dataValue == null)
				{
					continue;
				}

				// set the value
				try
				{
					field.SetValue(data, dataValue);
				}
				catch (ArgumentException)
				{

				}
			}
		}
	}

	public static void MarshallData(LbPersistentDataTable table, object data)
	{
		// get the fields
		FieldInfo[] fields = data.GetType().GetFields();
		foreach (FieldInfo field in fields)
		{
			// get the attributes for this field member
			Attribute[] attributes = Attribute.GetCustomAttributes(field);
			foreach (Attribute attribute in attributes)
			{
				// only pick off serialized attributes so we don't have to tag each one
				if (!(attribute is LbSerializedData)) 
				{
					continue;
				}

				// get the value from this object
				object fieldValue = field.GetValue(data);
				if (fieldValue == null)   continue;

				// we need to modify how some fields are set
				if (field.FieldType.IsArray)
				{
					table.SetArray(field.Name, fieldValue);
				}
				else if (field.FieldType.IsEnum)
				{
					table.SetInt(field.Name, (int)fieldValue);
				}
				else
				{
					table.SetObject(field.Name, fieldValue);
				}
			}
		}
	}

	public static T LoadAsJSON<T>(string subpathName, ResourceType type = ResourceType.AssetData)
	{
		mJsonSettings.TypeNameHandling = TypeNameHandling.All;
		
		bool bReadFromResources = true;
		
		// read from player folder when on any device
		if (type == ResourceType.PlayerData || Application.isEditor)
		{
			bReadFromResources = false;
		}
		
		if (bReadFromResources)
		{
			// read file from Resources folder; all platforms including Editor
			string resourceName = Path.ChangeExtension(subpathName, null);
			
			TextAsset resourceFile = Resources.Load(resourceName) as TextAsset;
			if (resourceFile != null)
			{
				T deserializedObject = default(T);

				try 
				{       
					deserializedObject = DeserializeJSON<T>(resourceFile.text);
				}

				finally 
				{   
					// release the levels assets to free up the storage
					Resources.UnloadAsset(resourceFile);
				}

				return deserializedObject;
			}
		}
		else
		{
			string fullPathName = string.Empty;
			
			if (type == ResourceType.AssetData)
			{
				fullPathName = Application.dataPath + "/Resources/" + Path.ChangeExtension(subpathName, "json");
			}
			else if (type == ResourceType.PlayerData)
			{
				fullPathName = Application.persistentDataPath + "/" + Path.ChangeExtension(subpathName, "json");
			}
			
			if (File.Exists(fullPathName))
			{
				using (FileStream fileStream = new FileStream(fullPathName, FileMode.Open))
				{
					try 
					{
						// deserialize it
						StreamReader streamReader = new StreamReader(fileStream);
						return JsonConvert.DeserializeObject<T>(streamReader.ReadToEnd(), mJsonSettings);  
					}

					catch (JsonSerializationException) 
					{
						throw;
					}
					catch (JsonReaderException) 
					{
						throw;
					}
				}
			}
		}

		return default(T);
	}

	public static void LoadToObjectAsJSON(string subpathName, object destinationObject, ResourceType type = ResourceType.AssetData)
	{
		mJsonSettings.TypeNameHandling = TypeNameHandling.All;
		
		bool bReadFromResources = true;
		
		// read from player folder when on any device
		if (type == ResourceType.PlayerData || Application.isEditor)
		{
			bReadFromResources = false;
		}
		
		if (bReadFromResources)
		{
			// read file from Resources folder; all platforms including Editor
			string resourceName = Path.ChangeExtension(subpathName, null);
			
			TextAsset resourceFile = Resources.Load(resourceName) as TextAsset;
			if (resourceFile != null)
			{
				try 
				{       
					JsonConvert.PopulateObject(resourceFile.text, destinationObject, mJsonSettings);
				}

				finally 
				{   
					// release the levels assets to free up the storage
					Resources.UnloadAsset(resourceFile);
				}
			}
		}
		else
		{
			string fullPathName = string.Empty;
			
			if (type == ResourceType.AssetData)
			{
				fullPathName = Application.dataPath + "/Resources/" + Path.ChangeExtension(subpathName, "json");
			}
			else if (type == ResourceType.PlayerData)
			{
				fullPathName = Application.persistentDataPath + "/" + Path.ChangeExtension(subpathName, "json");
			}
			
			if (File.Exists(fullPathName))
			{
				using (FileStream fileStream = new FileStream(fullPathName, FileMode.Open))
				{
					try 
					{
						// deserialize it
						StreamReader streamReader = new StreamReader(fileStream);
						JsonConvert.PopulateObject(streamReader.ReadToEnd(), destinationObject, mJsonSettings);
					}
					
					catch (JsonSerializationException) 
					{
						throw;
					}
					catch (JsonReaderException) 
					{
						throw;
					}
				}
			}
		}
	}

	public static void SaveAsJSON(object sourceObject, string subpathName, ResourceType type = ResourceType.AssetData)
	{
		mJsonSettings.TypeNameHandling = TypeNameHandling.All;
		
		string fullPathName = string.Empty;
		
		if (type == ResourceType.AssetData)
		{
			fullPathName = Application.dataPath + "/Resources/" + Path.ChangeExtension(subpathName, "json");
		}
		else if (type == ResourceType.PlayerData)
		{
			fullPathName = Application.persistentDataPath + "/" + Path.ChangeExtension(subpathName, "json");
		}
		
		using (StreamWriter file = new StreamWriter(fullPathName))
		{
			try 
			{
				// serialize it
				file.Write(JsonConvert.SerializeObject(sourceObject, Formatting.None, mJsonSettings));
			}
			
			catch (JsonSerializationException) 
			{
				throw;
			}
			catch (JsonWriterException) 
			{
				throw;
			}
		}
	}

	public static T DeserializeJSON<T>(string jsonObject)
	{
		mJsonSettings.TypeNameHandling = TypeNameHandling.All;
		
		try 
		{       
			return JsonConvert.DeserializeObject<T>(jsonObject, mJsonSettings);
		}
		
		catch (JsonSerializationException) 
		{
			throw;
		}
	}

	// internals

	// the type names in a file may only name the game's own types, and the values and collections that hold them
	protected class GameTypesBinder : Newtonsoft.Json.Serialization.DefaultSerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = base.BindToType(assemblyName, typeName);
			if (!IsGameType(type))
			{
				throw new JsonSerializationException("Type " + typeName + " is not one of the game's types");
			}
			return type;
		}

		static bool IsGameType(Type type)
		{
			if (type.IsArray)
			{
				return IsGameType(type.GetElementType());
			}
			if (type.IsGenericType)
			{
				foreach (Type argument in type.GetGenericArguments())
				{
					if (!IsGameType(argument))   return false;
				}
				type = type.GetGenericTypeDefinition();
			}
			return type.Assembly == typeof(LbResource).Assembly || type.IsPrimitive || type == typeof(string) || type == typeof(object) || type.Namespace == "System.Collections.Generic";
		}
	}

	private static UnityEngine.Object LoadUnityResourceFile(string filename, LoadingMode mode)
	{
		UnityEngine.Object asset = null;

		// local files
		if (mode == LoadingMode.LocalOnly)
		{
			asset = Resources.Load(filename, typeof(TextAsset));
		}

		return asset;  
	}

	public static void SaveTextAssetResource(string filename, byte[] data)
	{
	}
	
	public static void SaveTextAssetResource(string filename, List<byte> dataList)
	{
	}

	//-----------------------------------------------------------------------------
	// Unity Specific Functions
	//-----------------------------------------------------------------------------

	void Start () {
	
	}
	
	void Update () {
	
	}
}
