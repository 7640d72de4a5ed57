/*
 * Checks rewarded ads and remote settings. WatchAd sets the pending reward in Configure, makes
 * IronSource ready with a set amount and presses the ad button. Each test then checks the coins or
 * lives given, the RewardPopup shown and the pending reward cleared. Other tests feed
 * RemoteSettings.Deliver with a key dictionary and read back the costs and ad switches in
 * UnityRemoteData.
 */
using System;
using System.Collections.Generic;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RewardTests : GameTest
{
	static void WatchAd(AD_REWARD reward, int amount)
	{
		Configure.instance.SetCurrentReward(reward);
		IronSource.RewardAmount = amount;
		IronSource.SetAvailable(true);
		ShowRewardedVideoScript1.Instance.ShowRewardedVideoButtonClicked();
		Scenes.Run();
	}

	/// <summary>
	/// Null while no reward popup is open under Canvas.
	/// </summary>
	static GameObject RewardPopup { get { return GameObject.Find("Canvas/RewardPopup(Clone)"); } }

	static void CloseRewardPopup()
	{
		RewardPopup.GetComponent<Popup>().Close();
		Scenes.Run();
	}

	[Fact]
	public void EachCoinRewardAddsTheAmountAndShowsThePopup()
	{
		ToMap();
		int coins = 0;
		// Each coin reward adds 25 on top of the earlier ones, so the expected total climbs 25,
		// 50, 75, 100.
		foreach (AD_REWARD reward in new[] { AD_REWARD.COINS, AD_REWARD.MAP_COINS, AD_REWARD.BOOSTER_COINS, AD_REWARD.SPIN_COINS })
		{
			WatchAd(reward, 25);
			coins += 25;
			Assert.Equal(coins, PlayerPrefs.GetInt(Configure.player_coin));
			Assert.Equal("+25", RewardPopup.transform.GetChild(0).GetComponent<Text>().text);
			Assert.Equal("coin icon", RewardPopup.transform.GetChild(1).GetComponent<Image>().sprite.name);
			Assert.Equal(AD_REWARD.NONE, Configure.instance.currentReward);
			CloseRewardPopup();
		}
	}

	[Fact]
	public void ALifeAdGivesOneLifeWithTheLifeIcon()
	{
		ToMap();
		// A life ad gives one life whatever the ad's amount, here 25.
		WatchAd(AD_REWARD.LIFE, 25);
		Assert.Equal(1, PlayerPrefs.GetInt("life"));
		Assert.Equal("+1", RewardPopup.transform.GetChild(0).GetComponent<Text>().text);
		Assert.Equal("life icon", RewardPopup.transform.GetChild(1).GetComponent<Image>().sprite.name);
	}

	[Fact]
	public void AContinueAdLetsTheLevelGoOnWithoutAPopup()
	{
		ToMap();
		Go("PlayButton");
		// The continue reward resumes the level with 5 moves and gives no coins and no popup.
		WatchAd(AD_REWARD.CONTINUE_GAME, 25);
		Assert.Null(GameObject.Find("LosePopup"));
		Assert.Equal(5, Board.Instance.moves);
		Assert.Null(RewardPopup);
		Assert.Equal(0, GameData.instance.playerCoin);
	}

	[Fact]
	public void NoAdIsShownOfflineOrWhenNoneIsAvailable()
	{
		ToMap();
		// Offline no ad is shown and a message pops up; online an ad still has to be available.
		Application.internetReachability = NetworkReachability.NotReachable;
		WatchAd(AD_REWARD.COINS, 25);
		Assert.Equal("No Internet Access", MobileNativePopups.Message);
		Assert.Equal(0, IronSource.Shows);

		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		IronSource.SetAvailable(false);
		ShowRewardedVideoScript1.Instance.ShowRewardedVideoButtonClicked();
		Assert.Equal(0, IronSource.Shows);
		Assert.Equal(0, GameData.instance.playerCoin);
	}

	[Fact]
	public void ThePendingRewardIsDroppedWhenTheAdIsSkippedOrFails()
	{
		ToMap();
		// A skipped or failed ad must clear the pending reward, so the later successful ad gives
		// nothing.
		IronSource.Skip = true;
		WatchAd(AD_REWARD.COINS, 25);
		Assert.Equal(AD_REWARD.NONE, Configure.instance.currentReward);
		IronSource.Skip = false;
		IronSource.Fail = true;
		WatchAd(AD_REWARD.MAP_COINS, 25);
		Assert.Equal(AD_REWARD.NONE, Configure.instance.currentReward);

		IronSource.Fail = false;
		ShowRewardedVideoScript1.Instance.ShowRewardedVideoButtonClicked();
		Scenes.Run();
		Assert.Equal(0, GameData.instance.playerCoin);
		Assert.Null(RewardPopup);
	}

	[Fact]
	public void TheBackKeyWaitsWhileTheRewardPopupIsOpen()
	{
		Configure.instance.RewardPopupOpen(5, 1);
		Scenes.Run();
		// While the reward popup is open Escape does nothing; after it closes, Escape opens the
		// quit popup.
		Engine.Press(KeyCode.Escape);
		Scenes.Run();
		Assert.Null(GameObject.Find("QuitPopup(Clone)"));

		CloseRewardPopup();
		Engine.Press(KeyCode.Escape);
		Scenes.Run();
		Assert.NotNull(GameObject.Find("Canvas/QuitPopup(Clone)"));
	}

	[Fact]
	public void RemoteSettingsSetTheCostsAndKeepWhatIsNotDelivered()
	{
		// Booster values are two numbers split on a comma, and keys missing from a delivery keep
		// their values. The spin cost stays 7 through the first delivery, and the second, with
		// only cost_per_spin, leaves the rest as the first set them.
		UnityRemoteData.spinCost = 7;
		UnityRemoteData.isAdsEnabled = true;
		RemoteSettings.Deliver(new Dictionary<string, string>
		{
			{"cost_per_levelContinue", "90"}, {"cost_per_life", "60"}, {"booster_pack1", "500"}, {"booster_pack2", "1200"}, {"single_breaker", "30,50"}, {"begin_bomb_breaker", "5,9"},
			{"AdsLive", "false"}, {"Ad_LevelFail_Counter", "4"}, {"Ad_StartLevel", "6"}
		});
		Assert.False(UnityRemoteData.isAdsEnabled);
		Assert.Equal(new[] { 4, 6 }, new[] { UnityRemoteData.adsFailCounter, UnityRemoteData.adsStartlevel });
		Assert.Equal(new[] { 90, 7, 60, 500, 1200 }, new[] { UnityRemoteData.keepPlayingCost, UnityRemoteData.spinCost, UnityRemoteData.recoveryCostPerLife, UnityRemoteData.package1Amount, UnityRemoteData.package2Amount });
		Assert.Equal(new[] { 30, 50, 5, 9 }, new[] { UnityRemoteData.singleBreakerCost1, UnityRemoteData.singleBreakerCost2, UnityRemoteData.beginBombBreakerCost1, UnityRemoteData.beginBombBreakerCost2 });

		RemoteSettings.Deliver(new Dictionary<string, string> { { "cost_per_spin", "20" } });
		Assert.Equal(20, UnityRemoteData.spinCost);
		Assert.Equal(90, UnityRemoteData.keepPlayingCost);
		Assert.Equal(50, UnityRemoteData.singleBreakerCost2);
	}

	[Fact]
	public void ABoosterValueWithOnePartIsRefused()
	{
		UnityRemoteData.rowBreakerCost1 = 3;
		// A booster value with one part throws IndexOutOfRangeException, and rowBreakerCost1 keeps
		// 3.
		Assert.Throws<IndexOutOfRangeException>(() => RemoteSettings.Deliver(new Dictionary<string, string> { { "row_breaker", "40" } }));
		Assert.Equal(3, UnityRemoteData.rowBreakerCost1);
	}
}
