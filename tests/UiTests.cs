/*
 * Checks interface behavior: the back key and quit popup, the saved language's title, music
 * following the sound setting, and timed animations of the settings panel and sales girl. Also
 * covers the targets grid layout and the saved positions of map level nodes. Animations are
 * stepped with Engine.Frame.
 */
using GAF.Core;
using GAFInternal.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiTests : GameTest
{
	[Fact]
	public void TheBackKeyOpensAndClosesTheQuitPopupUnlessLoading()
	{
		Engine.Press(KeyCode.Escape);
		Scenes.Run();
		Assert.NotNull(GameObject.Find("Canvas/QuitPopup(Clone)"));
		Engine.Press(KeyCode.Escape);
		Scenes.Run();
		Assert.Null(GameObject.Find("QuitPopup(Clone)"));

		// While the splash loading image shows, Escape is expected to open no quit popup.
		Find<SplashScene>("Splash").loadingImage.SetActive(true);
		Engine.Press(KeyCode.Escape);
		Scenes.Run();
		Assert.Null(GameObject.Find("QuitPopup(Clone)"));
	}

	[Fact]
	public void OnlyTheTitleOfTheSavedLanguageShows()
	{
		// The language key holds 0 after start, so only Title_0 shows; saving 1 and restarting
		// swaps them.
		Assert.Equal(0, PlayerPrefs.GetInt(Configure.currentLaung, -1));
		Assert.NotNull(GameObject.Find("Title_0"));
		Assert.Null(GameObject.Find("Title_1"));

		Scenes.Start(() => PlayerPrefs.SetInt(Configure.currentLaung, 1));
		Assert.Null(GameObject.Find("Title_0"));
		Assert.NotNull(GameObject.Find("Title_1"));
	}

	[Fact]
	public void TheMusicPlaysOnlyWhenSoundIsOn()
	{
		GameObject music = GameObject.Find("Music");
		Assert.False(music.GetComponent<AudioSource>().enabled);
		PlayerPrefs.SetInt("sound_on", 1);
		// Re-enabling the music object makes it check sound_on again.
		music.SetActive(false);
		music.SetActive(true);
		Assert.True(music.GetComponent<AudioSource>().enabled);
	}

	[Fact]
	public void TheSettingsPanelGrowsFromFlatInHalfASecond()
	{
		ToMap();
		GameObject panel = null;
		// The Settings root is looked up in Engine.Roots because GameObject.Find does not return
		// inactive objects.
		foreach (GameObject root in Engine.Roots)
			if (root.name == "Settings")
				panel = root;
		panel.SetActive(true);
		Assert.Equal(0, panel.transform.localScale.y);
		// After 12 frames the y scale is expected between 0.3 and 0.5, and after 25 in all the
		// panel is full size.
		for (int frame = 0; frame < 12; frame++)
			Engine.Frame();
		Assert.InRange(panel.transform.localScale.y, 0.3f, 0.5f);
		for (int frame = 0; frame < 13; frame++)
			Engine.Frame();
		Assert.Equal(Vector3.one, panel.transform.localScale);
	}

	[Fact]
	public void TheSalesGirlBlinksOnceHerSequenceEnds()
	{
		ToMap();
		GAFBakedMovieClip clip = Find<GAFBakedMovieClip>("SalesGirl");
		Assert.Equal("welldone", clip.sequence);
		// After 45 frames the welldone sequence is over and the clip loops eye_blink.
		for (int frame = 0; frame < 45; frame++)
			Engine.Frame();
		Assert.Equal("eye_blink", clip.sequence);
		Assert.Equal(GAFWrapMode.Loop, clip.wrapMode);
		Assert.True(clip.isPlaying());
	}

	[Fact]
	public void TheTargetsGridGetsItsLayout()
	{
		GameObject targets = new GameObject("Targets");
		// Adding TargetGridSetUp alone is expected to give its object a GridLayoutGroup.
		targets.AddComponent<TargetGridSetUp>();
		Assert.NotNull(targets.GetComponent<GridLayoutGroup>());
	}

	[Fact]
	public void TheLevelNodesPositionsAreSavedInSiblingOrder()
	{
		ToMap();
		Transform levels = Find<Transform>("Levels");
		// The local x and y of level node i are saved under Level_X_i and Level_Y_i, following
		// child order.
		for (int i = 0; i < levels.childCount; i++)
		{
			Assert.Equal(levels.GetChild(i).localPosition.x, PlayerPrefs.GetFloat("Level_X_" + i));
			Assert.Equal(levels.GetChild(i).localPosition.y, PlayerPrefs.GetFloat("Level_Y_" + i));
		}
	}
}
