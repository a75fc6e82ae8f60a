/*
 * Keeps a key-to-value table in a Hashtable and saves it to, or loads it from, one file with
 * BinaryFormatter. The constructor fixes the storage kind and name, and SetFileName builds the
 * full path from them under either the Resources folder or the persistent data folder. Every
 * setter, and each getter given a default for a missing key, marks the table as changed; Serialize
 * writes only when that mark is set. Deserialize replaces the whole table with what it reads. A
 * separate text form writes each pair as "key : value : type", with pairs joined by " ; ".
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using UnityEngine;

public class LbPersistentDataTable
{
	private const string PARAMETERS_SEPERATOR 	= ";";
	private const string KEY_VALUE_SEPERATOR 		= ":";

	/// <summary>
	/// Until SetFileName runs, both the name and mPathName point at PlayerPrefs.bytes in the
	/// persistent data folder, while mType keeps its default of AssetData.
	/// </summary>
	public string 						mName 				= "PlayerPrefs.bytes";
	public LbResource.ResourceType 		mType;

	private Hashtable					mDataTable			= new Hashtable();

	private string						mSerializedOutput 	= string.Empty;
	private string						mSerializedInput 	= string.Empty;
	private string						mPathName			= Application.persistentDataPath + "/" + "PlayerPrefs.bytes";

	private bool						mbTableChanged		= false;


	public LbPersistentDataTable()
	{ 
	}

	
	///////////////////////////////////////////////////////////////////////
	// public functions
	///////////////////////////////////////////////////////////////////////
	public LbPersistentDataTable(string name, LbResource.ResourceType type)
	{ 
		// mType must be set first because SetFileName picks the folder from it.
		mType = type;
		SetFileName(name);
	}

	public static bool SerializedDataTableExists(string name, LbResource.ResourceType type)
	{
		// For any other type, name is checked as a path just as it is given.
		string pathName = name;
		if (type == LbResource.ResourceType.AssetData)
		{
			pathName = Application.dataPath + "/Resources/" + name;
		}
		else if (type == LbResource.ResourceType.PlayerData)
		{
			pathName = Application.persistentDataPath + "/" + name;
		}

		if (File.Exists(pathName))   return true;  // already exists

		return false;
	}

	public void SetFileName(string name) 
	{ 
		// A null or empty name leaves the previous name and path in place.
		if (!string.IsNullOrEmpty(name))
		{
			mName = name;
			
			if (mType == LbResource.ResourceType.AssetData)
			{
				mPathName = Application.dataPath + "/Resources/" + name;
			}
			else if (mType == LbResource.ResourceType.PlayerData)
			{
				mPathName = Application.persistentDataPath + "/" + name;
			}
		}
	}
	
	
	public int KeyCount()	
	{ 
		return mDataTable.Count;
	}

	
	public bool HasKey(string key) 
	{ 
		return mDataTable.ContainsKey(key);
	}

	public void DeleteKey(string key) 
	{ 
		mDataTable.Remove(key);
		mbTableChanged = true;
	}

	public void Clear() 
	{ 
		mDataTable.Clear(); 
		mbTableChanged = true;
	}
	
	public void SetString(string key, string value) 
	{ 
		// Hashtable.Add throws on a duplicate key, so removing first turns Add into a replace.
		// Remove on an absent key does nothing. Each setter below follows this same pattern.
		mDataTable.Remove(key);
		mDataTable.Add(key, value);
		mbTableChanged = true;
	}
	
	public void SetInt(string key, int value) 
	{ 
		mDataTable.Remove(key);
		mDataTable.Add(key, value);
		mbTableChanged = true;
	}
	
	public void SetFloat(string key, float value) 
	{ 
		mDataTable.Remove(key);
		mDataTable.Add(key, value);
		mbTableChanged = true;
	}
	
	public void SetBool(string key, bool value) 
	{ 
		mDataTable.Remove(key);
		mDataTable.Add(key, value);
		mbTableChanged = true;
	}

	public void SetObject(string key, object value)
	{
		mDataTable.Remove(key);
		mDataTable.Add(key, value);
		mbTableChanged = true;
	} 
	
	public void SetArray(string key, object value) 
	{ 
		SetObject(key, value);
	}
	
	public object GetArray(string key) 
	{ 
		return GetObject(key);
	}
	
	public object GetObject(string key) 
	{
		if (mDataTable.ContainsKey(key))
		{
			return mDataTable[key];
		}

		return null;
	}

	public object GetStandardizedObject(string key)
	{
		if (mDataTable.ContainsKey(key))
		{
			// Int16 and Int64 become Int32, and Double and Decimal become Single, so
			// LbResource.UnmarshallData can hand the value to int or float fields. For example, a
			// stored long 5 comes out as int 5. An Int64 outside the Int32 range makes
			// Convert.ToInt32 throw OverflowException.
			TypeCode valueTypeIdentifier = Type.GetTypeCode(mDataTable[key].GetType());

			// On some platforms we need to massage the data types so it checks out properly.
			switch (valueTypeIdentifier)
			{
			case TypeCode.Int16:
				return Convert.ToInt32(mDataTable[key]);
				
			case TypeCode.Int64:
				return Convert.ToInt32(mDataTable[key]);
				
			case TypeCode.Double:
				return Convert.ToSingle(mDataTable[key]);
				
			case TypeCode.Decimal:
				return Convert.ToSingle(mDataTable[key]);
				
			default:
				return mDataTable[key];
			}
		}
		
		return null;
	}
	
	public string GetString(string key) 
	{ 
		if (mDataTable.ContainsKey(key))
		{
			// Any stored type is turned into text, so an int 5 yields "5".
			return mDataTable[key].ToString();
		}

		return null;
	}
	
	public string GetString(string key, string defaultValue) 
	{ 
		if (mDataTable.ContainsKey(key))
		{
			return mDataTable[key].ToString();
		}

		// The default is stored and marked as a change, so the next Serialize writes it. The
		// getters without a default leave the table untouched.
		mDataTable.Add(key, defaultValue);
		mbTableChanged = true;
		return defaultValue;
	}	
	
	public int GetInt(string key) 
	{ 
		if (mDataTable.ContainsKey(key))
		{
			return Convert.ToInt32(mDataTable[key]);
		}
		
		return 0;
	}
	
	public int GetInt(string key, int defaultValue) 
	{ 
		if (mDataTable.ContainsKey(key))
		{
			return Convert.ToInt32(mDataTable[key]);
		}
		
		mDataTable.Add(key, defaultValue);
		mbTableChanged = true;
		return defaultValue;
	}
	
	public float GetFloat(string key) 
	{ 
		if (mDataTable.ContainsKey(key))
		{
			return Convert.ToSingle(mDataTable[key]);
		}
		
		return 0.0f;
	}
	
	public float GetFloat(string key, float defaultValue) 
	{ 
		if (mDataTable.ContainsKey(key))
		{
			return Convert.ToSingle(mDataTable[key]);
		}
		
		mDataTable.Add(key, defaultValue);
		mbTableChanged = true;
		return defaultValue;
	}
	
	public bool GetBool(string key) 
	{ 
		if (mDataTable.ContainsKey(key))
		{
			return Convert.ToBoolean(mDataTable[key]);
		}
		
		return false;
	}
	
	public bool GetBool(string key, bool defaultValue) 
	{ 
		if (mDataTable.ContainsKey(key))
		{
			return Convert.ToBoolean(mDataTable[key]);
		}
		
		mDataTable.Add(key, defaultValue);
		mbTableChanged = true;
		return defaultValue;
	}

	// binary
	public void Serialize()
	{
		// Nothing is written unless a change has been made. FileMode.Create replaces any existing
		// file whole.
		if (mbTableChanged)
		{
			using (FileStream fs = new FileStream(mPathName, FileMode.Create))
			{
				BinaryFormatter bf = new BinaryFormatter();
				try 
				{
					bf.Serialize(fs, mDataTable);
				}
				catch (SerializationException) 
				{
					throw;
				}
			}
		}
	}
	
	public void Deserialize()
	{
		// Resources are used only for AssetData outside the editor. Player data, and any table
		// read in the editor, come from mPathName.
		bool bReadFromResources = true;

		// read from player folder when on any device
		if (mType == LbResource.ResourceType.PlayerData || Application.isEditor)
		{
			bReadFromResources = false;
		}
		
		if (bReadFromResources)
		{
			// read file from Resources folder; all platforms including Editor
			string resourceName = System.IO.Path.ChangeExtension(mName, null);
			
			// Resources.Load takes names without an extension, so "PlayerPrefs.bytes" is first
			// changed to "PlayerPrefs".
			TextAsset resourceFile = Resources.Load(resourceName) as TextAsset;
			if (resourceFile != null)
			{	
				try 
				{
					MemoryStream stream = new MemoryStream(resourceFile.bytes);
					BinaryFormatter bf = new BinaryFormatter();
					mDataTable = (Hashtable) bf.Deserialize(stream);
				}
				
				catch (SerializationException) 
				{
					throw;
				}
				finally
				{
					Resources.UnloadAsset(resourceFile);
				}
			}
		}

		// on all platforms open from player folder
		else	
		{
			// A missing file leaves the table as it was, which is empty for a new table.
			// LbResource.GetPersistentDataTable treats that empty result as a missing file.
			if (File.Exists(mPathName))
			{
				using (FileStream fs = new FileStream(mPathName, FileMode.Open))
				{
					try 
					{
						BinaryFormatter bf = new BinaryFormatter();
						mDataTable = (Hashtable) bf.Deserialize(fs);
					}

					catch (SerializationException) 
					{
						throw;
					}
				}
			}
		}
	}

	// back end
	private void ConvertTableToOutputString()
	{
		IDictionaryEnumerator enumerator = mDataTable.GetEnumerator();
		while (enumerator.MoveNext() == true)
		{
			// The separator goes only between pairs; the first pair is written without it because
			// the output still starts empty.
			if (mSerializedOutput != string.Empty)
			{
				mSerializedOutput += " " + PARAMETERS_SEPERATOR + " ";
			}

			// For example, a key "level" holding int 3 becomes "level : 3 : System.Int32". The
			// trailing type name lets GetTypeValue rebuild the value.
			mSerializedOutput += EscapeNonSeperators(enumerator.Key.ToString()) +
				" " + KEY_VALUE_SEPERATOR + " " + 
				EscapeNonSeperators(enumerator.Value.ToString()) + 
				" " + KEY_VALUE_SEPERATOR + " " +
				enumerator.Value.GetType();

		}
	}
	
	private void ConvertInputStringToTable()
	{
		string[] pairArray = mSerializedInput.Split(new string[] { " " + PARAMETERS_SEPERATOR + " " }, StringSplitOptions.None);

		for (int i = 0; i < pairArray.Length; ++i)
		{
			// After this split, index 0 holds the key, index 1 the value and index 2 the type
			// name.
			string[] keyValueArray = pairArray[i].Split(new string[]{" " + KEY_VALUE_SEPERATOR + " "}, StringSplitOptions.None);
			mDataTable.Add(DeEscapeNonSeperators(keyValueArray[0]), GetTypeValue(keyValueArray[2], DeEscapeNonSeperators(keyValueArray[1])));
		}
	}

	// escape non-seperator \\: and add back later.  We don't want to confuse ";" and ":" with the above 
	//  seperators, so escape them first
	private string EscapeNonSeperators(string inputToEscape)
	{
		// For example, "a:b;c" becomes "a\:b\;c", so a bare ":" or ";" in the data can no longer
		// form " : " or " ; ".
		inputToEscape = inputToEscape.Replace(KEY_VALUE_SEPERATOR, "\\" + KEY_VALUE_SEPERATOR);
		inputToEscape = inputToEscape.Replace(PARAMETERS_SEPERATOR, "\\" + PARAMETERS_SEPERATOR);
		return inputToEscape;
	}

	private string DeEscapeNonSeperators(string inputToDeEscape)
	{
		inputToDeEscape = inputToDeEscape.Replace("\\" + KEY_VALUE_SEPERATOR, KEY_VALUE_SEPERATOR);
		inputToDeEscape = inputToDeEscape.Replace("\\" + PARAMETERS_SEPERATOR, PARAMETERS_SEPERATOR);
		return inputToDeEscape;
	}

	public object GetTypeValue(string typeName, string value)
	{
		// Only these four type names are recognised; any other type name gives null.
		if (typeName == "System.String")
		{
			return value.ToString();
		}
		else if (typeName == "System.Int32")
		{
			return Convert.ToInt32(value);
		}
		else if (typeName == "System.Boolean")
		{
			return Convert.ToBoolean(value);
		}
		else if (typeName == "System.Single")
		{
			return Convert.ToSingle(value);
		}

		return null;
	}
}
