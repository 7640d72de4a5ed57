// The host example's scenes: what the game's Splash, Map and Game scenes and its prefabs hold for
// the scripts, built in code with every inspector field that they use wired, as Unity would load them.
using System.Collections.Generic;
using GAF.Core;
using GAFInternal.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
	public const int LevelNodes = 12;
	static GameObject quitPopup, rewardPopup, leaderboardRow, friendAvatar;

	/// <summary>Resets the engine and the stand-ins, registers the prefabs and loads Splash;
	/// device is what the device already held (PlayerPrefs from an earlier run).</summary>
	public static void Start(System.Action device = null)
	{
		Engine.Reset();
		Parse.ParseStore.Reset();
		Facebook.Unity.FacebookStub.Reset();
		GooglePlayGames.PlayGamesPlatform.Reset();
		IronSource.Reset();
		TheNextFlow.UnityPlugins.MobileNativePopups.Reset();
		// The device values go in after the resets and before any scene is built, so Awake methods
		// read them.
		device?.Invoke();
		// BuildSplash and BuildGame read the static prefab fields, so these must exist before
		// Splash loads.
		MakePrefabs();
		// Build runs on every later load too, including Map and Game reached through
		// SceneTransition.
		SceneManager.sceneLoaded += Build;
		SceneManager.LoadScene("Splash");
		Run();
	}

	/// <summary>Runs frames until no coroutine runs and no scene waits to load.</summary>
	public static void Run()
	{
		Engine.Frame();
		// The cap stops a coroutine that never ends from hanging the host. Run then returns with
		// Engine.Busy still true.
		for (int i = 0; i < 10000 && Engine.Busy; i++)
			Engine.Frame();
	}

	static GameObject Make(string name, Transform parent = null)
	{
		var go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent);
		return go;
	}

	static Text MakeText(string name, Transform parent, string text)
	{
		Text t = Make(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	static Sprite Art(string name)
	{
		// A 1×1 texture is enough, because only the sprite's name is shown by Describe.
		return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
	}

	static void MakePrefabs()
	{
		quitPopup = Engine.Prefab("QuitPopup");
		quitPopup.AddComponent<Popup>();
		MakeText("Message", quitPopup.transform, "Quit the game?");

		rewardPopup = Engine.Prefab("RewardPopup");
		rewardPopup.AddComponent<Popup>();
		RewardedVideoScript reward = rewardPopup.AddComponent<RewardedVideoScript>();
		reward.rewardCount = MakeText("Count", rewardPopup.transform, "");
		reward.imgsrc = Make("Icon", rewardPopup.transform).AddComponent<Image>();
		reward.imgsrc.sprite = Art("coin icon");
		reward.lifeIcon = Art("life icon");

		leaderboardRow = Engine.Prefab("LeaderboardRow");
		LeadboardObject row = leaderboardRow.AddComponent<LeadboardObject>();
		row.icon = Make("Icon", leaderboardRow.transform).AddComponent<Image>();
		row.icon.sprite = Art("default avatar");
		row.place = MakeText("Place", leaderboardRow.transform, "");
		row.playerName = MakeText("Name", leaderboardRow.transform, "");
		row.score = MakeText("Score", leaderboardRow.transform, "");
		row.crown = Make("Crown", leaderboardRow.transform);
		row.crown.SetActive(false);

		GameObject avatar = Engine.Prefab("AvatarManagerMap");
		avatar.AddComponent<AvatarManager>().icon = avatar.AddComponent<Image>();
		avatar.GetComponent<Image>().sprite = Art("default avatar");

		friendAvatar = Engine.Prefab("FriendAvatar");
		friendAvatar.AddComponent<FriendAvatar>().image = friendAvatar.AddComponent<Image>();
	}

	static void Build(Scene scene, LoadSceneMode mode)
	{
		// Every scene gets a Canvas root first, and BuildGame finds it by that name.
		Make("Canvas");
		// Any scene name other than Splash or Map builds Game.
		if (scene.name == "Splash")
			BuildSplash();
		else if (scene.name == "Map")
			BuildMap();
		else
			BuildGame();
	}

	static void BuildSplash()
	{
		GameObject splash = Make("Splash");
		SplashScene splashScene = splash.AddComponent<SplashScene>();
		splash.AddComponent<SceneTransition>().scene = "Map";
		splashScene.quitPopup = splash.AddComponent<PopupOpener>();
		splashScene.quitPopup.popupPrefab = quitPopup;
		splashScene.loadingImage = Make("LoadingImage", splash.transform);
		splashScene.loadingImage.SetActive(false);

		TitleChange title = Make("Title").AddComponent<TitleChange>();
		title.titlesObj = new[] { MakeText("Title_0", title.transform, "Sweet Match").gameObject, MakeText("Title_1", title.transform, "Dulce Match").gameObject };
		Make("Music").AddComponent<SoundStatus>();

		GameObject managers = Make("Managers");
		managers.AddComponent<ParseInit>();
		Configure configure = managers.AddComponent<Configure>();
		configure.rewardPopup = managers.AddComponent<PopupOpener>();
		configure.rewardPopup.popupPrefab = rewardPopup;
		managers.AddComponent<GameData>();
		managers.AddComponent<SocialController>().mapFriends = Make("MapFriends", managers.transform);
		managers.AddComponent<UserUpdatedData>();
		managers.AddComponent<FacebookManager>();
		managers.AddComponent<FacebookLogin>();
		managers.AddComponent<LoadFriendAvatar>().freindAvaterPrefab = friendAvatar.GetComponent<FriendAvatar>();
		var keys = new List<string>();
		// Thirteen keys in the order of the levels: achiveKey[0] is "achievement_level_10" and
		// achiveKey[12] is "achievement_level_1000".
		foreach (int level in new[] { 10, 50, 100, 150, 200, 250, 300, 350, 400, 450, 500, 750, 1000 })
			keys.Add("achievement_level_" + level);
		managers.AddComponent<TestGPGMenu>().achiveKey = keys.ToArray();
		managers.AddComponent<UnityRemoteData>();
		managers.AddComponent<ShowRewardedVideoScript1>();
	}

	static void BuildMap()
	{
		MapScene map = Make("Map").AddComponent<MapScene>();
		Transform panel = Make("LoginPanel", map.transform).transform;
		map.Fb_loginButton = Make("FbLoginButton", panel);
		map.fb_InviteButton = Make("FbInviteButton", panel);
		map.fb_InviteButton.SetActive(false);
		map.loadingParse = Make("LoadingParse", map.transform);
		map.loadingParse.SetActive(false);

		Transform levels = Make("Levels").AddComponent<GetTotalLevelPos>().transform;
		for (int i = 1; i <= LevelNodes; i++)
			Make("Level" + i, levels).transform.localPosition = new Vector3(i % 2 == 0 ? 1.5f : -1.5f, 2f * i, 0);

		Make("Shop").AddComponent<ShopManager>();
		Make("BoosterPopup").AddComponent<UIBoosterPopup>();
		Make("FortuneWheel").AddComponent<FortuneWheelManager>();
		Make("LifePopup").AddComponent<LifePopup>();
		GameObject settings = Make("Settings");
		settings.AddComponent<SettingAnimation>();
		settings.SetActive(false);

		GameObject girl = Make("SalesGirl");
		GAFBakedMovieClip clip = girl.AddComponent<GAFBakedMovieClip>();
		clip.lengths["welldone"] = 40;
		clip.lengths["eye_blink"] = 20;
		clip.setSequence("welldone", true);
		girl.AddComponent<SalesGirl>();
		Make("PlayButton").AddComponent<SceneTransition>().scene = "Game";
	}

	static void BuildGame()
	{
		Board board = Make("Board").AddComponent<Board>();
		board.fbLoading = Make("FbLoading", board.transform);
		board.fbLoading.SetActive(false);
		// This reads GameData.instance, which is set when Splash's Managers wake. Building Game
		// before Splash ever loaded throws here.
		Make("LevelLoader").AddComponent<LevelLoader>().level = GameData.instance.GetOpendedLevel();

		// This relies on the Canvas made first in Build.
		LeadboardManager leaderboard = Make("Leaderboard", GameObject.Find("Canvas").transform).AddComponent<LeadboardManager>();
		leaderboard.playerIconPrefab = leaderboardRow;
		leaderboard.fb_Button = Make("FbButton", leaderboard.transform);
		leaderboard.leaderboardBack = Make("Back", leaderboard.transform);
		leaderboard.container = Make("Container", leaderboard.transform);
		leaderboard.infoText = MakeText("Info", leaderboard.transform, "No internet connection").gameObject;

		GameObject lose = Make("LosePopup", GameObject.Find("Canvas").transform);
		lose.AddComponent<Popup>();
		lose.AddComponent<UILosePopup>();
		Make("Targets").AddComponent<TargetGridSetUp>();
		Make("MapButton").AddComponent<SceneTransition>().scene = "Map";
	}
}
