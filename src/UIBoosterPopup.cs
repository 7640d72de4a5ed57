using UnityEngine;

public class UIBoosterPopup : MonoBehaviour
{
	public static UIBoosterPopup Instance;

	void Awake()
	{
		Instance = this;
	}

	public void CoinsAdReward(int amount)
	{
		GameData.instance.playerCoin += amount;
		// The same reward as the shop and the wheel: add the coins, then save all counters.
		GameData.instance.SaveGameData(GameData.instance.PrepareGameData());
	}
}
