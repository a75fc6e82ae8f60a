// Stand-in for the Parse SDK for Unity: ParseQuery<T>, answered from the local stand-in of the Parse server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Parse
{
	public class ParseQuery<T> where T : ParseObject, new()
	{
		readonly string mClassName;
		readonly List<Func<T, bool>> mConditions = new List<Func<T, bool>>();

		public ParseQuery(string className) { mClassName = className; }

		public ParseQuery<T> WhereContainedIn<TIn>(string key, IEnumerable<TIn> values)
		{
			List<JToken> wanted = values.Select(v => v == null ? JValue.CreateNull() : JToken.FromObject(v)).ToList();
			ParseQuery<T> query = new ParseQuery<T>(mClassName);
			query.mConditions.AddRange(mConditions);
			query.mConditions.Add(obj => obj.ContainsKey(key) && wanted.Any(w => JToken.DeepEquals(w, obj[key] == null ? JValue.CreateNull() : JToken.FromObject(obj[key]))));
			return query;
		}

		public Task<IEnumerable<T>> FindAsync()
		{
			// Reads the file and filters on the calling thread, then returns an already completed
			// task, where the Parse SDK queries its server over the network.
			IEnumerable<T> found = ParseServer.Records<T>(mClassName).Where(obj => mConditions.All(c => c(obj))).ToList();
			return Task.FromResult(found);
		}
	}
}
