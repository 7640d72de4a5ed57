// Stand-in for ironSource rewarded video: the host sets availability, reward and failure; a show raises the events in order (no reward when the player skips).
using System;
using System.Reflection;

public class IronSourceError { public string Description; }

public class IronSourcePlacement
{
	internal int amount;
	public int getRewardAmount() => amount;
}

public static class IronSourceEvents
{
	public static event Action onRewardedVideoAdOpenedEvent, onRewardedVideoAdClosedEvent, onRewardedVideoAdStartedEvent, onRewardedVideoAdEndedEvent;
	public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
	public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
	public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

	internal static void AvailabilityChanged(bool on) => onRewardedVideoAvailabilityChangedEvent?.Invoke(on);

	/// <summary>
	/// Every event fires at once inside showRewardedVideo here; with ironSource they arrive later,
	/// as the ad opens, plays and closes.
	/// </summary>
	internal static void Show(string error, int amount)
	{
		if (error != null) { onRewardedVideoAdShowFailedEvent?.Invoke(new() { Description = error }); return; }
		onRewardedVideoAdOpenedEvent?.Invoke();
		onRewardedVideoAdStartedEvent?.Invoke();
		onRewardedVideoAdEndedEvent?.Invoke();
		if (!IronSource.Skip) onRewardedVideoAdRewardedEvent?.Invoke(new() { amount = amount });
		onRewardedVideoAdClosedEvent?.Invoke();
	}

	internal static void Clear()
	{
		foreach (FieldInfo f in typeof(IronSourceEvents).GetFields(BindingFlags.Static | BindingFlags.NonPublic)) f.SetValue(null, null);
	}
}

public class IronSource
{
	public static readonly IronSource Agent = new();
	public static int RewardAmount, Shows;
	public static bool Fail, Skip;
	public static bool Available { get; private set; }

	public static void SetAvailable(bool on) { if (on != Available) IronSourceEvents.AvailabilityChanged(Available = on); }
	public static void Reset() { IronSourceEvents.Clear(); Available = Fail = Skip = false; RewardAmount = Shows = 0; }

	public bool isRewardedVideoAvailable() => Available;

	public void showRewardedVideo()
	{
		Shows++;
		IronSourceEvents.Show(Fail ? "Show failed" : Available ? null : "No ads to show", RewardAmount);
	}
}
