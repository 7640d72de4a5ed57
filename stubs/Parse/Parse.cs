// Stand-in for the Parse SDK (the game's server), kept in memory: saved rows live in ParseStore and every call answers at once,
// failing while the host has the network off.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseException : Exception
	{
		public ParseException(string message, Exception inner = null) : base(message, inner) { }
	}

	public static class ParseClient
	{
		public class Configuration
		{
			public string WindowsKey { get; set; }
			public string ApplicationId { get; set; }
			public string Server { get; set; }
		}

		/// <summary>
		/// The configuration is ignored in this stub, unlike Parse, which uses its keys and server
		/// address.
		/// </summary>
		public static void Initialize(Configuration configuration) { ParseStore.initialized = true; }
	}

	public class ParseInitializeBehaviour : UnityEngine.MonoBehaviour
	{
		public string applicationID;
		public string dotnetKey;
	}

	// For the host: the saved rows, and Reset between tests.
	public static class ParseStore
	{
		internal static readonly List<ParseObject> rows = new List<ParseObject>();
		internal static bool initialized;
		static int lastId;

		public static IReadOnlyList<ParseObject> Rows { get { return rows.AsReadOnly(); } }

		public static void Reset()
		{
			rows.Clear();
			initialized = false;
			lastId = 0;
			ParseUser.CurrentUser = null;
		}

		internal static int NextId() { return ++lastId; }

		internal static bool IsNumber(Type t)
		{
			TypeCode c = Type.GetTypeCode(t);
			return c >= TypeCode.SByte && c <= TypeCode.Decimal;
		}

		internal static Task<T> Ask<T>(Func<T> answer)
		{
			if (!initialized) return Task.FromException<T>(new ParseException("Parse is not initialized: call ParseClient.Initialize first"));
			if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable) return Task.FromException<T>(new ParseException("The network is unreachable"));
			// Each answer is finished before it is returned here; a Parse call goes to the server
			// and finishes later.
			try { return Task.FromResult(answer()); }
			catch (Exception e) { return Task.FromException<T>(new ParseException(e.Message, e)); }
		}
	}

	public class ParseObject
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		readonly HashSet<string> dirty = new HashSet<string>();

		public ParseObject(string className) { ClassName = className; }

		public string ClassName { get; private set; }
		public string ObjectId { get; private set; }
		public IEnumerable<string> Keys { get { return values.Keys; } }

		public object this[string key]
		{
			get { return values[key]; }
			set { values[key] = value; dirty.Add(key); }
		}

		public T Get<T>(string key)
		{
			object v = values[key];
			if (v is T || v == null && default(T) == null) return (T)v;
			if (v != null && ParseStore.IsNumber(v.GetType()) && ParseStore.IsNumber(typeof(T)))
				return (T)Convert.ChangeType(v, typeof(T));
			throw new InvalidCastException(key + " is not a " + typeof(T).Name);
		}

		public bool IsKeyDirty(string key) { return dirty.Contains(key); }

		public Task SaveAsync() { return ParseStore.Ask(() => { Store(); return this; }); }

		public static ParseQuery<ParseObject> GetQuery(string className) { return new ParseQuery<ParseObject>(className); }

		internal object Value(string key)
		{
			object v;
			return values.TryGetValue(key, out v) ? v : null;
		}

		internal void Store()
		{
			if (ObjectId == null)
			{
				// Ids here are "o" plus a nine-digit count, unlike the random ids a Parse server
				// gives.
				ObjectId = "o" + ParseStore.NextId().ToString("D9");
				ParseStore.rows.Add(this);
			}
			dirty.Clear();
		}
	}

	public class ParseUser : ParseObject
	{
		public ParseUser() : base("_User") { }

		public static ParseUser CurrentUser { get; internal set; }

		public string Username
		{
			get { return Value("username") as string; }
			set { this["username"] = value; }
		}

		public static Task LogOutAsync()
		{
			CurrentUser = null;
			return Task.FromResult(true);
		}
	}

	public static class ParseFacebookUtils
	{
		public static Task<ParseUser> LogInAsync(string userId, string accessToken, DateTime expiration)
		{
			return ParseStore.Ask(() =>
			{
				ParseUser user = ParseStore.rows.OfType<ParseUser>().FirstOrDefault(u => Equals(u.Value("facebookId"), userId));
				if (user == null)
				{
					user = new ParseUser();
					user["facebookId"] = userId;
					user.Username = "user" + (ParseStore.rows.OfType<ParseUser>().Count() + 1);
					user.Store();
				}
				ParseUser.CurrentUser = user;
				return user;
			});
		}
	}

	public class ParseQuery<T> where T : ParseObject
	{
		readonly string className;
		Func<ParseObject, bool> where = o => true;
		string orderKey;
		bool descending;
		/// <summary>
		/// With no Limit every match comes back here, while a Parse server returns at most 100 by
		/// default.
		/// </summary>
		int limit = int.MaxValue;

		internal ParseQuery(string className) { this.className = className; }

		public ParseQuery<T> WhereEqualTo(string key, object value) { return And(o => Same(o.Value(key), value)); }

		public ParseQuery<T> WhereMatches(string key, string regex)
		{
			return And(o => o.Value(key) is string && Regex.IsMatch((string)o.Value(key), regex));
		}

		public ParseQuery<T> OrderBy(string key) { return With(q => { q.orderKey = key; q.descending = false; }); }
		public ParseQuery<T> OrderByDescending(string key) { return With(q => { q.orderKey = key; q.descending = true; }); }
		public ParseQuery<T> Limit(int count) { return With(q => q.limit = count); }
		/// <summary>
		/// Ignored in this stub; Parse fetches the pointed-to objects along with the results.
		/// </summary>
		public ParseQuery<T> Include(string key) { return this; }

		public Task<IEnumerable<T>> FindAsync()
		{
			return ParseStore.Ask(() =>
			{
				IEnumerable<ParseObject> found = ParseStore.rows.Where(o => o.ClassName == className && where(o));
				if (orderKey != null)
				{
					Comparer<object> c = Comparer<object>.Create(Compare);
					found = descending ? found.OrderByDescending(o => o.Value(orderKey), c) : found.OrderBy(o => o.Value(orderKey), c);
				}
				return (IEnumerable<T>)found.Take(limit).OfType<T>().ToList();
			});
		}

		ParseQuery<T> With(Action<ParseQuery<T>> change)
		{
			ParseQuery<T> q = (ParseQuery<T>)MemberwiseClone();
			change(q);
			return q;
		}

		ParseQuery<T> And(Func<ParseObject, bool> test)
		{
			Func<ParseObject, bool> before = where;
			return With(q => q.where = o => before(o) && test(o));
		}

		// Same value and same type; objects are the same row when their ObjectIds agree.
		static bool Same(object a, object b)
		{
			ParseObject pa = a as ParseObject, pb = b as ParseObject;
			if (pa != null && pb != null)
				return pa == pb || pa.ObjectId != null && pa.ObjectId == pb.ObjectId && pa.ClassName == pb.ClassName;
			return Equals(a, b);
		}

		// Missing < numbers < strings < anything else.
		static int Rank(object v) { return v == null ? 0 : ParseStore.IsNumber(v.GetType()) ? 1 : v is string ? 2 : 3; }

		static int Compare(object a, object b)
		{
			int r = Rank(a).CompareTo(Rank(b));
			if (r != 0) return r;
			if (Rank(a) == 1) return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
			return Rank(a) == 2 ? string.CompareOrdinal((string)a, (string)b) : 0;
		}
	}
}
