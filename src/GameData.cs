using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's saved progress: the counters, kept in PlayerPrefs under the Configure key names,
/// and each level's score, stars and whether the result has reached the server.
/// </summary>
public class GameData : MonoBehaviour
{
	public static GameData instance;

	public int playerCoin;
	public int openedLevel = 1;
	public int singleBreaker;
	public int rowBreaker;
	public int columnBreaker;
	public int rainbowBreaker;
	public int ovenBreaker;
	public int beginFiveMoves;
	public int beginRainbow;
	public int beginBombBreaker;

	int totalScores;

	void Awake()
	{
		instance = this;
		Dictionary<string, int> data = PrepareGameData();
		// The keys are copied first, since writing to the dictionary while enumerating Keys
		// throws. A missing pref keeps the field's default: level 1, all else 0.
		foreach (string key in new List<string>(data.Keys))
			data[key] = PlayerPrefs.GetInt(key, data[key]);
		SetGameData(data);
	}

	public int GetPlayerCoin() { return playerCoin; }
	public int GetOpendedLevel() { return openedLevel; }
	public int GetSingleBreaker() { return singleBreaker; }
	public int GetRowBreaker() { return rowBreaker; }
	public int GetColumnBreaker() { return columnBreaker; }
	public int GetRainbowBreaker() { return rainbowBreaker; }
	public int GetOvenBreaker() { return ovenBreaker; }
	public int GetBeginFiveMoves() { return beginFiveMoves; }
	public int GetBeginRainbow() { return beginRainbow; }
	public int GetBeginBombBreaker() { return beginBombBreaker; }

	/// <summary>
	/// Saving and loading both use this list. A new counter needs an entry here and a line in
	/// SetGameData.
	/// </summary>
	public Dictionary<string, int> PrepareGameData()
	{
		return new Dictionary<string, int>()
		{
			{Configure.player_coin, playerCoin},
			{Configure.opened_level, openedLevel},
			{Configure.single_breaker, singleBreaker},
			{Configure.row_breaker, rowBreaker},
			{Configure.column_breaker, columnBreaker},
			{Configure.rainbow_breaker, rainbowBreaker},
			{Configure.oven_breaker, ovenBreaker},
			{Configure.begin_five_moves, beginFiveMoves},
			{Configure.begin_rainbow, beginRainbow},
			{Configure.begin_bomb_breaker, beginBombBreaker}
		};
	}

	public void SaveGameData(Dictionary<string, int> data)
	{
		foreach (KeyValuePair<string, int> item in data)
			PlayerPrefs.SetInt(item.Key, item.Value);
	}

	void SetGameData(Dictionary<string, int> data)
	{
		// Each key must be present, or the lookup throws.
		playerCoin = data[Configure.player_coin];
		openedLevel = data[Configure.opened_level];
		singleBreaker = data[Configure.single_breaker];
		rowBreaker = data[Configure.row_breaker];
		columnBreaker = data[Configure.column_breaker];
		rainbowBreaker = data[Configure.rainbow_breaker];
		ovenBreaker = data[Configure.oven_breaker];
		beginFiveMoves = data[Configure.begin_five_moves];
		beginRainbow = data[Configure.begin_rainbow];
		beginBombBreaker = data[Configure.begin_bomb_breaker];
	}

	/// <summary>
	/// parseStatus 1 marks the result as already on the server.
	/// </summary>
	public void SaveLevelStatistics(int level, int score, int stars, int parseStatus)
	{
		// Keys are per level: level 7 uses "level_score_7", "level_star_7" and "level_parse_7".
		PlayerPrefs.SetInt("level_score_" + level, score);
		PlayerPrefs.SetInt("level_star_" + level, stars);
		PlayerPrefs.SetInt("level_parse_" + level, parseStatus);
	}

	/// <summary>
	/// A level never saved reads as 0.
	/// </summary>
	public int GetLevelScore(int level) { return PlayerPrefs.GetInt("level_score_" + level); }
	public int GetLevelStar(int level) { return PlayerPrefs.GetInt("level_star_" + level); }
	public int GetLevelParseStatus(int level) { return PlayerPrefs.GetInt("level_parse_" + level); }

	public void SaveParseLevelStatus(int level)
	{
		PlayerPrefs.SetInt("level_parse_" + level, 1);
	}

	/// <summary>
	/// Adds up the saved scores of the opened levels.
	/// </summary>
	public void Update_All_Scores()
	{
		totalScores = 0;
		// Levels 1 to openedLevel count. With openedLevel 3 and scores 100, 250 and none saved,
		// the total is 350.
		for (int i = 1; i <= openedLevel; i++)
			totalScores += GetLevelScore(i);
	}

	public int GetTotalScores() { return totalScores; }

	/// <summary>
	/// Back to a new player's data: level 1, no counters and no level results.
	/// </summary>
	public void ResetData()
	{
		// This must run before openedLevel goes back to 1, so that every opened level is cleared.
		// Results above openedLevel stay.
		for (int i = 1; i <= openedLevel; i++)
			SaveLevelStatistics(i, 0, 0, 0);
		playerCoin = singleBreaker = rowBreaker = columnBreaker = rainbowBreaker = ovenBreaker = 0;
		beginFiveMoves = beginRainbow = beginBombBreaker = 0;
		openedLevel = 1;
		SaveGameData(PrepareGameData());
	}
}
