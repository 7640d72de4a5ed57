/*
 * Declares the ad reward and ad type enums, and a view that on Start shows the configured reward
 * count as "+N".
 */
using UnityEngine;
using UnityEngine.UI;

public enum AD_REWARD 
{
    NONE,
    MAP_COINS,
    COINS,
    LIFE,
    CONTINUE_GAME,
    BOOSTER_COINS,
    SPIN_COINS
}

public enum AD_TYPE
{
    NONE,
    WIN,
    FAIL
}

public class RewardedVideoScript : MonoBehaviour {
    public Text rewardCount;
    public static RewardedVideoScript instance;
    public Sprite lifeIcon;
    public Image imgsrc;
    void Awake() {
        instance = this;
    }
    // Use this for initialization
    void Start () {
        rewardCount.text = "+" + Configure.instance.rewardCount.ToString();
        // Reward type 0 shows the life icon; any other type keeps the image's current sprite.
        if (Configure.instance.rewardType == 0) {
            imgsrc.sprite = lifeIcon;
        }
	}
	
}
