using UnityEngine;

public class MapScene : MonoBehaviour
{
	public static MapScene Instance;
	public static bool friendsLoaded;

	public GameObject Fb_loginButton;
	public GameObject fb_InviteButton;
	public GameObject loadingParse;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		SocialController.Instance.InitFacebook();
	}

	/// <summary>
	/// The node of a level, from the positions that GetTotalLevelPos saves; level 1 is the first node.
	/// </summary>
	public Vector3 GetLevelPosition(int level)
	{
		return new Vector3(PlayerPrefs.GetFloat("Level_X_" + (level - 1)), PlayerPrefs.GetFloat("Level_Y_" + (level - 1)), 0);
	}

	public void CoinAdReward(int amount)
	{
		GameData.instance.playerCoin += amount;
		GameData.instance.SaveGameData(GameData.instance.PrepareGameData());
	}
}
