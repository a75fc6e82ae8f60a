// Stand-in for the Parse SDK for Unity: ParseObject, a local key-value object. SaveAsync writes it to a plain
// local stand-in of the Parse server (parse-server.json under Application.persistentDataPath); no network.
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Parse
{
	public class ParseObject
	{
		internal readonly Dictionary<string, object> mFields = new Dictionary<string, object>();
		// The server's own keys of the record, which are not fields of the object: "authData", "password".
		internal readonly JObject mServerKeys = new JObject();

		public ParseObject(string className) { ClassName = className; }

		public string ClassName { get; private set; }
		public string ObjectId { get; internal set; }

		public object this[string key]
		{
			get { lock (mFields) return mFields[key]; }
			set { lock (mFields) mFields[key] = value; }
		}

		public bool ContainsKey(string key) { lock (mFields) return mFields.ContainsKey(key); }

		// Values read back from the server are plain JSON values (long, double, string, DateTime, List<object>,
		// Dictionary<string, object>); Get<T> converts them to the type asked for.
		public T Get<T>(string key)
		{
			object value = this[key];
			if (value is T) return (T)value;
			return value == null ? default(T) : JToken.FromObject(value).ToObject<T>();
		}

		public Task SaveAsync()
		{
			ParseServer.Save(this);
			return Task.CompletedTask;
		}
	}

	// The local stand-in of the Parse server: one JSON file, { className: { objectId: { field: value } } }.
	// "objectId", "authData" and "password" (a hash) are the server's own keys in a record.
	internal static class ParseServer
	{
		static readonly object sLock = new object();

		static string FilePath { get { return System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "parse-server.json"); } }

		static JObject Load()
		{
			string file = FilePath;
			return System.IO.File.Exists(file) ? JObject.Parse(System.IO.File.ReadAllText(file)) : new JObject();
		}

		internal static void Save(ParseObject obj)
		{
			lock (sLock)
			{
				JObject db = Load();
				JObject table = db[obj.ClassName] as JObject;
				if (table == null) db[obj.ClassName] = table = new JObject();
				if (obj.ObjectId == null) obj.ObjectId = obj.ClassName.TrimStart('_') + (table.Count + 1);
				JObject record = new JObject();
				record["objectId"] = obj.ObjectId;
				record.Merge(obj.mServerKeys);
				lock (obj.mFields)
					foreach (KeyValuePair<string, object> field in obj.mFields)
						record[field.Key] = field.Value == null ? JValue.CreateNull() : JToken.FromObject(field.Value);
				table[obj.ObjectId] = record;
				System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(FilePath));
				System.IO.File.WriteAllText(FilePath, db.ToString());
			}
		}

		// Every record of the class, as new objects of type T filled from the file.
		internal static List<T> Records<T>(string className) where T : ParseObject, new()
		{
			List<T> list = new List<T>();
			lock (sLock)
			{
				JObject table = Load()[className] as JObject;
				if (table == null) return list;
				foreach (KeyValuePair<string, JToken> entry in table)
				{
					T obj = new T();
					obj.ObjectId = entry.Key;
					foreach (KeyValuePair<string, JToken> field in (JObject)entry.Value)
					{
						if (field.Key == "objectId") continue;
						if (field.Key == "authData" || field.Key == "password") obj.mServerKeys[field.Key] = field.Value;
						else obj.mFields[field.Key] = Plain(field.Value);
					}
					list.Add(obj);
				}
			}
			return list;
		}

		static object Plain(JToken token)
		{
			JArray array = token as JArray;
			if (array != null)
			{
				List<object> list = new List<object>();
				foreach (JToken item in array) list.Add(Plain(item));
				return list;
			}
			JObject obj = token as JObject;
			if (obj != null)
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (KeyValuePair<string, JToken> item in obj) dict[item.Key] = Plain(item.Value);
				return dict;
			}
			return ((JValue)token).Value;
		}
	}
}
