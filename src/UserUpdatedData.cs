/*
 * Syncs level progress and inventory counts between local GameData and the server through
 * SocialController, with the PlayerPrefs flag OnfirstLogin choosing the direction. While that flag
 * is 0, GetBoosterdataFromServer raises each local count to the server value when the server's is
 * higher, records the server's opened level and saves GameData. Otherwise it only compares opened
 * levels and, if the local one is ahead, sends every level's score and stars in batches.
 * UpdateDataOnFbLogin uploads level and booster data when the local opened level exceeds
 * UserMaxLevel. The first instance becomes Instance and later ones destroy their GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Parse;
public class UserUpdatedData : MonoBehaviour
{
    public static UserUpdatedData Instance = null;
    /// <summary>
    /// Set true only by UpdateDataOnFbLogin when OnfirstLogin is nonzero and local progress is
    /// ahead; nothing here sets it back to false.
    /// </summary>
    public static bool maxlevelsUpdated;
    /// <summary>
    /// Server's opened level, set in GetBoosterdataFromServer; it stays 1 until then, so any
    /// progress past level 1 triggers an upload.
    /// </summary>
    int UserMaxLevel = 1;
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != null)
        {
            // Destroys the duplicate's GameObject, but the rest of Awake still runs for it.
            Destroy(gameObject);
        }
        // Creates the flag as 0 on first run, which selects the merge path in
        // GetBoosterdataFromServer.
        if (!PlayerPrefs.HasKey("OnfirstLogin"))
            PlayerPrefs.SetInt("OnfirstLogin", 0);
    }
    public void UpdateDataOnFbLogin()
    {
        if (GameData.instance.GetOpendedLevel() > UserMaxLevel)
        {
            if (PlayerPrefs.GetInt("OnfirstLogin") != 0)
                maxlevelsUpdated = true;

            // Sends levels 1 up to one below the opened level, e.g. opened level 4 sends 1, 2 and
            // 3; sendBulkData includes the opened level itself.
            for (int i = 1; i < GameData.instance.GetOpendedLevel(); i++)
            {
                SocialController.Instance.SendUserLevelData(i, GameData.instance.GetLevelScore(i), GameData.instance.GetLevelStar(i));
            }
            // Booster data follows the level data and is sent only in this branch.
            SetBoosterdatatoServer();
        }
    }
    public void SetBoosterdatatoServer()
    {
        Dictionary<string, string> boosterdata = new Dictionary<string, string>()
        {
            {Configure.opened_level,GameData.instance.openedLevel.ToString()},
            {Configure.player_coin,GameData.instance.playerCoin.ToString()},
            {Configure.single_breaker,GameData.instance.singleBreaker.ToString()},
            {Configure.row_breaker,GameData.instance.rowBreaker.ToString()},
            {Configure.column_breaker,GameData.instance.columnBreaker.ToString()},
            {Configure.rainbow_breaker,GameData.instance.rainbowBreaker.ToString()},
            {Configure.oven_breaker,GameData.instance.ovenBreaker.ToString()},
            {Configure.begin_five_moves,GameData.instance.beginFiveMoves.ToString()},
            {Configure.begin_rainbow,GameData.instance.beginRainbow.ToString()},
            {Configure.begin_bomb_breaker,GameData.instance.beginBombBreaker.ToString()}
        };
        // One SendUserBoostData call per entry, ten in all, with every value sent as a string.
        foreach (var item in boosterdata)
        {
            SocialController.Instance.SendUserBoostData(item.Key, item.Value);
        }
    }
    public void GetBoosterdataFromServer(Dictionary<string, string> boosterData)
    {
        if (PlayerPrefs.GetInt("OnfirstLogin") == 0)
        {
            foreach (KeyValuePair<string, string> boosterobject in boosterData)
            {
                // Keys match by substring and each check is a separate if, so one key can satisfy
                // several checks. Counts only grow: local 3 coins and server 10 gives 10, local 10
                // and server 3 keeps 10. Values must parse as int or int.Parse throws.
                if (boosterobject.Key.Contains(Configure.player_coin))
                {
                    if (int.Parse(boosterobject.Value) > GameData.instance.GetPlayerCoin())
                        GameData.instance.playerCoin = int.Parse(boosterobject.Value);
                }
                if (boosterobject.Key.Contains(Configure.single_breaker))
                {
                    if (int.Parse(boosterobject.Value) > GameData.instance.GetSingleBreaker())
                        GameData.instance.singleBreaker = int.Parse(boosterobject.Value);
                }
                if (boosterobject.Key.Contains(Configure.row_breaker))
                {
                    if (int.Parse(boosterobject.Value) > GameData.instance.GetRowBreaker())
                        GameData.instance.rowBreaker = int.Parse(boosterobject.Value);
                }
                if (boosterobject.Key.Contains(Configure.column_breaker))
                {
                    if (int.Parse(boosterobject.Value) > GameData.instance.GetColumnBreaker())
                        GameData.instance.columnBreaker = int.Parse(boosterobject.Value);
                }
                if (boosterobject.Key.Contains(Configure.rainbow_breaker))
                {
                    if (int.Parse(boosterobject.Value) > GameData.instance.GetRainbowBreaker())
                        GameData.instance.rainbowBreaker = int.Parse(boosterobject.Value);
                }
                if (boosterobject.Key.Contains(Configure.oven_breaker))
                {
                    if (int.Parse(boosterobject.Value) > GameData.instance.GetOvenBreaker())
                        GameData.instance.ovenBreaker = int.Parse(boosterobject.Value);
                }
                if (boosterobject.Key.Contains(Configure.begin_five_moves))
                {
                    if (int.Parse(boosterobject.Value) > GameData.instance.GetBeginFiveMoves())
                        GameData.instance.beginFiveMoves = int.Parse(boosterobject.Value);
                }
                if (boosterobject.Key.Contains(Configure.begin_rainbow))
                {
                    if (int.Parse(boosterobject.Value) > GameData.instance.GetBeginRainbow())
                        GameData.instance.beginRainbow = int.Parse(boosterobject.Value);
                }
                if (boosterobject.Key.Contains(Configure.begin_bomb_breaker))
                {
                    if (int.Parse(boosterobject.Value) > GameData.instance.GetBeginBombBreaker())
                        GameData.instance.beginBombBreaker = int.Parse(boosterobject.Value);
                }
                if (boosterobject.Key.Contains(Configure.opened_level))
                {
                    if (int.Parse(boosterobject.Value) > GameData.instance.GetOpendedLevel())
                        GameData.instance.openedLevel = int.Parse(boosterobject.Value);
                    // UserMaxLevel takes the server value even when it is lower than the local
                    // level.
                    UserMaxLevel = int.Parse(boosterobject.Value);
                }
            }
            // Saved once, after all entries are merged.
            GameData.instance.SaveGameData(GameData.instance.PrepareGameData());
        }
        else
        {
            // After first login, server counts are not merged; only the level comparison decides
            // whether to upload.
            UpdateUserDataOnFb_Init(boosterData);
        }
    }
    /// <summary>
    /// Each array holds the score at index 0 and stars at index 1, so it needs at least two items;
    /// every level is saved with 1 as the last argument.
    /// </summary>
    public void GetLeveldataFromServer(Dictionary<int, int[]> LevelScore_Stars)
    {
        foreach (KeyValuePair<int, int[]> item in LevelScore_Stars)
        {
            GameData.instance.SaveLevelStatistics(item.Key, item.Value[0], item.Value[1], 1);
        }
    }
    public void UpdateUserDataOnFb_Init(Dictionary<string, string> boosterData)
    {
        // Stays 1 when no opened_level key is present, so any local progress beyond level 1
        // triggers the upload.
        int useropenedLevel = 1;
        foreach (KeyValuePair<string, string> boosterobject in boosterData)
        {
            if (boosterobject.Key.Contains(Configure.opened_level))
            {
                useropenedLevel = int.Parse(boosterobject.Value);
            }
        }
        if (GameData.instance.GetOpendedLevel() > useropenedLevel)
        {
            StartCoroutine(sendBulkData());
        }
    }
    IEnumerator sendBulkData()
    {
        // Sends levels 1 through the opened level inclusive, pausing 1.5 seconds after every 50th;
        // e.g. 120 levels go out as 50, wait, 50, wait, 20.
        for (int i = 1; i <= GameData.instance.GetOpendedLevel(); i++)
        {
            SocialController.Instance.SendUserLevelData(i, GameData.instance.GetLevelScore(i), GameData.instance.GetLevelStar(i));
            if (i % 50 == 0)
            {
                yield return new WaitForSeconds(1.5f);
            }
        }
    }
}
