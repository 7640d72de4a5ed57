using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Parse;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the host example does, on Splash, after resetting the engine, the
/// stand-ins and the game's static state. Facebook has Ann (100, friends 200 and 300), Bob (200),
/// Cid (300) and Dan (400, no friend of Ann's).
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
		FacebookStub.AddAccount("100", "Ann", "200", "300");
		FacebookStub.AddAccount("200", "Bob");
		FacebookStub.AddAccount("300", "Cid");
		FacebookStub.AddAccount("400", "Dan");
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

	/// <summary>From the map (or back from a level) through the scene's own transition button.</summary>
	protected static void Go(string button)
	{
		Find<SceneTransition>(button).PerformTransition();
		Scenes.Run();
	}

	protected static void Login(string id)
	{
		FacebookStub.NextLogin = id;
		SocialController.Instance.LoginToFacebook();
		Scenes.Run();
	}

	protected static List<ParseObject> Rows(string className)
	{
		return ParseStore.Rows.Where(r => r.ClassName == className).ToList();
	}

	/// <summary>A row that the server already holds, as another device saved it.</summary>
	protected static ParseObject Seed(string className, params object[] pairs)
	{
		var row = new ParseObject(className);
		for (int i = 0; i < pairs.Length; i += 2)
			row[(string)pairs[i]] = pairs[i + 1];
		row.SaveAsync();
		return row;
	}

	/// <summary>A friend's level result on the server, linked to a user of its own.</summary>
	protected static void SeedScore(string fbId, string name, int level, int score)
	{
		var user = new ParseUser();
		user["displayname"] = name;
		user.SaveAsync();
		Seed("FBUserScore", "userid", user, "score", score, "level", level, "stars", 1, "fbID", fbId);
	}
}
