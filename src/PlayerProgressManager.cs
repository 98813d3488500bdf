/*
 * Stores player progress counters, flags and strings in PlayerPrefs under keys prefixed
 * "Progress.". Each property reads or writes storage directly on every access, with no cached
 * copy; float and bool values go through PlayerPrefsExtra, while ints and strings use PlayerPrefs
 * itself.
 */
using UnityEngine;

namespace AlvoRo
{
public class PlayerProgressManager : Singleton<PlayerProgressManager>
{
	private const string CurrentRaidIdKey = "Progress.CurrentRaidId";
	private const string CurrentFarmRaidIdKey = "Progress.CurrentFarmRaidId";
	private const string GamesWonKey = "Progress.GamesWon";
	private const string GamesLostKey = "Progress.GamesLost";
	private const string TimesReachedSpaceshipKey = "Progress.TimesReachedSpaceship";
	private const string TotalTimeSpentKey = "Progress.TotalTimeSpent";
	private const string WalkthroughTimeKey = "Progress.WalkthroughTime";
	private const string WavePosKey = "Progress.WavePos";
	private const string WaveIntroStartedKey = "Progress.WaveIntroStarted";
	private const string WaveIntroFinishedKey = "Progress.WaveIntroFinished";
	private const string Decoration = "Progress.Decoration";
	private const string DestructedNodesKey = "Progress.DestructedNodes";


	/// <summary>
	/// A profile with no stored value starts at raid 0.
	/// </summary>
	public int CurrentRaidId
	{
		get { return PlayerPrefs.GetInt(CurrentRaidIdKey, 0); }
		set { PlayerPrefs.SetInt(CurrentRaidIdKey, value); }
	}
	
	public int CurrentFarmRaidId
	{
		// With no stored value, the farm raid starts at FarmMinLevel from the global settings
		// rather than 0.
		get { return PlayerPrefs.GetInt(CurrentFarmRaidIdKey, SingletonSettings<GlobalParamsManager>.Instance.FarmMinLevel); }
		set { PlayerPrefs.SetInt(CurrentFarmRaidIdKey, value); }
	}

	public int GamesWon
	{
		get { return PlayerPrefs.GetInt(GamesWonKey, 0); }
		set{ PlayerPrefs.SetInt(GamesWonKey, value); }
	}

	public int GamesLost
	{
		get { return PlayerPrefs.GetInt(GamesLostKey, 0); }
		set{ PlayerPrefs.SetInt(GamesLostKey, value); }
	}

	public int TimesReachedSpaceship
	{
		get { return PlayerPrefs.GetInt(TimesReachedSpaceshipKey, 0); }
		set { PlayerPrefs.SetInt(TimesReachedSpaceshipKey, value); }
	}

	public float TotalTimeSpent
	{
		get { return PlayerPrefsExtra.GetFloat(TotalTimeSpentKey, 0f); }
		set { PlayerPrefsExtra.SetFloat(TotalTimeSpentKey, value); }
	}

	public float WalkthroughTime
	{
		get { return PlayerPrefsExtra.GetFloat(WalkthroughTimeKey, 0f); }
		set { PlayerPrefsExtra.SetFloat(WalkthroughTimeKey, value); }
	}

	public float WavePos
	{
		get { return PlayerPrefsExtra.GetFloat(WavePosKey, 0f); }
		set { PlayerPrefsExtra.SetFloat(WavePosKey, value); }
	}

	public bool WaveIntroStarted
	{
		get { return PlayerPrefsExtra.GetBool(WaveIntroStartedKey, false); }
		set { PlayerPrefsExtra.SetBool(WaveIntroStartedKey, value); }
	}

	public bool WaveIntroFinished
	{
		get { return PlayerPrefsExtra.GetBool(WaveIntroFinishedKey, false); }
		set { PlayerPrefsExtra.SetBool(WaveIntroFinishedKey, value); }
	}
	
	/// <summary>
	/// Each decoration id gets its own key, "Progress.Decoration#" followed by the id; an id never
	/// set reads back as an empty string.
	/// </summary>
	public void SetDecoration(string id, string value) => PlayerPrefs.SetString($"{Decoration}#{id}", value);
	public string GetDecoration(string id) => PlayerPrefs.GetString($"{Decoration}#{id}", string.Empty);

	/// <summary>
	/// A single string; how the node list is encoded is left to the callers.
	/// </summary>
	public string DestructedNodes
	{
		get { return PlayerPrefs.GetString(DestructedNodesKey, string.Empty); }
		set { PlayerPrefs.SetString(DestructedNodesKey, value); }
	}
}
}
