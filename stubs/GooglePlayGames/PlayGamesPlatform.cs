// Stand-in for Google Play Games (sign-in, achievements, leaderboard): sign-in works unless the host refuses it; reports are kept.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder { public PlayGamesClientConfiguration Build() => new(); }
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		public static PlayGamesPlatform Instance;
		public static bool Refuse, SignedIn;
		public static readonly List<(string board, long score)> Scores = new();
		public static readonly List<(string id, double progress)> Progress = new();

		/// <summary>
		/// The configuration is ignored here, unlike Play Games.
		/// </summary>
		public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration config) => Instance ??= new();
		public static PlayGamesPlatform Activate() => (PlayGamesPlatform)(Social.Active = Instance ??= new());
		public static void Reset() { SignedIn = Refuse = false; Scores.Clear(); Progress.Clear(); Instance = null; Social.Active = null; }

		public ILocalUser localUser => this;
		public bool authenticated => SignedIn;
		public void Authenticate(Action<bool> done) { SignedIn |= !Refuse; done?.Invoke(SignedIn); }
		public void SignOut() => SignedIn = false;

		// Kept only while signed in; the callback tells whether it was sent.
		public void ReportScore(long score, string board, Action<bool> done) { if (SignedIn) Scores.Add((board, score)); done?.Invoke(SignedIn); }
		public void ReportProgress(string id, double progress, Action<bool> done) { if (SignedIn) Progress.Add((id, progress)); done?.Invoke(SignedIn); }
		/// <summary>
		/// Prints to the console, where Play Games opens its achievements screen.
		/// </summary>
		public void ShowAchievementsUI() => Console.WriteLine("Achievements: " + string.Join(", ", Progress));
		public void ShowLeaderboardUI() => Console.WriteLine("Leaderboard: " + string.Join(", ", Scores));
	}
}
