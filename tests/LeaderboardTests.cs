/*
 * Checks how level results and booster counters go to Parse and how the level leaderboard ranks
 * the player against Facebook friends. Also checks how friends' avatars are placed on the map, and
 * how saved progress survives a new GameData and reaches the Google Play leaderboard. Server data
 * comes from SendUserLevelData and SendUserBoostData under a logged-in account, or from SeedScore
 * rows saved as if by other devices. A leaderboard refreshes when its object is toggled off and on
 * and frames run; its rows are read back from the container's children.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using GooglePlayGames;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LeaderboardTests : GameTest
{
	/// <summary>
	/// Single fails on zero or several rows, so this also checks that a level never gets a
	/// duplicate row.
	/// </summary>
	static ParseObject ScoreRow(int level)
	{
		return Rows("FBUserScore").Single(r => r.Get<int>("level") == level);
	}

	[Fact]
	public void ALevelsResultGoesToTheServerOnceAndOnlyAHigherScoreReplacesIt()
	{
		ToMap();
		// Before login nothing is sent.
		SocialController.Instance.SendUserLevelData(3, 1200, 2);
		Scenes.Run();
		Assert.Empty(Rows("FBUserScore"));

		Login("100");
		SocialController.Instance.SendUserLevelData(3, 1200, 2);
		Scenes.Run();
		ParseObject row = ScoreRow(3);
		Assert.Equal(3, row["level"]);
		Assert.Equal("100", row["fbID"]);
		Assert.Same(ParseUser.CurrentUser, row["userid"]);
		Assert.Equal(1, GameData.instance.GetLevelParseStatus(3));

		// While level 3 has parse status 1 the result is not sent again, so even the higher 2000
		// leaves 1200 on the server.
		SocialController.Instance.SendUserLevelData(3, 2000, 3);
		Scenes.Run();
		Assert.Equal(1200, ScoreRow(3)["score"]);

		// Saving a local result with status 0 reopens the level. 900 is then refused for being
		// below 1200 and the status stays 0. The next higher score, 1500, replaces score and stars
		// in the same row.
		GameData.instance.SaveLevelStatistics(3, 900, 1, 0);
		SocialController.Instance.SendUserLevelData(3, 900, 1);
		Scenes.Run();
		Assert.Equal(1200, ScoreRow(3)["score"]);
		Assert.Equal(0, GameData.instance.GetLevelParseStatus(3));

		SocialController.Instance.SendUserLevelData(3, 1500, 3);
		Scenes.Run();
		Assert.Equal(1500, ScoreRow(3)["score"]);
		Assert.Equal(3, ScoreRow(3)["stars"]);
		Assert.Single(Rows("FBUserScore"));
	}

	[Fact]
	public void CountersGoToThePlayersRowAndInGameMakeTheRowWhenMissing()
	{
		ToMap();
		Login("100");
		SocialController.Instance.SendUserBoostData(Configure.row_breaker, "7");
		Scenes.Run();
		Assert.Equal("7", Rows("playerdata").Single()[Configure.row_breaker]);

		// With the row's userid cleared, no row of the player is found. The in-game send is
		// expected to make a new row holding the current 40 coins.
		Rows("playerdata").Single()["userid"] = null;
		GameData.instance.playerCoin = 40;
		SocialController.Instance.SendUserBoostData(Configure.oven_breaker, "2");
		SocialController.Instance.SendUserBoostDataInGame(Configure.oven_breaker, "2");
		Scenes.Run();
		ParseObject made = Rows("playerdata").Single(r => r["userid"] != null);
		Assert.Equal("40", made[Configure.player_coin]);
	}

	/// <summary>
	/// Sets the level while the leaderboard is off, so switching it on loads that level's results.
	/// </summary>
	LeadboardManager OpenLeaderboard(int level)
	{
		Go("PlayButton");
		LeadboardManager board = Find<LeadboardManager>("Leaderboard");
		board.gameObject.SetActive(false);
		LevelLoader.instance.level = level;
		board.gameObject.SetActive(true);
		Scenes.Run();
		return board;
	}

	/// <summary>
	/// Returns the shown rows in child order, which is their rank order.
	/// </summary>
	static List<LeadboardObject> Shown(LeadboardManager board)
	{
		return Enumerable.Range(0, board.container.transform.childCount)
			.Select(i => board.container.transform.GetChild(i).GetComponent<LeadboardObject>()).ToList();
	}

	[Fact]
	public void FriendsLeaderboardShowsTheTopFiveOfPlayerAndFriends()
	{
		ToMap();
		Login("100");
		SocialController.Instance.SendUserLevelData(2, 800, 2);
		// Dan scores highest but is no friend of Ann, and Bob's second row is for level 3. So only
		// Bob, Ann and Cid rank for level 2, highest score first.
		SeedScore("200", "Bob", 2, 1200);
		SeedScore("300", "Cid", 2, 0);
		SeedScore("400", "Dan", 2, 5000);
		SeedScore("200", "Bob", 3, 700);
		LeadboardManager board = OpenLeaderboard(2);

		List<LeadboardObject> rows = Shown(board);
		Assert.Equal(new[] { "Bob", "Ann", "Cid" }, rows.Select(r => r.playerName.text));
		Assert.Equal(new[] { "1", "2", "3" }, rows.Select(r => r.place.text));
		Assert.Equal(new[] { "1200", "800", "0" }, rows.Select(r => r.score.text));
		// Cid's row, with a zero score, still takes place 3 but is expected to stay inactive.
		Assert.Equal(new[] { true, true, false }, rows.Select(r => r.gameObject.activeSelf));
		Assert.Equal("picture of 200", rows[0].icon.sprite.name);
		Assert.Equal("picture of 100", rows[1].icon.sprite.name);
		Assert.False(board.fb_Button.activeSelf);

		// Opening the board again must not add rows to the three already shown.
		board.gameObject.SetActive(false);
		board.gameObject.SetActive(true);
		Scenes.Run();
		Assert.Equal(3, Shown(board).Count);
	}

	[Fact]
	public void LeaderboardWithoutFriendsOfflineOrLoggedOut()
	{
		// Eve has no friends, so only her own local result shows, named You, with 650.
		FacebookStub.AddAccount("500", "Eve");
		ToMap();
		Login("500");
		GameData.instance.SaveLevelStatistics(1, 650, 2, 1);
		LeadboardManager board = OpenLeaderboard(1);
		LeadboardObject own = Assert.Single(Shown(board));
		Assert.Equal("You", own.playerName.text);
		Assert.Equal("650", own.score.text);

		// Offline the board is expected to be empty with its info text shown. Logged out, it shows
		// the Facebook button instead.
		Application.internetReachability = NetworkReachability.NotReachable;
		board.gameObject.SetActive(false);
		board.gameObject.SetActive(true);
		Scenes.Run();
		Assert.Empty(Shown(board));
		Assert.True(board.infoText.activeSelf);

		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		SocialController.FBLogout();
		board.gameObject.SetActive(false);
		board.gameObject.SetActive(true);
		Scenes.Run();
		Assert.True(board.fb_Button.activeSelf);
		Assert.Empty(Shown(board));
	}

	[Fact]
	public void ARowShowsItsScoreWithTheCrownForFirstPlace()
	{
		GameObject row = (GameObject)Object.Instantiate(Resources.Load("LeaderboardRow"));
		LeadboardObject obj = row.GetComponent<LeadboardObject>();
		Sprite picture = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0, 0));
		// Setting PlayerData fills the texts and icon from the Score, and position 1 turns the
		// crown on.
		obj.PlayerData = new Score { position = 1, playername = "Bob", score = 1200, userImage = picture };
		Assert.Equal(new[] { "1", "Bob", "1200" }, new[] { obj.place.text, obj.playerName.text, obj.score.text });
		Assert.Same(picture, obj.icon.sprite);
		Assert.True(obj.crown.activeSelf);
	}

	[Fact]
	public void TopScoresOfALevel()
	{
		ToMap();
		Login("100");
		SocialController.Instance.SendUserLevelData(4, 300, 1);
		// Eleven players score 1000 to 1010. GetLevelScore is expected to cap the list at ten,
		// best first, while GetLevelUserScore returns only Ann's 300.
		for (int i = 0; i < 11; i++)
			SeedScore("9" + i, "P" + i, 4, 1000 + i);
		SeedScore("200", "Bob", 5, 50);
		Scenes.Run();

		List<Score> top = Engine.OnFrameLoop(() => SocialController.GetLevelScore(4));
		Assert.Equal(10, top.Count);
		Assert.Equal(1010, top[0].score);
		Assert.Equal(300, Assert.Single(Engine.OnFrameLoop(() => SocialController.GetLevelUserScore(4))).score);

		// Bob's level 5 score sets resultsExists; level 6 has no rows, so a later call clears it.
		SocialController.Instance.StartCoroutine(SocialController.Instance.GetBestScoreFriends(5));
		Scenes.Run();
		Assert.True(SocialController.resultsExists);
		SocialController.Instance.StartCoroutine(SocialController.Instance.GetBestScoreFriends(6));
		Scenes.Run();
		Assert.False(SocialController.resultsExists);
	}

	[Fact]
	public void FriendsStandAboveTheirLevelOnTheMapWithoutStacking()
	{
		ToMap();
		// Bob has opened level 4 and Cid level 0. Bob's avatar is expected one unit above the
		// Level4 node, and the other two avatars parked at x -1000 instead of stacking.
		Seed("playerdata", "fbid", "200", Configure.opened_level, "4");
		Seed("playerdata", "fbid", "300", Configure.opened_level, "0");
		Login("100");
		Go("PlayButton");
		Go("MapButton");

		List<AvatarManager> avatars = SocialController.Instance.friendsOnMapList;
		Assert.Equal(3, avatars.Count);
		Assert.Equal(3, SocialController.Instance.mapFriends.transform.childCount);
		Vector3 node = GameObject.Find("Level4").transform.position;
		AvatarManager bob = avatars.Single(a => a.icon.sprite.name == "picture of 200");
		Assert.Equal(new[] { node.x, node.y + 1, 0 }, new[] { bob.transform.position.x, bob.transform.position.y, bob.transform.position.z });
		Assert.All(avatars.Where(a => a != bob), a => Assert.Equal(-1000, a.transform.position.x));
	}

	[Fact]
	public void SavedProgressKeepsCountersLevelResultsAndTheTotalScore()
	{
		ToMap();
		// Authenticating first lets GetMapData report the total score to Google Play.
		PlayGamesPlatform.Instance.Authenticate(ok => { });
		GameData.instance.playerCoin = 120;
		GameData.instance.openedLevel = 3;
		GameData.instance.SaveGameData(GameData.instance.PrepareGameData());
		GameData.instance.SaveLevelStatistics(1, 400, 3, 0);
		GameData.instance.SaveLevelStatistics(2, 250, 1, 1);
		GameData.instance.SaveLevelStatistics(5, 999, 1, 1);
		// A fresh GameData on Managers must read the saved counters and results back.
		Object.Destroy(GameData.instance);
		GameData data = GameObject.Find("Managers").AddComponent<GameData>();
		Assert.Equal(120, data.GetPlayerCoin());
		Assert.Equal(3, data.GetOpendedLevel());
		Assert.Equal(1, data.GetLevelStar(2));

		SocialController.Instance.StartCoroutine(SocialController.Instance.GetMapData());
		Scenes.Run();
		// 650 is 400 plus 250 from levels 1 and 2; level 5's 999, above opened level 3, is not
		// counted.
		Assert.Equal(650, PlayGamesPlatform.Scores.Last().score);

		// ResetData puts the opened level back to 1 and coins and scores to 0.
		data.ResetData();
		Assert.Equal(1, PlayerPrefs.GetInt(Configure.opened_level));
		Assert.Equal(0, PlayerPrefs.GetInt(Configure.player_coin));
		Assert.Equal(0, data.GetLevelScore(1));
	}
}
