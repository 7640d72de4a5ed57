/*
 * Links a Facebook sign-in to a Parse user, then keeps the player's booster counts, level scores
 * and friends' map avatars in step with the server. A new login runs LoginCallBack, then
 * parseLogin, then the Graph "me" request, FBPARSECallBack, saveUserProfile and InitUserData. That
 * chain ends in ParseLSInit, which loads boosters and level stars and then GetMapData. When
 * Facebook is already logged in and "OnfirstLogin" is 1, facebookInited skips the login steps and
 * FB_initData loads boosters and map data directly. Parse tasks run in the background while
 * coroutines poll them each frame. Results go into the static UserData dictionaries, the Friends
 * list, friendsOnMapList and the PlayerPrefs keys "FBUserID" and "OnfirstLogin".
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Facebook.Unity;
using Parse;
using UnityEngine.SceneManagement;

public class SocialController : MonoBehaviour {

	/// <summary>
	/// Single live instance, set by the first Awake to run.
	/// </summary>
	public static SocialController Instance = null;
	/// <summary>
	/// Each entry is cast to Dictionary&lt;string, object&gt; with a string "id" when friend
	/// queries are built, so any other entry shape throws there.
	/// </summary>
	public List<object> Friends;
	/// <summary>
	/// Reset to false when GetBestScoreFriends or GetMapData starts, and set true as soon as their
	/// query returns at least one row.
	/// </summary>
	public static bool resultsExists;
	public Dictionary<string, int> userDatavalues;
	/// <summary>
	/// Parent transform for every avatar made by LoadFriedsMapData.
	/// </summary>
	public GameObject mapFriends;
	/// <summary>
	/// Avatars currently on the map; GetMapData destroys and clears them before rebuilding, so
	/// calls do not stack duplicates.
	/// </summary>
	public List<AvatarManager> friendsOnMapList = new List<AvatarManager>();


	/// <summary>
	/// A later duplicate destroys its whole GameObject, including any other components on it.
	/// </summary>
	public void Awake()
	{
		//Check if instance already exists
		if (Instance == null)
		{
			//if not, set instance to this
			Instance = this;
		}
		else if(Instance != null)
		{
			//Destroy this gameobject
			Destroy(gameObject);   
		}
	}

	/// <summary>
	/// value is FB.IsLoggedIn. The else pairs with the inner if, so nothing happens when not logged
	/// in. A missing "OnfirstLogin" reads as 0 and takes the full Parse login path.
	/// </summary>
	public void facebookInited(bool value){
		if (value)
			if (PlayerPrefs.GetInt("OnfirstLogin")==0) {
				StartCoroutine (parseLogin ());

			} else {
				// Needs MapScene.Instance to exist; this path does not check it.
				MapScene.Instance.Fb_loginButton.transform.parent.gameObject.SetActive (false);
				FB_initData ();
			}
	}
		
	/// <summary>
	/// Starts Facebook; the map calls it each time it starts.
	/// </summary>
	public void InitFacebook()
	{
		// The init callback passes the current login state on, and OnHideUnity is the visibility
		// handler.
		FB.Init(() => facebookInited(FB.IsLoggedIn), OnHideUnity);
	}

	/// <summary>
	/// Only logs when Facebook reports the game as hidden; nothing is paused or resumed.
	/// </summary>
	void OnHideUnity (bool isGameShown) {
		if (!isGameShown) {
			Debug.Log(" Failed ");
		}
	}
	#region facebook_and_parse
	//FB LOGIN
	public static void FBLogout()
	{
		// Both sessions end together; the Parse logout task is started and not waited on.
		FB.LogOut();
		ParseUser.LogOutAsync();
	}

	public void LoginToFacebook()
	{
		// The requested "user_friends" permission is what lets friend ids be matched against
		// server rows.
		FB.LogInWithReadPermissions(new List<string>(){"public_profile", "email", "user_friends"}, LoginCallBack);
	}
		
	protected void LoginCallBack(IResult result)
	{
		// Success needs no error and no cancel; every other outcome only takes down the loading
		// indicators.
		if (string.IsNullOrEmpty(result.Error) && result != null && !result.Cancelled) {
			// The profile picture is fetched on its own and handled by FacebookLogin, in parallel
			// with the Parse login.
			FB.API("/" + AccessToken.CurrentAccessToken.UserId + "/picture", HttpMethod.GET,
			       FacebookLogin.Instance.ProfilePhotoCallback);

			StartCoroutine(parseLogin());

			// The map swaps the login button for the invite button and shows the Parse loading
			// panel until GetMapData reloads the scene.
			if (MapScene.Instance!=null) {
				MapScene.Instance.fb_InviteButton.transform.parent.gameObject.SetActive (false);
				MapScene.Instance.loadingParse.SetActive (true);
				MapScene.Instance.Fb_loginButton.SetActive (false);
				MapScene.Instance.fb_InviteButton.SetActive (true);
			}

		} else {
			if (MapScene.Instance!=null) {
				MapScene.Instance.loadingParse.SetActive (false);
			}else if(GameObject.Find ("Board")!=null && Board.Instance.fbLoading.activeSelf)
			{
				Board.Instance.fbLoading.SetActive(false);
				Board.Instance.mapBtnClicked = false;
			}
		}

	}
	/// <summary>
	/// Exchanges the Facebook token for a Parse user, polling the task once per frame so the main
	/// loop keeps running.
	/// </summary>
	IEnumerator parseLogin()
	{
		
		AccessToken aToken = AccessToken.CurrentAccessToken;
		Task<ParseUser> loginTask=ParseFacebookUtils.LogInAsync
			(aToken.UserId, aToken.TokenString, System.DateTime.Now);
		
		while (!loginTask.IsCompleted) {
			yield return null;
		}
		
		// Each inner exception is cast to ParseException before logging, and then the whole login
		// is undone.
		if (loginTask.IsFaulted || loginTask.IsCanceled) {
			foreach (var e in loginTask.Exception.InnerExceptions) {
				ParseException pe = (ParseException)e;
				Debug.Log(pe.Message);
			}
			LoginFailed ();
		} else {
			if (MapScene.Instance!=null) {
				MapScene.Instance.loadingParse.SetActive (true);
			}
		
			// An existing id is kept here, so saveUserProfile and InitUserData can still compare
			// the previous account with the new one.
			if (!PlayerPrefs.HasKey ("FBUserID") || PlayerPrefs.GetString ("FBUserID")==null) {
				PlayerPrefs.SetString ("FBUserID", AccessToken.CurrentAccessToken.UserId);
			}

			// Only id, first_name and email are requested; any other field FBPARSECallBack reads
			// then comes back empty and is pruned.
			FB.API ("me?fields=id,first_name,email", HttpMethod.GET, FBPARSECallBack);


			// Closes the connect popup if one is open in the canvas.
			if (GameObject.Find ("Canvas/Connect(Clone)")) {
				GameObject.Find ("Canvas/Connect(Clone)").GetComponent<Popup> ().Close ();
			}
		}
	
	}
	/// <summary>
	/// A login that fails after Facebook signed in is undone, and the screen goes back to before it,
	/// so the player can log in again.
	/// </summary>
	void LoginFailed()
	{
		FBLogout ();
		if (MapScene.Instance!=null) {
			// On the map the active scene is reloaded whole; on the board only the two flags are
			// reset.
			SceneManager.LoadScene (SceneManager.GetActiveScene ().name);
		} else if (GameObject.Find ("Board")!=null) {
			Board.Instance.fbLoading.SetActive(false);
			Board.Instance.mapBtnClicked = false;
		}
	}
	/// <summary>
	/// Turns the Graph reply into a string profile. For example, a reply with only id "42" and
	/// first_name gives facebookId, name and a pictureURL built from 42, while gender and birthday
	/// come back empty and are dropped.
	/// </summary>
	private void FBPARSECallBack(IGraphResult result)
	{
		if (!string.IsNullOrEmpty(result.Error))
		{
			Debug.Log(result.Error);
			LoginFailed ();
		}
		else if (!string.IsNullOrEmpty(result.RawResult))
		{
			// This example uses Facebook.MiniJSON, but you can use another json
			// deserialization library if you wish. The SimpleJson library is
			// also built into the SDK under the Facebook namespace.
			var dict = Facebook.MiniJSON.Json.Deserialize(result.RawResult) as Dictionary<string, object> ;
			Dictionary<string, string> profile = new Dictionary<string, string>();
			
			
			// Missing keys come back as string.Empty, so pruning can remove them below.
			profile["facebookId"] = getDataValueForKey(dict,"id");
			profile["name"] = getDataValueForKey(dict,"first_name");
			object locationData;
			if (dict.TryGetValue("location", out locationData))
			{
				// A location has to be a nested object with a string "name"; any other shape
				// throws.
				profile["location"] = (string)((Dictionary<string, object>)locationData)["name"];
			}
			profile["gender"] = getDataValueForKey(dict,"gender");
			profile["birthday"] = getDataValueForKey(dict,"birthday");
			
			// The picture URL is added only when an id came back.
			if (profile["facebookId"] != string.Empty)
			{
				profile["pictureURL"] = "https://graph.facebook.com/" +
					profile["facebookId"] + "/picture?type=large&return_ssl_resources=1";
			}
			// Keys are collected into a list first, because removing entries while enumerating the
			// dictionary would throw.
			var emptyValueKeys = profile.Where(pair => string.IsNullOrEmpty(pair.Value)).Select(pair => pair.Key).ToList();
			
			foreach (var key in emptyValueKeys)
			{
				profile.Remove(key);
			}
			
			StartCoroutine (saveUserProfile (profile));
		}
	}
	/// <summary>
	/// Saves the profile on the Parse user, makes sure a playerdata row exists, then moves on to
	/// InitUserData; the rest runs only when Parse reports "profile" as changed.
	/// </summary>
	IEnumerator saveUserProfile(Dictionary<string, string> profile)
	{
		ParseUser user = ParseUser.CurrentUser;
		user["profile"] = profile;
		if (user.IsKeyDirty("profile")) {
			// Needs "name" to survive the pruning; an empty first name removes the key, and this
			// indexer then throws.
			user["displayname"]=profile["name"];
			user.SaveAsync();

			// Another player's progress on this device is reset before a new row could take it up.
			if (PlayerPrefs.GetString ("FBUserID") != Facebook.Unity.AccessToken.CurrentAccessToken.UserId) {
				GameData.instance.ResetData ();
			}

			// Rows are linked to the user through the "userid" pointer, not through the Facebook
			// id.
			var playerData = ParseObject.GetQuery("playerdata").WhereEqualTo("userid",ParseUser.CurrentUser);

			Task playerDataTask=playerData.FindAsync().ContinueWith(t =>
				{
					// A row is created only when none exists, seeded from local GameData with
					// every value stored as a string. Existing rows are left as they are here.
					if(t.Result.ToList().Count()==0)
					{
						ParseObject userScore = new ParseObject("playerdata");
						userScore[Configure.player_coin] = GameData.instance.playerCoin.ToString();
						userScore[Configure.opened_level] = GameData.instance.openedLevel.ToString();
						userScore[Configure.single_breaker] = GameData.instance.singleBreaker.ToString();
						userScore[Configure.row_breaker] = GameData.instance.rowBreaker.ToString();
						userScore[Configure.column_breaker] = GameData.instance.columnBreaker.ToString();
						userScore[Configure.rainbow_breaker] = GameData.instance.rainbowBreaker.ToString();
						userScore[Configure.oven_breaker] = GameData.instance.ovenBreaker.ToString();
						userScore[Configure.begin_five_moves] = GameData.instance.beginFiveMoves.ToString();
						userScore[Configure.begin_rainbow] = GameData.instance.beginRainbow.ToString();
						userScore[Configure.begin_bomb_breaker] = GameData.instance.beginBombBreaker.ToString();
						userScore["fbid"] =Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
						userScore["Platform"] = "Android";
						userScore["userid"]=ParseUser.CurrentUser;
						userScore.SaveAsync();
					}
				});
			while (!playerDataTask.IsCompleted) {
				yield return null;
			}

			if (playerDataTask.IsCompleted) {
				InitUserData();
			}
		}
		yield return null;
	}
	/// <summary>
	/// Fetches friends' pictures, resets local data when the stored Facebook id differs from the
	/// current one, then starts the server loads.
	/// </summary>
	void InitUserData()
	{
		FacebookManager.THIS.GetFriendsPicture ();
		if (PlayerPrefs.GetString ("FBUserID") != Facebook.Unity.AccessToken.CurrentAccessToken.UserId) {
			GameData.instance.ResetData ();
			// Storing the new id means the next login by the same account does not reset progress
			// again.
			PlayerPrefs.SetString ("FBUserID", Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
		}
		UserUpdatedData.Instance.UpdateDataOnFbLogin ();
		StartCoroutine (ParseLSInit ());
	}
	/// <summary>
	/// The two loads run in sequence. When UserUpdatedData.maxlevelsUpdated is true,
	/// GetUserLevelStars is skipped, and GetMapData, which it starts, is not reached from here.
	/// </summary>
	public IEnumerator ParseLSInit()
	{
		yield return StartCoroutine (GetUserData ());

		if (!UserUpdatedData.maxlevelsUpdated) {
			yield return StartCoroutine (GetUserLevelStars ());
		}
	}
	/// <summary>
	/// Path for a returning player: boosters, then map data, with no profile save and no level-star
	/// fetch.
	/// </summary>
	void FB_initData()
	{
		FacebookManager.THIS.GetFriendsPicture ();
		StartCoroutine (ParseGetUserDataInit_new ());
	}
	public IEnumerator ParseGetUserDataInit_new() {
		yield return StartCoroutine (GetUserData ());
		yield return StartCoroutine (GetMapData ());
	}
	#region parse_functions

	/// <summary>
	/// Writes one key on every playerdata row of the current user; when no row exists, nothing is
	/// written.
	/// </summary>
	IEnumerator saveUserData(string key,string value)
	{
		var playerData = ParseObject.GetQuery("playerdata").WhereEqualTo("userid",ParseUser.CurrentUser);
		
		Task playerDataTask=playerData.FindAsync().ContinueWith(t =>
		{
			if(t.Result.ToList().Count()>0)
			{
				foreach(ParseObject obj in t.Result.ToList())
				{
					obj[key] = value;
					obj.SaveAsync();          
				}
			}
			
			
		});

		while(!playerDataTask.IsCompleted)
		{ 
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Same as saveUserData, but with no row it creates a seeded one from GameData, and key and
	/// value are then not written on their own.
	/// </summary>
	IEnumerator saveUserDataInGame(string key,string value)
	{
		var playerData = ParseObject.GetQuery("playerdata").WhereEqualTo("userid",ParseUser.CurrentUser);

		Task playerDataTask=playerData.FindAsync().ContinueWith(t =>
			{
				if(t.Result.ToList().Count()>0)
				{
					foreach(ParseObject obj in t.Result.ToList())
					{
						
						obj[key] = value;
						
						obj.SaveAsync();          
					}
				}
				else
				{
					ParseObject userScore = new ParseObject("playerdata");
					userScore[Configure.player_coin] = GameData.instance.playerCoin.ToString();
					userScore[Configure.opened_level] = GameData.instance.openedLevel.ToString();
					userScore[Configure.single_breaker] = GameData.instance.singleBreaker.ToString();
					userScore[Configure.row_breaker] = GameData.instance.rowBreaker.ToString();
					userScore[Configure.column_breaker] = GameData.instance.columnBreaker.ToString();
					userScore[Configure.rainbow_breaker] = GameData.instance.rainbowBreaker.ToString();
					userScore[Configure.oven_breaker] = GameData.instance.ovenBreaker.ToString();
					userScore[Configure.begin_five_moves] = GameData.instance.beginFiveMoves.ToString();
					userScore[Configure.begin_rainbow] = GameData.instance.beginRainbow.ToString();
					userScore[Configure.begin_bomb_breaker] = GameData.instance.beginBombBreaker.ToString();
					userScore["fbid"] =Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
					userScore["Platform"] = "Android";
					userScore["userid"]=ParseUser.CurrentUser;
					userScore.SaveAsync();
				}
			});
		
		while(!playerDataTask.IsCompleted)
		{ 
			yield return null;
		}
		yield return null;
	}
	/// <summary>
	/// Replaces UserData.boosters with a new empty dictionary, so with no server row the handler
	/// receives an empty set.
	/// </summary>
	IEnumerator GetUserData()
	{
		UserData.boosters = new Dictionary<string,string>();

		var playerData = ParseObject.GetQuery("playerdata").WhereEqualTo("userid",ParseUser.CurrentUser);
		
		Task playerDataTask = playerData.FindAsync().ContinueWith(t =>
				{
				if (t.Result.ToList().Count() > 0)
				{
					UserData.boosters.Clear();
					var obj = t.Result.FirstOrDefault();
					// Values are read as strings, which matches how this class writes every
					// booster field.
					UserData.boosters.Add(Configure.player_coin , obj.Get<string>(Configure.player_coin));
					UserData.boosters.Add(Configure.opened_level , obj.Get<string>(Configure.opened_level));
					UserData.boosters.Add(Configure.single_breaker , obj.Get<string>(Configure.single_breaker));
					UserData.boosters.Add(Configure.row_breaker , obj.Get<string>(Configure.row_breaker));
					UserData.boosters.Add(Configure.column_breaker , obj.Get<string>(Configure.column_breaker));
					UserData.boosters.Add(Configure.rainbow_breaker , obj.Get<string>(Configure.rainbow_breaker));
					UserData.boosters.Add(Configure.oven_breaker , obj.Get<string>(Configure.oven_breaker));
					UserData.boosters.Add(Configure.begin_five_moves , obj.Get<string>(Configure.begin_five_moves));
					UserData.boosters.Add(Configure.begin_rainbow , obj.Get<string>(Configure.begin_rainbow));
					UserData.boosters.Add(Configure.begin_bomb_breaker, obj.Get<string>(Configure.begin_bomb_breaker));
				}
				});
		while (!playerDataTask.IsCompleted) {
			yield return null;
		}  
		if (playerDataTask.IsCompleted) {
			UserUpdatedData.Instance.GetBoosterdataFromServer (UserData.boosters);
		}
	}
	/// <summary>
	/// A present value that is not a string throws InvalidCastException on the cast.
	/// </summary>
	string getDataValueForKey(Dictionary<string, object> dict,string key)
	{
		object val;
		// Var-ify the output. instead of doing a "if TryGetValue -> then x=value else x=empty string"
		if (dict.TryGetValue(key, out val))
		{
			return (string)val;
		}
		return string.Empty;
	}
	/// <summary>
	/// Runs only for a logged-in player whose level is still marked unsaved (status 0). For
	/// example, with 1200 on the server, 1500 updates the row and marks the level saved, while 900
	/// leaves it unsaved, so the next call queries again.
	/// </summary>
	IEnumerator SaveScore(int level,int score,int stars)
	{
		bool notSaved = true;
		if (!FB.IsLoggedIn) {
			// Yields once and ends without touching the server.
			yield return false;
		}
		else if (GameData.instance.GetLevelParseStatus (level) == 0) {
			var scores = ParseObject.GetQuery ("FBUserScore").WhereEqualTo ("userid", ParseUser.CurrentUser).WhereEqualTo ("level", level);
			int oldscore = 0;
			Task submitscore = scores.FindAsync ().ContinueWith (t => {
				IEnumerable<ParseObject> objs = t.Result;
				if (t.Result.ToList ().Count () > 0) {
						

					// Each row for this user and level is compared on its own against the new
					// score.
					foreach (ParseObject obj in objs) {
						oldscore = obj.Get<int> ("score");
		
						// The server score is replaced only by a higher one, so a lower replay
						// keeps notSaved true and the level status stays unsaved.
						if (score > oldscore) {
							obj ["score"] = score;
							obj ["stars"] = stars;
							obj.SaveAsync ();
							notSaved = false;
						}

						}

				} else {
					// First score for this level: inserted with both the user pointer and the
					// Facebook id, since friend queries match on fbID.
					ParseObject userScore = new ParseObject ("FBUserScore");
					userScore ["userid"] = ParseUser.CurrentUser;
					userScore ["score"] = score;
					userScore ["level"] = level;
					userScore ["stars"] = stars;
					userScore ["fbID"] = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
					userScore.SaveAsync ();
					notSaved = false;
				}
			});

			while (!submitscore.IsCompleted) {
				yield return null;
			}
			if (submitscore.IsCompleted) 
			{
				
				// notSaved is false only when a save was issued, whether by insert or by a
				// higher score.
				if (!notSaved) {
					// Once marked, later calls for this level skip the server entirely.
					GameData.instance.SaveParseLevelStatus (level);

				}
			}
		}


	}

	/// <summary>
	/// Top ten scores on a level, with the user included for the name. The list is returned right
	/// away and the continuation adds entries to it once the query finishes.
	/// </summary>
	public static List<Score> GetLevelScore(int level)
	{
		List<Score> listscore = new List<Score> ();

		var scores = ParseObject.GetQuery("FBUserScore").Include("userid").WhereEqualTo("level",level).OrderByDescending("score").Limit(10);

		scores.FindAsync().ContinueWith(t =>
			{
				IEnumerable<ParseObject> objs=t.Result;
				Debug.Log(t.Result.ToList().Count()+" get level" );

				foreach(ParseObject obj in objs)
				{
					Score score = new Score();
					ParseUser user = obj.Get<ParseUser>("userid");
					score.playername = user.Username;
					score.userid = user.ObjectId;
					score.score = obj.Get<int>("score");
					listscore.Add(score);

				} 

			});
		return listscore;
	}
	/// <summary>
	/// Same filling pattern as GetLevelScore, limited to the current user's rows for the level.
	/// </summary>
	public static List<Score> GetLevelUserScore(int level)
	{
		//Get current user score from specific level;
		List<Score> listscore = new List<Score> ();
		var scores = ParseObject.GetQuery("FBUserScore").Include("userid").WhereEqualTo("userid",ParseUser.CurrentUser).WhereEqualTo("level",level).OrderByDescending("score").Limit(10);

		scores.FindAsync().ContinueWith(t =>
			{
				IEnumerable<ParseObject> objs=t.Result;
				foreach(ParseObject obj in objs)
				{
					Score score = new Score();
					ParseUser user = obj.Get<ParseUser>("userid");

					score.playername = user.Username;
					score.userid = user.ObjectId;
					score.score = obj.Get<int>("score");
					listscore.Add(score);
				}
			});
		return listscore;
	}

	/// <summary>
	/// Rebuilds UserData.levelsData as level mapped to {score, stars}, with up to maxLevel rows
	/// ordered by level. Values go through ToString before parsing, so numeric and string fields
	/// both work.
	/// </summary>
	public IEnumerator GetUserLevelStars()
	{
		bool gettingData = false;
		var scores = ParseObject.GetQuery("FBUserScore").WhereEqualTo("userid",ParseUser.CurrentUser).OrderBy("level").Limit(Configure.instance.maxLevel);

		Task levelStarsTask = scores.FindAsync().ContinueWith(t =>
			{
				UserData.levelsData.Clear();
				foreach(ParseObject obj in t.Result.ToList())
				{
					UserData.levelsData.Add (System.Int32.Parse (obj["level"].ToString ()), new int[2] { System.Int32.Parse (obj["score"].ToString ()), System.Int32.Parse (obj["stars"].ToString ()) });
				}
				// Set only after the loop finishes, so the check below passes only when the whole
				// result was read.
				gettingData = true;
			});
		while (!levelStarsTask.IsCompleted && !gettingData) {
			yield return null;
		}
		// Level data is handed on and the map refreshed only when the device has network
		// reachability.
		if (levelStarsTask.IsCompleted && gettingData && Application.internetReachability != NetworkReachability.NotReachable) {
			UserUpdatedData.Instance.GetLeveldataFromServer (UserData.levelsData);
			StartCoroutine (GetMapData ());
		}
	}

	/// <summary>
	/// Looks for the top five scores on a level among the player and friends; its only visible
	/// result is resultsExists.
	/// </summary>
	public IEnumerator GetBestScoreFriends(int level)
	{
		resultsExists = false;
		if (Friends != null && Friends.Count > 0) {
			List<string> friendIds = new List<string>();
			
			foreach(Dictionary<string,object> friend in Friends){
				friendIds.Add((string)friend["id"]);
			}
			if(friendIds.Any()){
				// This is where everything gets done
				var regexp = AccessToken.CurrentAccessToken.UserId;
				for (int i = 0; i < friendIds.Count; i++) {
					regexp += "|";
					regexp += friendIds [i];
				}
				var queryFriends = ParseObject.GetQuery("FBUserScore")
					.Include("userid").OrderByDescending("score").WhereMatches("fbID",regexp)
						.WhereEqualTo("level",level).Limit(5);
				Task task=queryFriends.FindAsync().ContinueWith(t =>
					{
					IEnumerable<ParseObject> objs = t.Result;
					string debug=string.Empty;
					foreach (ParseObject obj in objs)
					{
						resultsExists = true;
						ParseUser user = obj.Get<ParseUser>("userid");
						debug +=user["displayname"];
						debug +=" - ";
						debug +=obj.Get<string>("score");
						debug +="\n";
					}
				});
				while (!task.IsCompleted) {
					yield return null;
				}

			}
		}
	}

	/// <summary>
	/// Rebuilds friends' avatars from their opened level, then, with or without friends, pushes
	/// boosters, updates the total score and finishes the login flow.
	/// </summary>
	public IEnumerator GetMapData()
	{
		resultsExists = false;
		// The flag is set before any query, so it does not show that avatars have arrived.
		MapScene.friendsLoaded = true;
		if (Friends != null && Friends.Count > 0) {
			List<string> friendIds = new List<string>();
			
			List<FriendsOnMap> FriendsMapData = new List<FriendsOnMap>();
			
			foreach(Dictionary<string,object> friend in Friends){
				friendIds.Add((string)friend["id"]);
			}
			if(friendIds.Any()){
				// This is where everything gets done
				var regexp = AccessToken.CurrentAccessToken.UserId;
				for (int i = 0; i < friendIds.Count; i++) {
					regexp += "|";
					regexp += friendIds [i];
				}
				// Old avatars are destroyed before the query, so a failed query leaves the map
				// without friends.
				foreach (AvatarManager avatar in friendsOnMapList) {
					Destroy(avatar.gameObject);
				}
				friendsOnMapList.Clear();

				var queryFriends = ParseObject.GetQuery("playerdata")
					.WhereMatches("fbid",regexp);
				Task task=queryFriends.FindAsync().ContinueWith(t =>
					{
					IEnumerable<ParseObject> objs = t.Result;
					string debug=string.Empty;
					foreach (ParseObject obj in objs)
					{
						resultsExists = true;
						FriendsOnMap FriendsMap = new FriendsOnMap();

						// The opened level is stored as a string; a non-numeric value makes
						// int.Parse throw inside the continuation.
						FriendsMap.level = int.Parse(obj.Get<string>(Configure.opened_level));
						FriendsMap.fbID = obj.Get<string>("fbid");
						
						FriendsMapData.Add(FriendsMap);
						debug +=obj.Get<string>("fbid");
						debug +=" - ";
						debug +=obj.Get<string>(Configure.opened_level);
						debug +="\n";
					}
				});
				while (!task.IsCompleted) {
					yield return null;
				}
				// Avatars are created here in the coroutine, from data the continuation collected,
				// after the task completes.
				if (task.IsCompleted) {
					//add friends on map
					foreach (FriendsOnMap data in FriendsMapData) {
						LoadFriedsMapData (data.level, data.fbID);
					}	
				}
			}
		}
		// Runs on every call, including when there are no friends at all.
		UserUpdatedData.Instance.SetBoosterdatatoServer ();
		GameData.instance.Update_All_Scores ();
		if (TestGPGMenu.Instance != null) {
			TestGPGMenu.Instance.SubmitHighScore (GameData.instance.GetTotalScores ());
		}
		if (MapScene.Instance!=null && MapScene.Instance.loadingParse.activeSelf) {
			// Setting the flag makes the next facebookInited take the FB_initData path instead of
			// a full login.
			PlayerPrefs.SetInt ("OnfirstLogin", 1);
			SceneManager.LoadScene (SceneManager.GetActiveScene ().name);
		} else if (GameObject.Find ("Board") != null) {
			PlayerPrefs.SetInt ("OnfirstLogin", 1);
			// On the board, the finished login is followed by sharing the board score for the
			// loaded level.
			FacebookLogin.Instance.Share (GameObject.Find ("Board").GetComponent<Board> ().score.ToString (), LevelLoader.instance.level);
			Board.Instance.fbLoading.SetActive(false);
			Board.Instance.mapBtnClicked = false;
		}
	}

	/// <summary>
	/// Instantiates one avatar and adds it to friendsOnMapList. The icon comes from the player's
	/// own picture or from a matching friend; with no match, the prefab's sprite stays.
	/// </summary>
	public void LoadFriedsMapData(int level,string fbUserId="")
	{
		GameObject go = Instantiate(Resources.Load("AvatarManagerMap")) as GameObject;
		AvatarManager avatar = go.GetComponent<AvatarManager>();

		friendsOnMapList.Add (avatar);
		if (fbUserId == Facebook.Unity.AccessToken.CurrentAccessToken.UserId) {
			if (FacebookLogin.Instance.fb_image != null) {
				avatar.icon.sprite = FacebookLogin.Instance.fb_image;
			}
		}
		else {
			foreach (var friend in FacebookManager.THIS.listfrinds) {
				
				if (fbUserId == friend.fId) {
					avatar.icon.sprite = friend.image.sprite;
				}
			}

		}
		var levelPosition = Vector3.zero;
		if (MapScene.Instance != null) {
			// Without a map scene, levelPosition stays at zero.
			levelPosition = MapScene.Instance.GetLevelPosition (level);
		}
		// Level 0 and the player's own row are placed at a fixed point instead of on a level.
		if (level == 0 || fbUserId == Facebook.Unity.AccessToken.CurrentAccessToken.UserId) {
			go.transform.position = new Vector3 (-1000, 0.8f, 0f);
		} else {
			go.transform.position = new Vector3 (levelPosition.x, levelPosition.y+1f , levelPosition.y-5);
		}

		go.transform.SetParent(mapFriends.transform);
		// Runs after parenting and forces world z to 0 whatever z was set above.
		go.transform.position = new Vector3 (go.transform.position.x, go.transform.position.y, 0);
	}




	#endregion
	/// <summary>
	/// Entry point for level results; SaveScore checks the login itself.
	/// </summary>
	public void SendUserLevelData(int level,int score, int stars)
	{
		StartCoroutine(SaveScore(level,score,stars));
	}
	public void SendUserBoostData(string key,string value)
	{
        // Only updates an existing row; use SendUserBoostDataInGame when the row may be missing.
        if (FB.IsLoggedIn)
        {
            StartCoroutine(saveUserData(key,value));
        }
	}
	public void SendUserBoostDataInGame(string key,string value)
	{
		if (FB.IsLoggedIn)
			StartCoroutine(saveUserDataInGame(key,value));
	}
	#endregion

}
/// <summary>
/// Leaderboard entry; the score queries here fill only userid, playername and score.
/// </summary>
[System.Serializable]
public class Score 
{
	public string userid{get; set;}
	public string fbID{get; set;}
	public int score{get; set;}
	public string playername{get; set;}
	public int position{get; set;}
	public Sprite userImage{get; set;}

}

/// <summary>
/// Static caches shared across scenes: levelsData and boosters are replaced or refilled from the
/// server by the coroutines above.
/// </summary>
public static class UserData
{
	public static Dictionary<int,int> levelStars = new Dictionary<int, int>();
	public static Dictionary<int,int> levelScores = new Dictionary<int, int>();
	public static Dictionary<int,int[]> levelsData=new Dictionary<int, int[]>();
	public static Dictionary<string,string> boosters=new Dictionary<string, string>(); 
}
/// <summary>
/// One friend's Facebook id and opened level, collected by GetMapData to place an avatar.
/// </summary>
public class FriendsOnMap
{
	public string fbID{get; set;}
	public int level{get; set;}
	public Sprite userImage{get; set;}

}
