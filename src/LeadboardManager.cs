/*
 * Fills a UI container with leaderboard rows for the current level when the object is enabled, and
 * destroys those rows when it is disabled. ShowLeaderBoard checks network reachability and
 * Facebook login to toggle the login button, back panel and info text, then starts the
 * GetFriendsLeaderBoard coroutine. The coroutine queries Parse for up to five FBUserScore records
 * of the player and friends on that level, waits for the task, and adds each result through
 * BoardData. If no rows exist afterwards and the player is logged in, CreateUserOnBoard adds a
 * single row for the player. playerIconsList tracks every created row so OnDisable can remove
 * them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Threading.Tasks;

using Facebook.Unity;

using Parse;

/// <summary>
/// Shows the friends' leaderboard of the current level
/// </summary>
public class LeadboardManager : MonoBehaviour {	
	/// <summary>
	/// Points at the most recently awakened instance.
	/// </summary>
	public static LeadboardManager Instance;
	
	//--------------PUBLIC FIELDS:--------------//
	public GameObject playerIconPrefab;
    public GameObject fb_Button;
    public GameObject leaderboardBack;
    public GameObject container;
    public GameObject infoText;

    //--------------PRIVATE FIELDS:--------------//
    int placeCounter;
    /// <summary>
    /// Every row made by BoardData or CreateUserOnBoard, kept so OnDisable can destroy them; the
    /// null check there skips rows already destroyed elsewhere.
    /// </summary>
    List<LeadboardObject> playerIconsList = new List<LeadboardObject>();
    //--------------UNITY EVENTS:--------------//
    
	void Awake() 
	{
		Instance = this;
	}

	/// <summary>
	/// Rebuilds the board on each enable; OnDisable has already removed the previous rows, so rows
	/// do not pile up across openings.
	/// </summary>
	void OnEnable()
	{
		ShowLeaderBoard();
	}
    void OnDisable()
    {
        foreach (var item in playerIconsList)
        {
            if (item != null)
                Destroy(item.gameObject);
        }
        // Cleared after destroying so the list holds no references to destroyed rows.
        playerIconsList.Clear();
    }
    public void ShowLeaderBoard()
    {
        if (leaderboardBack!=null)
            leaderboardBack.SetActive(true);

        // With no network, the info text shows, the login button hides and no query starts; the
        // back panel stays active.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            infoText.SetActive(true);
            if (fb_Button.gameObject != null)
                fb_Button.gameObject.SetActive(false);
            return;
        }
        if (fb_Button.gameObject != null)
        {
            if (FB.IsLoggedIn)
            {
                fb_Button.gameObject.SetActive(false);
            }
            else
            {
                // Logged-out players see the login button and lose the back panel, but the
                // coroutine below still starts.
                fb_Button.gameObject.SetActive(true);
                if (leaderboardBack != null)
                    leaderboardBack.SetActive(false);
            }
            infoText.SetActive(false);
        }
        // The level comes from LevelLoader at the moment the board is shown.
        StartCoroutine(GetFriendsLeaderBoard(LevelLoader.instance.level));
    }
    //--------------PUBLIC METHODS:--------------//

    public IEnumerator GetFriendsLeaderBoard(int level)
    {
        // Reset before the query; it turns true only when the query returns at least one record.
        SocialController.resultsExists = false;
        if (SocialController.Instance.Friends != null && SocialController.Instance.Friends.Count > 0)
        {
            List<string> friendIds = new List<string>();
            List<Score> FriendsData = new List<Score>();
            foreach (Dictionary<string, object> user in SocialController.Instance.Friends)
            {
                // Each friend dictionary needs a string "id" entry, or this lookup or cast throws.
                friendIds.Add((string)user["id"]);
            }

            if (friendIds.Any())
            {
                // The pattern is the player's id followed by "|" and each friend id, e.g. player
                // 10 with friends 20 and 30 gives "10|20|30", so fbID can match any of them.
                string regexp = AccessToken.CurrentAccessToken.UserId;
                for (int i = 0; i < friendIds.Count; i++)
                {
                    regexp += "|";
                    regexp += friendIds[i];
                }

                // Highest scores first for this level, at most five; Include loads the linked user
                // so its displayname can be read in the continuation.
                ParseQuery<ParseObject> queryFriends = ParseObject.GetQuery("FBUserScore")
               .Include("userid")
               .OrderByDescending("score")
               .WhereMatches("fbID", regexp)
                 .WhereEqualTo("level", level)
               .Limit(5);
                placeCounter = 0;
                // The continuation may run off Unity's main thread, so it only fills FriendsData;
                // rows are created later in the coroutine.
                Task task = queryFriends.FindAsync().ContinueWith(t =>
                {
                    // Result rethrows if the query failed.
                    IEnumerable<ParseObject> users = t.Result;
                    foreach (ParseObject user in users)
                    {
                        SocialController.resultsExists = true;

                        ParseUser objuser = user.Get<ParseUser>("userid");
                        Score p = new Score();
                        p.playername = objuser["displayname"].ToString();
                        p.userid = objuser.ObjectId;
                        p.score = user.Get<int>("score");
                        p.fbID = user.Get<string>("fbID");
                        FriendsData.Add(p);

                    }
                });

                // Polls once per frame until the query and its continuation have both finished.
                while (!task.IsCompleted)
                {
                    yield return null;
                }
                if (task.IsCompleted)
                {
                   
                    // Results arrive in score order and placeCounter was reset to 0 above, so rows
                    // are numbered 1, 2, 3 in that order.
                    foreach (Score player in FriendsData)
                    {
                        BoardData(player.playername, player.score.ToString(), player.fbID);
                    }
                }
            }

        }
        else
        {
            // No friends list: only the player's own row is shown, and only when logged in.
            if (FB.IsLoggedIn)
                CreateUserOnBoard();
        }
        if (FB.IsLoggedIn)
        {
          
            // Covers a query that returned nothing; when the else branch above already added the
            // player's row, childCount is nonzero and no second row is made.
            if (container.transform.childCount <= 0)
                CreateUserOnBoard();
        }
    }
    /// <summary>
    /// Adds one row at place placeCounter + 1. The player's own row gets the profile sprite, and a
    /// friend's row gets the sprite of the matching FriendAvatar. With no match, the prefab's icon
    /// stays.
    /// </summary>
    public void BoardData(string uname = "", string uscore = "", string fbUserId="")
    {
        GameObject go = Instantiate(playerIconPrefab);
        LeadboardObject obj = go.GetComponent<LeadboardObject>();
        playerIconsList.Add(obj);

        obj.score.text = uscore;
        obj.playerName.text = uname;
        obj.place.text = (placeCounter + 1).ToString();
        
        if (fbUserId== AccessToken.CurrentAccessToken.UserId)
        {
            obj.icon.sprite = FacebookLogin.Instance.fb_image;
        }
        else
        {
            // If several friends share the id, the last match sets the sprite.
            foreach (FriendAvatar frnd in FacebookManager.THIS.listfrinds)
            {
                if (fbUserId == frnd.fId)
                {
                    obj.icon.sprite = frnd.image.sprite;
                }
            }
        }

        // The scale is reset after parenting so the row keeps its prefab size inside the
        // container.
        go.transform.SetParent(container.transform);
        go.transform.localScale = Vector3.one;

        // Friend rows with score "0" are created but hidden. They still take a place number,
        // because placeCounter increments below.
        if (fbUserId != AccessToken.CurrentAccessToken.UserId && uscore == "0")
        {
            go.SetActive(false);
        }
        placeCounter++;
    }
    /// <summary>
    /// Adds one row for the player with the stored score of the current level, always at place 1
    /// and without touching placeCounter.
    /// </summary>
    public void CreateUserOnBoard()
    {
        GameObject go = Instantiate(playerIconPrefab);
        LeadboardObject obj = go.GetComponent<LeadboardObject>();
        playerIconsList.Add(obj);
        obj.score.text = GameData.instance.GetLevelScore(LevelLoader.instance.level).ToString();
        obj.playerName.text = "You";
        obj.place.text = "1";
        // Without a profile sprite the prefab's icon stays.
        if (FacebookLogin.Instance.fb_image != null)
        {
            obj.icon.sprite = FacebookLogin.Instance.fb_image;
        }
        go.transform.SetParent(container.transform);
        go.transform.localScale = Vector3.one;
    }
}
