/*
 * Holds game settings from Unity Remote Settings in static fields, with their key names as static
 * strings beside them. Start keeps the object across scene loads and subscribes
 * HandleUpdatedEventHandler to RemoteSettings.Updated. Each update copies every key that is
 * present into its field and leaves missing keys at their current value. Booster prices arrive as
 * comma-separated pairs, which BoosterValues splits into a first and second cost. Until an update
 * supplies them, ads stay on, the ad counters are 1, 1 and 3, and all costs are 0.
 */
using UnityEngine;

public class UnityRemoteData : MonoBehaviour
{

    /// <summary>
    /// Key names for the ad switches and ad counters below.
    /// </summary>
    public static string Ad_Live = "AdsLive";
    public static string Ad_Win_available = "Ads_At_LevelWin";
    public static string Ad_Fail_available = "Ads_At_LevelFail";
    public static string Ad_Win_Counter = "Ad_LevelWin_Counter";
    public static string Ad_fail_Counter = "Ad_LevelFail_Counter";
    public static string Ad_StartLevel = "Ad_StartLevel";

    public static string boosterPack1 = "booster_pack1";
    public static string boosterPack2 = "booster_pack2";
    public static string cost_per_life = "cost_per_life";
    public static string cost_per_spin = "cost_per_spin";
    public static string cost_per_levelContinue = "cost_per_levelContinue";

    /// <summary>
    /// Booster key names; BoosterValues switches on the same literal strings, so renaming one here
    /// without its case leaves those costs unset.
    /// </summary>
    public static string single_breaker_costs = "single_breaker";
    public static string row_breaker_costs = "row_breaker";
    public static string column_breaker_costs = "column_breaker";
    public static string rainbow_breaker_costs = "rainbow_breaker";
    public static string oven_breaker_costs = "oven_breaker";
    public static string begin_five_moves_costs = "begin_five_moves";
    public static string begin_rainbow_costs = "begin_rainbow";
    public static string begin_bomb_breaker_costs = "begin_bomb_breaker";


    /// <summary>
    /// Ads are on by default and stay on unless a remote update turns them off.
    /// </summary>
    public static bool isAdsEnabled = true;
    public static bool isAds_WinEnabled = true;
    public static bool isAds_FailEnabled = true;

    public static int package1Amount;
    public static int package2Amount;

    /// <summary>
    /// Filled by BoosterValues: Cost1 is the first number of the remote string and Cost2 the
    /// second.
    /// </summary>
    public static int beginFiveMovesCost1;
    public static int beginFiveMovesCost2;
    public static int beginRainbowCost1;
    public static int beginRainbowCost2;
    public static int beginBombBreakerCost1;
    public static int beginBombBreakerCost2;

    public static int singleBreakerCost1;
    public static int singleBreakerCost2;
    public static int rowBreakerCost1;
    public static int rowBreakerCost2;
    public static int columnBreakerCost1;
    public static int columnBreakerCost2;
    public static int rainbowBreakerCost1;
    public static int rainbowBreakerCost2;
    public static int ovenBreakerCost1;
    public static int ovenBreakerCost2;

    public static int recoveryCostPerLife;
    public static int keepPlayingCost;
    public static int spinCost;

    /// <summary>
    /// Defaults used until the remote counters arrive.
    /// </summary>
    public static int adsWinCounter = 1;
    public static int adsFailCounter = 1;
    public static int adsStartlevel = 3;

    void Start()
    {
        // Kept across scene loads so the subscription survives; updates raised before Start runs
        // are not received.
        DontDestroyOnLoad(gameObject);
        RemoteSettings.Updated += HandleUpdatedEventHandler;
    }

    /// <summary>
    /// Static, so it reads and writes only static fields and needs no instance.
    /// </summary>
    public static void HandleUpdatedEventHandler()
    {
        if (UnityEngine.RemoteSettings.HasKey(cost_per_levelContinue))
            keepPlayingCost = UnityEngine.RemoteSettings.GetInt(cost_per_levelContinue);

        if (UnityEngine.RemoteSettings.HasKey(cost_per_spin))
            spinCost = UnityEngine.RemoteSettings.GetInt(cost_per_spin);

        if (UnityEngine.RemoteSettings.HasKey(cost_per_life))
            recoveryCostPerLife = UnityEngine.RemoteSettings.GetInt(cost_per_life);

        if (UnityEngine.RemoteSettings.HasKey(boosterPack1))
            package1Amount = UnityEngine.RemoteSettings.GetInt(boosterPack1);

        if (UnityEngine.RemoteSettings.HasKey(boosterPack2))
            package2Amount = UnityEngine.RemoteSettings.GetInt(boosterPack2);

        if (UnityEngine.RemoteSettings.HasKey(Ad_Live))
            isAdsEnabled = UnityEngine.RemoteSettings.GetBool(Ad_Live);

        if (UnityEngine.RemoteSettings.HasKey(Ad_Win_available))
            isAds_WinEnabled = UnityEngine.RemoteSettings.GetBool(Ad_Win_available);

        if (UnityEngine.RemoteSettings.HasKey(Ad_Fail_available))
            isAds_FailEnabled = UnityEngine.RemoteSettings.GetBool(Ad_Fail_available);

        if (UnityEngine.RemoteSettings.HasKey(Ad_Win_Counter))
            adsWinCounter = UnityEngine.RemoteSettings.GetInt(Ad_Win_Counter);

        if (UnityEngine.RemoteSettings.HasKey(Ad_fail_Counter))
            adsFailCounter = UnityEngine.RemoteSettings.GetInt(Ad_fail_Counter);

        if (UnityEngine.RemoteSettings.HasKey(Ad_StartLevel))
            adsStartlevel = UnityEngine.RemoteSettings.GetInt(Ad_StartLevel);

        // Each booster key is handled on its own; a missing key leaves that booster's costs
        // unchanged.
        BoosterValues(begin_bomb_breaker_costs);
        BoosterValues(begin_rainbow_costs);
        BoosterValues(begin_five_moves_costs);
        BoosterValues(single_breaker_costs);
        BoosterValues(row_breaker_costs);
        BoosterValues(column_breaker_costs);
        BoosterValues(rainbow_breaker_costs);
        BoosterValues(oven_breaker_costs);
    }
    /// <summary>
    /// Example: "5,9" under row_breaker sets rowBreakerCost1 to 5 and rowBreakerCost2 to 9. The
    /// string needs at least two comma-separated integers; extra parts are ignored, and fewer or
    /// non-numeric parts throw from the index or int.Parse.
    /// </summary>
    public static void BoosterValues(string key)
    {
        string bosterString = string.Empty;
        int cost1 = 0;
        int cost2 = 0;
        if (UnityEngine.RemoteSettings.HasKey(key))
        {
            bosterString= UnityEngine.RemoteSettings.GetString(key);
            string[] costStrings = bosterString.Split(',');
            cost1 = int.Parse(costStrings[0]);
            cost2 = int.Parse(costStrings[1]);
            // A key with no matching case is parsed but stored nowhere.
            switch (key)
            {
                case "single_breaker":
                    singleBreakerCost1 = cost1;
                    singleBreakerCost2 = cost2;
                    break;
                case "row_breaker":
                    rowBreakerCost1 = cost1;
                    rowBreakerCost2 = cost2;
                    break;
                case "column_breaker":
                    columnBreakerCost1 = cost1;
                    columnBreakerCost2 = cost2;
                    break;
                case "rainbow_breaker":
                    rainbowBreakerCost1 = cost1;
                    rainbowBreakerCost2 = cost2;
                    break;
                case "oven_breaker":
                    ovenBreakerCost1 = cost1;
                    ovenBreakerCost2 = cost2;
                    break;
                case "begin_five_moves":
                    beginFiveMovesCost1 = cost1;
                    beginFiveMovesCost2 = cost2;
                    break;
                case "begin_rainbow":
                    beginRainbowCost1 = cost1;
                    beginRainbowCost2 = cost2;
                    break;
                case "begin_bomb_breaker":
                    beginBombBreakerCost1 = cost1;
                    beginBombBreakerCost2 = cost2;
                    break;
            }
        }
    }
}
