/*
 * Drives the game through its Facebook and Parse flows, starting from the Splash scene. Each test
 * builds local state with LocalProgress or Seed, then calls Login with the account id that
 * FacebookStub hands out next, and lets Scenes.Run settle the frames. It then checks three places:
 * the rows in ParseStore, PlayerPrefs and GameData's local progress, and the map or board objects
 * left active. Several tests call UserUpdatedData directly to check how server values merge with
 * local ones.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Parse;
using UnityEngine;
using Xunit;

public class FacebookTests : GameTest
{
	/// <summary>
	/// Gives every level below openedLevel a result of 100 times the level and 2 stars. For
	/// example, LocalProgress(3, 250) stores level 1 at 100 and level 2 at 200, opens level 3 and
	/// sets 250 coins.
	/// </summary>
	void LocalProgress(int openedLevel, int coins)
	{
		for (int level = 1; level < openedLevel; level++)
			GameData.instance.SaveLevelStatistics(level, 100 * level, 2, 0);
		GameData.instance.openedLevel = openedLevel;
		GameData.instance.playerCoin = coins;
	}

	[Fact]
	public void FirstLoginFromTheMapSyncsTheServerAndReloadsTheMap()
	{
		ToMap();
		LocalProgress(3, 250);
		// Bob's row already says he reached level 5, and that is where his avatar is expected on
		// the map below.
		Seed("playerdata", "fbid", "200", Configure.opened_level, "5");
		Login("100");

		Assert.Equal("picture of 100", FacebookLogin.Instance.fb_image.texture.name);
		ParseUser user = Rows("_User").OfType<ParseUser>().Single(u => u.Get<string>("facebookId") == "100");
		Assert.Equal("Ann", user["displayname"]);
		Assert.Equal("100", ((Dictionary<string, string>)user["profile"])["facebookId"]);
		// The progress made before login is uploaded: coins and opened level go to Ann's row as
		// strings, and levels 1 and 2 each get one FBUserScore row.
		ParseObject data = Rows("playerdata").Single(r => r.Get<string>("fbid") == "100");
		Assert.Equal("250", data[Configure.player_coin]);
		Assert.Equal("3", data[Configure.opened_level]);
		Assert.Equal(new[] { 1, 2 }, Rows("FBUserScore").Select(r => r.Get<int>("level")).OrderBy(l => l));
		// Level 2 is expected to carry parse status 1 after its upload.
		Assert.Equal(1, GameData.instance.GetLevelParseStatus(2));
		// Friends come in the order FacebookStub lists them for Ann, each with the picture of its
		// own id.
		Assert.Equal(new[] { "200", "300" }, FacebookManager.THIS.listfrinds.Select(f => f.fId));
		Assert.Equal("picture of 300", FacebookManager.THIS.listfrinds[1].image.sprite.texture.name);
		Assert.Equal(2, SocialController.Instance.Friends.Count);
		AvatarManager bob = SocialController.Instance.friendsOnMapList.Single(a => a.icon.sprite.name == "picture of 200");
		// Bob's avatar stands one unit above the node of his level 5.
		Assert.Equal(MapScene.Instance.GetLevelPosition(5).y + 1, bob.transform.position.y);
		Assert.Equal(1, PlayerPrefs.GetInt("OnfirstLogin"));
		Assert.Null(GameObject.Find("LoginPanel"));
		Assert.NotNull(GameObject.Find("Map"));
	}

	[Fact]
	public void ReturningPlayerOnTheMapLoadsFriendsAndSendsLocalProgressInBulk()
	{
		ToMap();
		Login("100");
		// Progress is made after login, so only the return to the map through the two Go calls can
		// send it.
		LocalProgress(60, 0);
		Go("PlayButton");
		Go("MapButton");

		Assert.Null(GameObject.Find("LoginPanel"));
		Assert.Equal(2, FacebookManager.THIS.listfrinds.Count);
		Assert.Equal(60, Rows("FBUserScore").Count);
		Assert.Equal("60", Rows("playerdata").Single()[Configure.opened_level]);
	}

	[Fact]
	public void CancelledLoginHidesTheMapOverlayAndTheBoardLoading()
	{
		ToMap();
		MapScene.Instance.loadingParse.SetActive(true);
		// A null id makes the next login a cancelled one, which is expected to hide the map's
		// Parse loading overlay.
		Login(null);
		Assert.False(MapScene.Instance.loadingParse.activeSelf);

		Go("PlayButton");
		Board.Instance.fbLoading.SetActive(true);
		Board.Instance.mapBtnClicked = true;
		// Account 999 is not among the accounts GameTest adds, so this login is expected to fail
		// as well. It should hide the board's loading, clear mapBtnClicked and create no Parse
		// user.
		Login("999");
		Assert.False(Board.Instance.fbLoading.activeSelf);
		Assert.False(Board.Instance.mapBtnClicked);
		Assert.Empty(Rows("_User"));
	}

	[Fact]
	public void LoginAtALevelsEndSharesTheBoardScore()
	{
		ToMap();
		Go("PlayButton");
		// With the board open and its Facebook loading shown, the login counts as one made at a
		// level's end. It is expected to share exactly one post that names the score and the
		// level.
		Board.Instance.score = 1500;
		Board.Instance.fbLoading.SetActive(true);
		Login("100");

		FacebookStub.Share share = Assert.Single(FacebookStub.Shares);
		Assert.Contains("1500", share.Description);
		Assert.Contains("level 1", share.Description);
		Assert.False(Board.Instance.fbLoading.activeSelf);
	}

	[Fact]
	public void AnotherAccountResetsTheLocalDataBeforeUploading()
	{
		ToMap();
		LocalProgress(4, 300);
		Login("200");
		// Bob's login uploads the four-level local progress under 200. Switching to Ann must reset
		// local data, so none of Bob's coins or results reach her, and every score row stays
		// Bob's.
		SocialController.FBLogout();
		Login("100");

		Assert.Equal("100", PlayerPrefs.GetString("FBUserID"));
		Assert.Equal(1, GameData.instance.openedLevel);
		Assert.Equal(0, GameData.instance.GetLevelScore(2));
		Assert.All(Rows("FBUserScore"), r => Assert.Equal("200", r["fbID"]));
		Assert.Equal("0", Rows("playerdata").Single(r => r.Get<string>("fbid") == "100")[Configure.player_coin]);
	}

	[Fact]
	public void AnotherPlayersUnsyncedProgressStaysOffTheNewAccount()
	{
		ToMap();
		LocalProgress(4, 300);
		// A remembered FBUserID of another account marks the local progress as that player's, so
		// Ann starts from zero coins and level 1.
		PlayerPrefs.SetString("FBUserID", "200");
		Login("100");

		Assert.Equal(0, GameData.instance.playerCoin);
		Assert.Equal(1, GameData.instance.openedLevel);
		Assert.Equal("0", Rows("playerdata").Single()[Configure.player_coin]);
	}

	[Fact]
	public void AServerLoginThatFailsUndoesTheLoginAndTheMapOverlay()
	{
		ToMap();
		// With no network the server login fails. The Facebook login is expected to be undone, the
		// login button kept on the map and no loading overlay left.
		Application.internetReachability = NetworkReachability.NotReachable;
		Login("100");
		Assert.False(FB.IsLoggedIn);
		Assert.NotNull(GameObject.Find("Map/LoginPanel/FbLoginButton"));
		Assert.Null(GameObject.Find("Map/LoadingParse"));
	}

	[Fact]
	public void BoosterSavesThatFailOfflineEnd()
	{
		ToMap();
		Login("100");
		Application.internetReachability = NetworkReachability.NotReachable;
		// Each offline booster save must end, not leave Engine busy, once the frames run.
		SocialController.Instance.SendUserBoostData(Configure.player_coin, "5");
		Scenes.Run();
		Assert.False(Engine.Busy);
		SocialController.Instance.SendUserBoostDataInGame(Configure.player_coin, "5");
		Scenes.Run();
		Assert.False(Engine.Busy);
	}

	[Fact]
	public void LogoutLeavesFacebookAndParse()
	{
		ToMap();
		Login("100");
		SocialController.FBLogout();
		Assert.False(FB.IsLoggedIn);
		Assert.Null(ParseUser.CurrentUser);
	}

	[Fact]
	public void ParseInitSetsUpTheClientBeforeAnyQuery()
	{
		// The first query works because starting from Splash has already set up the client. After
		// ParseStore.Reset, queries fault until a ParseInit component runs a frame.
		Assert.False(ParseObject.GetQuery("playerdata").FindAsync().IsFaulted);
		ParseStore.Reset();
		Assert.True(ParseObject.GetQuery("playerdata").FindAsync().IsFaulted);
		new GameObject("Parse").AddComponent<ParseInit>();
		Scenes.Run();
		Assert.False(ParseObject.GetQuery("playerdata").FindAsync().IsFaulted);
	}

	[Fact]
	public void FirstServerReadMergesEachCounterKeepingTheHigher()
	{
		// Each counter keeps the higher value. Local coins 100 against server 250 give 250, and
		// local row breaker 5 against server 2 keeps 5. A rainbow breaker only on the server gives
		// 3, the column breaker on neither side stays 0, and opened level 8 beats 4.
		GameData.instance.playerCoin = 100;
		GameData.instance.rowBreaker = 5;
		GameData.instance.openedLevel = 8;
		UserUpdatedData.Instance.GetBoosterdataFromServer(new Dictionary<string, string>
		{
			{Configure.player_coin, "250"}, {Configure.row_breaker, "2"}, {Configure.rainbow_breaker, "3"}, {Configure.opened_level, "4"}
		});
		Assert.Equal(250, PlayerPrefs.GetInt(Configure.player_coin));
		Assert.Equal(5, PlayerPrefs.GetInt(Configure.row_breaker));
		Assert.Equal(3, PlayerPrefs.GetInt(Configure.rainbow_breaker));
		Assert.Equal(0, PlayerPrefs.GetInt(Configure.column_breaker));
		Assert.Equal(8, PlayerPrefs.GetInt(Configure.opened_level));
	}

	[Fact]
	public void LaterServerReadsSendLocalProgressAboveTheServersLevel()
	{
		ToMap();
		Login("100");
		GameData.instance.openedLevel = 3;
		// After login the first read is over, so this read no longer merges. It ignores the
		// server's 999 coins and sends only levels above the server's, and there are none, since
		// both sides say 3.
		UserUpdatedData.Instance.GetBoosterdataFromServer(new Dictionary<string, string> { { Configure.opened_level, "3" }, { Configure.player_coin, "999" } });
		Scenes.Run();
		Assert.Empty(Rows("FBUserScore"));
		Assert.Equal(0, GameData.instance.playerCoin);

		// With no opened level from the server, all three local levels 1 to 3 are expected to be
		// sent.
		UserUpdatedData.Instance.UpdateUserDataOnFb_Init(new Dictionary<string, string>());
		Scenes.Run();
		Assert.Equal(new[] { 1, 2, 3 }, Rows("FBUserScore").Select(r => r.Get<int>("level")).OrderBy(l => l));
	}

	[Fact]
	public void ServerLevelResultsAreSavedLocallyAsSent()
	{
		// A server result comes keyed by level as score then stars; it is stored as sent and given
		// parse status 1.
		UserUpdatedData.Instance.GetLeveldataFromServer(new Dictionary<int, int[]> { { 4, new[] { 900, 3 } } });
		Assert.Equal(900, GameData.instance.GetLevelScore(4));
		Assert.Equal(3, GameData.instance.GetLevelStar(4));
		Assert.Equal(1, GameData.instance.GetLevelParseStatus(4));
	}
}
