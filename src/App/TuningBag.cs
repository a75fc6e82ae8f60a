using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Wrapper for dictionary-like object that holds game tuning data for a particular version.
/// the bag object holds all the tuning data as a dictionary of string key,value pairs
/// The object serializes to JSON and can be created from a JSON string.
/// </summary>
public class TuningBag
{
	//Bag is serialized as a BagData object
	private class BagData
	{
		public BagData() { }

		public int Version { get; set; }

		public Dictionary<string,string> Bag
		{
			get
			{
				return _backingDictionary;
			}
			set
			{
				_backingDictionary = value;
			}
		}

		private Dictionary<string, string> _backingDictionary = new Dictionary<string,string>();
	}

	
	//String is a raw serialized data string, JSON.
	public TuningBag(string rawBagContents)
	{
		// A null or empty string gives an empty bag with Version 0 instead of parsing.
		if(string.IsNullOrEmpty(rawBagContents))
		{
			_bag = new BagData();
		}
		else
		{
			_bag = JsonConvert.DeserializeObject<BagData>(rawBagContents);
		}
	}

	public bool ContainsKey(string key)
	{
		return _bag.Bag.ContainsKey(key);
	}

	public string GetString(string key)
	{
		// A missing key and a stored empty string both return empty, so use ContainsKey to tell
		// them apart.
		return _bag.Bag.ContainsKey(key) ? _bag.Bag[key] : string.Empty;
	}

	public void SetString(string key, string value)
	{
		_bag.Bag[key] = value;
	}

	public int GetInt(string key)
	{
		// A missing key reads as 0, and a stored value that isn't an integer makes int.Parse
		// throw.
		return _bag.Bag.ContainsKey(key) ? int.Parse(_bag.Bag[key]) : 0;
	}

	public void SetInt(string key, int value)
	{
		_bag.Bag[key] = value.ToString();
	}

    public float GetFloat(string key)
    {
        return _bag.Bag.ContainsKey(key) ? float.Parse(_bag.Bag[key]) : 0.0f;
    }

    public void SetFloat( string key, float value )
    {
        _bag.Bag[key] = value.ToString();
    }

	public void SaveBagToDisk(string filePath)
	{		
		using(StreamWriter sw = new StreamWriter(filePath))
		{
			// The BagData wrapper is written, so Version is saved with Bag and the file overwrites
			// any existing one.
			sw.Write(JsonConvert.SerializeObject(_bag, Formatting.Indented));
		}
	}

	private readonly BagData _bag;
}
