using UnityEngine;

public class LifePopup : MonoBehaviour
{
	public static LifePopup Instance;

	void Awake()
	{
		Instance = this;
	}

	public void LifeAdReward()
	{
		// A missing key reads 0, so the first reward gives 1.
		PlayerPrefs.SetInt("life", PlayerPrefs.GetInt("life") + 1);
	}
}
