// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the graph API's server side, kept in memory.
// It starts empty (no friends, no requests); a test fills it through FB.LocalStore, e.g.
// FB.LocalStore.Friends.Add(new LocalGraph.Friend { Id = "2", FirstName = "Ann", LastName = "Lee", Installed = true }).
// Answers in the graph API's JSON shape: /me, /{id}, /{id}/apprequests, /me/permissions, /{id}/picture,
// DELETE /{request id}, POST (recorded in Posts).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	public class LocalGraph
	{
		public class Friend
		{
			public string Id, FirstName, LastName;
			public bool Installed;
		}

		/// <summary>An app request; Id is given when the store first sees it if left null.</summary>
		public class Request
		{
			public string Id, FromId, ToId = FB.LocalUserId, Message, Data, Title;
		}

		public class Post
		{
			public string Path;
			public IDictionary<string, string> Form;
		}

		public class AppEvent
		{
			public string Name, Currency;
			public float? ValueToSum;
			public Dictionary<string, object> Parameters;
		}

		public readonly List<Friend> Friends = new List<Friend>();
		public readonly List<Request> Requests = new List<Request>();
		public readonly List<Post> Posts = new List<Post>();
		public readonly List<AppEvent> AppEvents = new List<AppEvent>();
		int mNextId = 1;

		string NewId() { return "10" + (mNextId++).ToString("D8"); }

		internal Result Answer(string query, HttpMethod method, IDictionary<string, string> formData)
		{
			foreach (Request r in Requests) if (r.Id == null) r.Id = NewId();
			string[] parts = query.TrimStart('/').Split('?');
			string fields = parts.Length > 1 ? parts[1] : string.Empty;
			string[] path = parts[0].Split('/');
			string id = path[0] == "me" ? FB.LocalUserId : path[0];
			Request request = Requests.FirstOrDefault(r => r.Id == id);
			JObject user = User(id);

			if (method == HttpMethod.POST)
			{
				Posts.Add(new Post { Path = parts[0], Form = formData });
				return Json(new JObject { ["id"] = NewId() });
			}
			if (method == HttpMethod.DELETE && path.Length == 1 && request != null)
			{
				Requests.Remove(request);
				return Json(new JObject { ["success"] = true });
			}
			if (method == HttpMethod.GET && path.Length == 1 && request != null) return Json(RequestJson(request));
			// The fields string only switches the friend list on. The graph API returns just the
			// requested fields, but this stub always gives id, first_name, last_name and name.
			if (method == HttpMethod.GET && path.Length == 1 && user != null)
			{
				if (id == FB.LocalUserId && fields.Contains("friends"))
					user["friends"] = new JObject { ["data"] = new JArray(Friends.Select(f => FriendJson(f))) };
				return Json(user);
			}
			if (method == HttpMethod.GET && path.Length == 2 && path[1] == "apprequests")
				return Json(new JObject { ["data"] = new JArray(Requests.Where(r => r.ToId == id).Select(r => RequestJson(r))) });
			if (method == HttpMethod.GET && path.Length == 2 && path[1] == "permissions" && id == FB.LocalUserId)
				return Json(new JObject { ["data"] = new JArray(AccessToken.CurrentAccessToken.Permissions.Select(p => new JObject { ["permission"] = p, ["status"] = "granted" })) });
			// The graph API returns the profile image here, but this stub gives an empty Texture2D
			// named after the id.
			if (method == HttpMethod.GET && path.Length == 2 && path[1] == "picture" && user != null)
				return new Result { RawResult = string.Empty, Texture = new Texture2D { name = "picture " + id } };
			// Any path not matched above ends here as an error, including ones the graph API does
			// serve, such as the /me/friends edge.
			return new Result { Error = "Unsupported request: " + method + " " + query };
		}

		internal Result Send(string message, IEnumerable<string> to, string data, string title)
		{
			// with no recipients the service's friend selector opens: the stand-in's player picks every friend
			List<string> recipients = to == null ? Friends.Select(f => f.Id).ToList() : to.Distinct().ToList();
			if (recipients.Count == 0) return new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" };
			string requestId = NewId();
			foreach (string recipient in recipients)
				Requests.Add(new Request { Id = requestId + "_" + recipient, FromId = FB.LocalUserId, ToId = recipient, Message = message, Data = data, Title = title });
			JObject raw = new JObject { ["request"] = requestId, ["to"] = new JArray(recipients) };
			return Json(raw);
		}

		static Result Json(JObject obj) { return new Result { RawResult = obj.ToString(Newtonsoft.Json.Formatting.None) }; }

		JObject User(string id)
		{
			if (id == FB.LocalUserId) return Person(id, FB.LocalFirstName, FB.LocalLastName);
			Friend friend = Friends.FirstOrDefault(f => f.Id == id);
			return friend == null ? null : Person(friend.Id, friend.FirstName, friend.LastName);
		}

		static JObject Person(string id, string first, string last)
		{
			return new JObject { ["id"] = id, ["first_name"] = first, ["last_name"] = last, ["name"] = (first + " " + last).Trim() };
		}

		static JObject FriendJson(Friend f)
		{
			JObject obj = Person(f.Id, f.FirstName, f.LastName);
			obj["installed"] = f.Installed;
			return obj;
		}

		JObject RequestJson(Request r)
		{
			JObject from = User(r.FromId) ?? new JObject { ["id"] = r.FromId };
			JObject to = User(r.ToId) ?? new JObject { ["id"] = r.ToId };
			return new JObject {
				["id"] = r.Id, ["from"] = new JObject { ["id"] = from["id"], ["name"] = from["name"] },
				["to"] = new JObject { ["id"] = to["id"], ["name"] = to["name"] },
				["message"] = r.Message, ["data"] = r.Data };
		}
	}
}
