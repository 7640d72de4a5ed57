using UnityEngine;

/// <summary>
/// Game-wide settings: the playerdata column names, which are also the PlayerPrefs keys of the
/// counters, and the reward that a rewarded ad is asked for.
/// </summary>
public class Configure : MonoBehaviour
{
	public static Configure instance;

	public const string player_coin = "player_coin";
	public const string opened_level = "opened_level";
	public const string single_breaker = "single_breaker";
	public const string row_breaker = "row_breaker";
	public const string column_breaker = "column_breaker";
	public const string rainbow_breaker = "rainbow_breaker";
	public const string oven_breaker = "oven_breaker";
	public const string begin_five_moves = "begin_five_moves";
	public const string begin_rainbow = "begin_rainbow";
	public const string begin_bomb_breaker = "begin_bomb_breaker";
	public const string currentLaung = "current_language";

	public int maxLevel = 1000;
	public AD_REWARD currentReward = AD_REWARD.NONE;
	public int rewardCount;
	public int rewardType;
	public PopupOpener rewardPopup;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Called by the button that asks for a rewarded ad, before the ad is shown.
	/// </summary>
	public void SetCurrentReward(AD_REWARD reward)
	{
		currentReward = reward;
	}

	/// <summary>
	/// Type 0 shows the life icon, any other type the coin icon.
	/// </summary>
	public void RewardPopupOpen(int count, int type)
	{
		rewardCount = count;
		rewardType = type;
		rewardPopup.OpenPopup();
	}
}
