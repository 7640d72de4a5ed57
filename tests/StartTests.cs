/*
 * Checks that touching start on Splash loads the Map scene, and that SocialController, GameData,
 * Configure and the Managers object exist afterwards.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void TouchOnStartBringsUpTheMapWithTheManagersAlive()
	{
		Assert.Equal("Splash", SceneManager.GetActiveScene().name);
		ToMap();
		Assert.Equal("Map", SceneManager.GetActiveScene().name);
		Assert.NotNull(GameObject.Find("Map"));
		Assert.Null(GameObject.Find("Splash"));
		Assert.True(SocialController.Instance != null && GameData.instance != null && Configure.instance != null);
		Assert.NotNull(GameObject.Find("Managers"));
	}
}
