// Stand-in for Facebook's servers: accounts, next sign-in and shares, set and read by the host.
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
	public static class FacebookStub
	{
		public class Account { public string Id, FirstName; public List<string> FriendIds; }
		public class Share { public string Title, Description; }

		internal static readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
		public static readonly List<Share> Shares = new List<Share>();
		// Id the next LogInWithReadPermissions signs in; null = the user cancels.
		public static string NextLogin;

		public static void AddAccount(string id, string firstName, params string[] friendIds)
		{
			Accounts[id] = new Account { Id = id, FirstName = firstName, FriendIds = friendIds.ToList() };
		}

		// Friendship goes both ways.
		public static List<Account> FriendsOf(string id)
		{
			return Accounts.Values.Where(a => a.Id != id && (a.FriendIds.Contains(id) || Accounts[id].FriendIds.Contains(a.Id))).ToList();
		}

		public static void Reset()
		{
			Accounts.Clear();
			Shares.Clear();
			NextLogin = null;
			AccessToken.CurrentAccessToken = null;
		}
	}
}
