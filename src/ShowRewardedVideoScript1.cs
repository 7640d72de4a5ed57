/*
 * Shows an IronSource rewarded video when the player asks for one and a network connection exists,
 * then pays out the reward chosen beforehand in Configure.instance.currentReward. Start keeps this
 * component as the static Instance and subscribes its handlers to IronSourceEvents. The rewarded
 * callback switches on currentReward to route the placement's amount to the matching manager. The
 * rewarded, closed and show-failed handlers each reset currentReward to NONE, so callers must set
 * it before every ad.
 */
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShowRewardedVideoScript1 : MonoBehaviour
{
    public static ShowRewardedVideoScript1 Instance;

    void Start()
    {
        // Each Start overwrites Instance, so the most recently started component is the one
        // exposed.
        Instance = this;

        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
    }

    public void ShowRewardedVideoButtonClicked()
    {
        // With no connection, only an alert is shown; no ad is requested and currentReward keeps
        // its value.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            MobileNativePopups.OpenAlertDialog("Network", "No Internet Access", "OK", () =>
            {
                Debug.Log("Accept was pressed");
            });
        }
        else
        {
            //see if rewarded video is available, if yes show it
            if (IronSource.Agent.isRewardedVideoAvailable())
                IronSource.Agent.showRewardedVideo();
        }
    }
    private void RewardedVideoAvailabilityChangedEvent(bool canShowAd)
    {
    }

    private void RewardedVideoAdOpenedEvent()
    {
    }

    private void RewardedVideoAdRewardedEvent(IronSourcePlacement ssp)
    {
        switch (Configure.instance.currentReward)
        {
            case AD_REWARD.COINS:
                ShopManager.instance.CoinsAdReward(ssp.getRewardAmount());
                // Coin-type rewards pass the placement's reward amount to both their manager and
                // the reward popup.
                Configure.instance.RewardPopupOpen(ssp.getRewardAmount(), 1);
                break;
            case AD_REWARD.CONTINUE_GAME:
                // CONTINUE_GAME ignores the amount and opens no reward popup.
                UILosePopup.Instance.ContinueAdReward();
                break;
            case AD_REWARD.LIFE:
                LifePopup.Instance.LifeAdReward();
                // LIFE ignores the placement amount and shows a fixed 1 in the popup.
                Configure.instance.RewardPopupOpen(1, 0);
                break;
            case AD_REWARD.MAP_COINS:
                MapScene.Instance.CoinAdReward(ssp.getRewardAmount());
                Configure.instance.RewardPopupOpen(ssp.getRewardAmount(), 1);
                break;
            case AD_REWARD.BOOSTER_COINS:
                UIBoosterPopup.Instance.CoinsAdReward(ssp.getRewardAmount());
                Configure.instance.RewardPopupOpen(ssp.getRewardAmount(), 1);
                break;
            case AD_REWARD.SPIN_COINS:
                FortuneWheelManager.Instance.CoinsAdReward(ssp.getRewardAmount());
                Configure.instance.RewardPopupOpen(ssp.getRewardAmount(), 1);
                break;
        }
        // Cleared after paying out so a later rewarded event without a fresh selection falls
        // through the switch and grants nothing.
        Configure.instance.currentReward = AD_REWARD.NONE;
    }

    private void RewardedVideoAdClosedEvent()
    {
        // Closing clears the selection whether or not a reward was paid.
        Configure.instance.currentReward = AD_REWARD.NONE;
    }

    private void RewardedVideoAdStartedEvent()
    {
    }

    private void RewardedVideoAdEndedEvent()
    {
    }

    private void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        Configure.instance.currentReward = AD_REWARD.NONE;
    }
}
