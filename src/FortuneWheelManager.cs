using UnityEngine;

public class FortuneWheelManager : MonoBehaviour
{
	public static FortuneWheelManager Instance;

	void Awake()
	{
		Instance = this;
	}

	public void CoinsAdReward(int amount)
	{
		GameData.instance.playerCoin += amount;
		// Every counter is written, not only the coins.
		GameData.instance.SaveGameData(GameData.instance.PrepareGameData());
	}
}
