// Stand-in for the Facebook Unity SDK (sign-in, Graph API, sharing): answers at once from FacebookStub.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult { string Error { get; } string RawResult { get; } bool Cancelled { get; } }
	public interface ILoginResult : IResult { }
	public interface IShareResult : IResult { }
	public interface IGraphResult : IResult { UnityEngine.Texture2D Texture { get; } }

	public class FBResult : ILoginResult, IGraphResult, IShareResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }
		public UnityEngine.Texture2D Texture { get; set; }
	}

	public enum HttpMethod { GET, POST, DELETE }

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string UserId { get; internal set; }
		public string TokenString { get; internal set; }
	}

	public static class FB
	{
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
		{
			onInitComplete?.Invoke();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			// The permissions are ignored here; the real SDK asks the player to grant them.
			string id = FacebookStub.NextLogin;
			var result = new FBResult { Cancelled = id == null };
			AccessToken.CurrentAccessToken = null;
			if (id != null && !FacebookStub.Accounts.ContainsKey(id)) result.Error = "unknown account " + id;
			else if (id != null) AccessToken.CurrentAccessToken = new AccessToken { UserId = id, TokenString = Guid.NewGuid().ToString("N") };
			callback?.Invoke(result);
		}

		public static void LogOut() { AccessToken.CurrentAccessToken = null; }

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			var result = new FBResult();
			try { Answer(query, result); } catch (Exception e) { result.Error = e.Message; }
			callback?.Invoke(result);
		}

		static void Answer(string query, FBResult result)
		{
			if (!IsLoggedIn) throw new Exception("not logged in");
			string me = AccessToken.CurrentAccessToken.UserId;
			string[] parts = query.TrimStart('/').Split('?');
			string[] path = parts[0].Split('/').Select(p => p == "me" ? me : p).ToArray();
			FacebookStub.Account acc;
			if (!FacebookStub.Accounts.TryGetValue(path[0], out acc)) throw new Exception("unknown id " + path[0]);
			if (path.Length == 1 && path[0] == me) {
				string f = parts.Length > 1 ? parts[1].Split('&').FirstOrDefault(p => p.StartsWith("fields=")) : null;
				var wanted = f == null ? new[] { "id", "first_name" } : f.Substring(7).Split(',');
				var o = new Dictionary<string, string>();
				if (wanted.Contains("id")) o["id"] = acc.Id;
				if (wanted.Contains("first_name")) o["first_name"] = acc.FirstName;
				result.RawResult = JsonSerializer.Serialize(o);
			} else if (path.Length == 2 && path[1] == "picture") {
				result.Texture = new UnityEngine.Texture2D(50, 50);
				result.Texture.name = "picture of " + acc.Id;
			} else if (path.Length == 2 && path[1] == "friends" && path[0] == me) {
				var data = FacebookStub.FriendsOf(me).Select(f => new Dictionary<string, string> { { "id", f.Id }, { "name", f.FirstName } });
				result.RawResult = JsonSerializer.Serialize(new { data });
			} else throw new Exception("unsupported query " + query);
		}

		/// <summary>
		/// The share is recorded and success reported at once; the real SDK opens a dialog the
		/// player may cancel.
		/// </summary>
		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			FacebookStub.Shares.Add(new FacebookStub.Share { Title = contentTitle, Description = contentDescription });
			Console.WriteLine("Facebook share: " + contentTitle + " - " + contentDescription + " " + contentURL);
			callback?.Invoke(new FBResult());
		}
	}
}
