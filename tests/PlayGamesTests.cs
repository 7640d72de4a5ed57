/*
 * Checks the Google Play Games flow of TestGPGMenu: signing in and out through its button, silent
 * sign-in at start, milestone achievements and the total score sent to the leaderboard. Reported
 * achievements are read from PlayGamesPlatform.Progress as ids, in the order they were sent.
 */
using System.Linq;
using GooglePlayGames;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using Xunit;

public class PlayGamesTests : GameTest
{
	static string[] Reported()
	{
		return PlayGamesPlatform.Progress.Select(p => p.id).ToArray();
	}

	[Fact]
	public void TheSignInButtonTogglesSignInAndSignOut()
	{
		GameData.instance.openedLevel = 60;
		Application.internetReachability = NetworkReachability.NotReachable;
		TestGPGMenu.Instance.Login();
		Assert.Equal("No Internet Access", MobileNativePopups.Message);
		Assert.False(Social.localUser.authenticated);

		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// Signing in with opened level 60 reports the milestones below it, 10 and 50.
		TestGPGMenu.Instance.Login();
		Assert.True(Social.localUser.authenticated);
		Assert.Equal(1, PlayerPrefs.GetInt("GoogleLogin"));
		Assert.Equal(new[] { "achievement_level_10", "achievement_level_50" }, Reported());

		// When signed in, the button asks through a popup: Cancel keeps the session, while Sign
		// Out ends it and clears GoogleLogin.
		TestGPGMenu.Instance.Login();
		MobileNativePopups.Press("Cancel");
		Assert.True(Social.localUser.authenticated);
		TestGPGMenu.Instance.Login();
		MobileNativePopups.Press("Sign Out");
		Assert.False(Social.localUser.authenticated);
		Assert.Equal(0, PlayerPrefs.GetInt("GoogleLogin"));
	}

	[Fact]
	public void SilentSignInAtStartOnlyWhenRememberedAndOnline()
	{
		Assert.False(Social.localUser.authenticated);
		// The action writes PlayerPrefs for the restart; opened level 11 passes only the level 10
		// milestone.
		Scenes.Start(() =>
		{
			PlayerPrefs.SetInt("GoogleLogin", 1);
			PlayerPrefs.SetInt(Configure.opened_level, 11);
		});
		Assert.True(Social.localUser.authenticated);
		Assert.Equal(new[] { "achievement_level_10" }, Reported());

		Scenes.Start(() =>
		{
			PlayerPrefs.SetInt("GoogleLogin", 1);
			Application.internetReachability = NetworkReachability.NotReachable;
		});
		Assert.False(Social.localUser.authenticated);
	}

	[Theory]
	[InlineData(10, "achievement_level_10")]
	[InlineData(11, null)]
	[InlineData(1000, "achievement_level_1000")]
	[InlineData(1001, null)]
	public void AWinReportsTheAchievementOfAMilestoneLevel(int level, string key)
	{
		ToMap();
		Go("PlayButton");
		LevelLoader.instance.level = level;
		// Nothing is reported while signed out. Once signed in, a win reports an achievement only
		// for a milestone level, as 10 and 1000 are and 11 and 1001 are not.
		TestGPGMenu.Instance.UnlockAchivementOnWin();
		Assert.Empty(Reported());

		Social.localUser.Authenticate(ok => { });
		TestGPGMenu.Instance.UnlockAchivementOnWin();
		Assert.Equal(key == null ? new string[0] : new[] { key }, Reported());
	}

	[Theory]
	[InlineData(10, 0)]
	[InlineData(11, 1)]
	[InlineData(120, 3)]
	[InlineData(1000, 12)]
	[InlineData(1001, 13)]
	public void StartReportsEveryMilestoneBelowTheOpenedLevel(int openedLevel, int count)
	{
		Social.localUser.Authenticate(ok => { });
		PlayGamesPlatform.Progress.Clear();
		GameData.instance.openedLevel = openedLevel;
		// Keys of achiveKey below the opened level are reported in order. Opened level 1000 counts
		// 12 keys and 1001 counts 13, so the 1000 milestone counts only once it is passed.
		TestGPGMenu.Instance.UnlockOnStart();
		Assert.Equal(TestGPGMenu.Instance.achiveKey.Take(count), Reported());
	}

	[Fact]
	public void TheTotalScoreGoesToTheLeaderboardOnlyWhenSignedIn()
	{
		// Before Login the score is dropped; afterwards exactly one score of 900 is sent.
		TestGPGMenu.Instance.SubmitHighScore(900);
		Assert.Empty(PlayGamesPlatform.Scores);
		TestGPGMenu.Instance.Login();
		TestGPGMenu.Instance.SubmitHighScore(900);
		Assert.Equal(900, Assert.Single(PlayGamesPlatform.Scores).score);
	}
}
