using UnityEngine;

public class ShopManager : MonoBehaviour
{
	public static ShopManager instance;

	void Awake()
	{
		instance = this;
	}

	public void CoinsAdReward(int amount)
	{
		GameData.instance.playerCoin += amount;
		// The coins are added and every counter saved at once.
		GameData.instance.SaveGameData(GameData.instance.PrepareGameData());
	}
}
