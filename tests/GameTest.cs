using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the host example does, on Splash, after resetting the engine, the
/// stand-ins and the game's static state.
/// </summary>
public abstract class GameTest
{
	protected GameTest()
	{
		UserUpdatedData.maxlevelsUpdated = false;
		SocialController.resultsExists = false;
		MapScene.friendsLoaded = false;
		UserData.levelsData.Clear();
		UserData.boosters.Clear();
		Scenes.Start();
	}

	protected static T Find<T>(string name)
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	protected static void ToMap()
	{
		Find<SplashScene>("Splash").TouchStartClick();
		Scenes.Run();
	}
}
