/*
 * Keeps game statistics and achievements locally and syncs them with Steam through Steamworks.NET
 * as a singleton that survives scene loads. Game code calls the Register methods, which mark
 * one-off achievements and raise counters in SteamStats, and CheckStats then unlocks achievements
 * whose counter reached its threshold; both only set flags. Start waits for SteamManager, hooks
 * the callbacks and runs ManualUpdate every three real-time seconds: it requests the current
 * stats, and after OnUserStatsReceived marks them valid it pushes pending unlocks and all counters
 * and calls StoreStats. Received stats replace the local achievement state and counters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AlvoRo;
using Steamworks;
using UnityEngine;

public class SteamAchievements : MonoBehaviour
{
    public static SteamAchievements Instance { get; private set; }

    /// <summary>
    /// App id that each callback's game id must match before the callback is handled.
    /// </summary>
    private CGameID _gameId;
    /// <summary>
    /// Becomes true only once RequestCurrentStats returns true; until then every tick asks again.
    /// </summary>
    private bool _requestedStats;
    /// <summary>
    /// Set only by a successful stats-received callback; before that ManualUpdate pushes nothing,
    /// as Steam accepts stat and achievement writes only after the current stats arrive.
    /// </summary>
    private bool _statsValid;
    /// <summary>
    /// Dirty flag raised by IncreaseStat and UnlockAchievement and cleared only when StoreStats
    /// returns true.
    /// </summary>
    private bool _storeStats;
    /// <summary>
    /// Holds one counter per SteamStat value, all added in Awake; the None entry is kept but never
    /// sent or loaded.
    /// </summary>
    public readonly Dictionary<SteamStat, int> SteamStats = new Dictionary<SteamStat, int>();

    /// <summary>
    /// Held in fields so the registered handlers stay referenced while this component lives.
    /// </summary>
    protected Callback<UserStatsReceived_t> UserStatsReceived;
    protected Callback<UserStatsStored_t> UserStatsStored;
    protected Callback<UserAchievementStored_t> UserAchievementStored;

    /// <summary>
    /// Entries with a stat unlock in CheckStats once that counter reaches RequiredValue; entries
    /// without one are set by a Register method or by Steam's stored state.
    /// </summary>
    public readonly Achievement[] Achievements = 
    {
        new Achievement(AchievementType.FirstBlood, "FirstBlood", "Kill your first monster"),
        new Achievement(AchievementType.BaptismByFire, "Baptism by Fire", "Complete your first raid"),
        new Achievement(AchievementType.FirstQuest, "First Quest", "Complete your first quest"),
        new Achievement(AchievementType.SeasonedFighter, SteamStat.KilledEnemies, 25, "Seasoned Fighter", "Kill 25 monsters"),
        new Achievement(AchievementType.BuckshotBloodbath, "Buckshot Bloodbath", "Kill three enemies with a shotgun round"),
        new Achievement(AchievementType.Reinforcements, "Reinforcements", "Level up a mercenary once"),
        new Achievement(AchievementType.ByAllMeans, SteamStat.SearchedCorpses, 150, "By All Means", "Search 150 corpses"),
        new Achievement(AchievementType.BaneOfCrates, SteamStat.BrokenCrates, 50, "Bane Of Crates", "Break 50 crates"),
        new Achievement(AchievementType.Butcher, SteamStat.KilledEnemies, 1000, "Butcher", "Kill 1000 enemies"),
        new Achievement(AchievementType.GunnerFromHell, SteamStat.KilledEnemiesMachineGun, 250, "Gunner From Hell", "Kill 250 monsters with a machine gun"),
        new Achievement(AchievementType.VacationFund, SteamStat.EarnedCredits, 5000, "Vacation Fund", "Earn 5000 credits"),
        new Achievement(AchievementType.MasterKiller, SteamStat.KilledEnemies, 2500, "Master Killer", "Kill 2500 monsters"),
        new Achievement(AchievementType.GhostBuster, SteamStat.KilledGhosts, 100, "Ghost Buster", "Kill 100 ghosts"),
        new Achievement(AchievementType.DemonSlayer, SteamStat.KilledEnemies, 5000, "Demon Slayer", "Kill 5000 monsters"),
        new Achievement(AchievementType.GunNut, "Gun Nut", "Have 10 guns in your arsenal"),
        new Achievement(AchievementType.DawnOfTheDead, SteamStat.KilledZombies, 250, "Dawn Of The Dead", "Kill 250 zombies"),
        new Achievement(AchievementType.ForcedMarch, SteamStat.CompletedRaids, 50, "Forced March", "Complete 50 raids"),
        new Achievement(AchievementType.OnTheBrink, "On The Brink", "Kill an enemy while your health is at 1%"),
        new Achievement(AchievementType.Invincible, SteamStat.KilledEnemies, 10000, "Invincible", "Kill 10,000 enemies"),
        new Achievement(AchievementType.LockedAndLoaded, SteamStat.LevelUps, 20, "Locked And Loaded", "Level up a mercenary 20 times"),
        new Achievement(AchievementType.RoadToSuccess, SteamStat.CompletedQuests, 100, "Road To Success", "Complete 100 quests"),
        new Achievement(AchievementType.FatCat, SteamStat.EarnedCredits, 50000, "Fat Cat", "Earn 50,000 credits"),
        new Achievement(AchievementType.WarGod, "War God", "Unlock all mercenaries"),
        new Achievement(AchievementType.ChampionOfHumanity, SteamStat.KilledEnemies, 20000, "Champion Of Humanity", "Kill 20,000 monsters")
    };

    public SteamAchievements()
    {
    }

    private void Awake()
    {
        // Every stat gets a zero entry here, so the += in IncreaseStat never meets a missing key.
        foreach (SteamStat steamStat in Enum.GetValues(typeof(SteamStat)))
        {
            SteamStats[steamStat] = 0;
        }

        // The latest Awake becomes Instance, and the object is kept across scene loads.
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private IEnumerator Start()
    {
        // Nothing below touches Steamworks until SteamManager reports it is initialized.
        yield return new WaitWhile(() => !SteamManager.Initialized);
        _gameId = new CGameID(SteamUtils.GetAppID());

        UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

        _requestedStats = false;
        _statsValid = false;


        while (true)
        {
            // A real-time wait keeps syncing even while Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(3f);

            ManualUpdate();
        }
    }

    private void ManualUpdate()
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        if (!_requestedStats)
        {
            if (!SteamManager.Initialized)
            {
                _requestedStats = true;
                return;
            }
            // A false return leaves the flag false, so the request is retried three seconds later.
            _requestedStats = SteamUserStats.RequestCurrentStats();
        }

        if (!_statsValid)
        {
            return;
        }

        // Both flags are needed: IsAchieved alone may come from Steam, and NeedSync stays set
        // until SetAchievement succeeds.
        foreach (Achievement achievement in this.Achievements)
        {
            if (achievement.IsAchieved && achievement.NeedSync)
            {
                UnlockAchievement(achievement);
            }
        }

        // Runs after the unlock loop, so achievements just set are committed by the same
        // StoreStats call; every counter is sent, not only the changed ones.
        if (this._storeStats)
        {
            foreach (var stat in this.SteamStats)
            {
                // None is skipped because it is not sent as a stat.
                if (stat.Key == SteamStat.None)
                {
                    continue;
                }

                SteamUserStats.SetStat(stat.Key.ToString(), stat.Value);
            }

            // If StoreStats returns false the flag stays raised and the whole batch is sent again
            // next tick.
            this._storeStats = !SteamUserStats.StoreStats();
            return;
        }
    }

    private void UnlockAchievement(Achievement achievement)
    {
        // The implicit string conversion supplies the "Achieve_N" API name.
        bool success = SteamUserStats.SetAchievement(achievement);
        // A failed call keeps NeedSync set, so ManualUpdate tries again on its next tick.
        achievement.NeedSync = !success;
        this._storeStats = true;
    }

    private void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        if ((ulong)_gameId == pCallback.m_nGameID)
        {
            if (pCallback.m_eResult == EResult.k_EResultOK)
            {
                Debug.Log("Received stats and achievements from Steam");

                _statsValid = true;

                bool done;
                foreach (Achievement achievement in Achievements)
                {
                    // Steam's state replaces local IsAchieved, except unlocks still waiting to
                    // sync.
                    bool ret = SteamUserStats.GetAchievement(achievement, out done);

                    if (ret)
                    {
                        achievement.IsAchieved = done || achievement.NeedSync;
                        // Name and Description switch to Steam's display attributes for the
                        // achievement.
                        achievement.Name = SteamUserStats.GetAchievementDisplayAttribute(achievement, "name");
                        achievement.Description = SteamUserStats.GetAchievementDisplayAttribute(achievement, "desc");
                    }
                    else
                    {
                        Debug.LogWarning(string.Format("SteamUserStats.GetAchievement failed for Achievement {0}\nIs it registered in the Steam Partner site?", achievement.Type));
                    }
                }

                // Local counters take Steam's stored values here, replacing whatever they held.
                this.LoadStatsFromSteam();
            }
            else
            {
                Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    private void LoadStatsFromSteam()
    {
        // Keys are copied to a list first because assigning into the dictionary while enumerating
        // its key collection would throw; None is dropped since it has no Steam stat.
        List<SteamStat> steamStatKeys = this.SteamStats.Keys.ToList();
        steamStatKeys.Remove(SteamStat.None);

        int data;
        foreach (SteamStat steamStat in steamStatKeys)
        {
            SteamUserStats.GetStat(steamStat.ToString(), out data);
            this.SteamStats[steamStat] = data;
        }
    }

    private void OnUserStatsStored(UserStatsStored_t callback)
    {
        if ((ulong)this._gameId == callback.m_nGameID)
        {
            if (callback.m_eResult == EResult.k_EResultOK)
            {
                Debug.Log("StoreStats - success");
            }
            else if (callback.m_eResult == EResult.k_EResultInvalidParam)
            {
                // InvalidParam means Steam rejected some values; replaying the received handler
                // with a synthetic OK result reloads achievements and counters from what Steam
                // kept.
                Debug.Log("StoreStats - some failed to validate");
                UserStatsReceived_t pCallback = new UserStatsReceived_t
                {
                    m_eResult = EResult.k_EResultOK,
                    m_nGameID = (ulong)this._gameId
                };
                this.OnUserStatsReceived(pCallback);
            }
            else
            {
                Debug.Log("StoreStats - failed, " + callback.m_eResult);
            }
        }
    }

    private void OnAchievementStored(UserAchievementStored_t callback)
    {
        if ((ulong)this._gameId == callback.m_nGameID)
        {
            // A zero maximum progress marks a full unlock; a nonzero one is a progress
            // notification.
            if (callback.m_nMaxProgress == 0U)
            {
                Debug.Log(string.Format("Achievement '{0}' unlocked!", callback.m_rgchAchievementName));
            }
            else
            {
                Debug.Log(string.Format("Achievement '{0}' progress callback, ({1},{2})", callback.m_rgchAchievementName, callback.m_nCurProgress, callback.m_nMaxProgress));
            }
        }
    }

    public void RegisterMercUpgrade()
    {
        // First throws InvalidOperationException when no entry matches; each type the Register
        // methods look up is present in Achievements.
        Achievement achievement = Achievements.First(x => x.Type == AchievementType.Reinforcements);
        // The guard keeps an already achieved entry from being flagged for another sync.
        if (!achievement.IsAchieved)
        {
            achievement.IsAchieved = true;
            achievement.NeedSync = true;
        }

        // Each upgrade adds one level-up; the 20th satisfies LockedAndLoaded in CheckStats.
        IncreaseStat(SteamStat.LevelUps);
        CheckStats();
    }

    public void RegisterGatherCredits(int val)
    {
        // Adds the whole amount; e.g. 3000 then 2500 credits make 5500, crossing VacationFund's
        // 5000.
        IncreaseStat(SteamStat.EarnedCredits, val);
        CheckStats();
    }

    public void RegisterAllMercsOpened()
    {
        // Unlock-only methods like this raise no counter and skip CheckStats; ManualUpdate sends
        // the unlock on a later tick once stats are valid.
        Achievement achievement = Achievements.First(x => x.Type == AchievementType.WarGod);
        if (!achievement.IsAchieved)
        {
            achievement.IsAchieved = true;
            achievement.NeedSync = true;
        }
    }

    public void RegisterShotgunKill()
    {
        Achievement achievement = Achievements.First(x => x.Type == AchievementType.BuckshotBloodbath);
        if (!achievement.IsAchieved)
        {
            achievement.IsAchieved = true;
            achievement.NeedSync = true;
        }
    }

    public void RegisterOnePercentKill()
    {
        Achievement achievement = Achievements.First(x => x.Type == AchievementType.OnTheBrink);
        if (!achievement.IsAchieved)
        {
            achievement.IsAchieved = true;
            achievement.NeedSync = true;
        }
    }

    public void RegisterGunNut()
    {
        Achievement achievement = Achievements.First(x => x.Type == AchievementType.GunNut);
        if (!achievement.IsAchieved)
        {
            achievement.IsAchieved = true;
            achievement.NeedSync = true;
        }
    }

    public void RegisterQuestComplete()
    {
        Achievement achievement = Achievements.First(x => x.Type == AchievementType.FirstQuest);
        if (!achievement.IsAchieved)
        {
            achievement.IsAchieved = true;
            achievement.NeedSync = true;
        }
        IncreaseStat(SteamStat.CompletedQuests);
        CheckStats();
    }

    public void RegisterBoxDestroy()
    {
        IncreaseStat(SteamStat.BrokenCrates);
        CheckStats();
    }

    public void RegisterCorpseSearch()
    {
        IncreaseStat(SteamStat.SearchedCorpses);
        CheckStats();
    }

    public void RegisterRaidComplete()
    {
        Achievement achievement = Achievements.First(x => x.Type == AchievementType.BaptismByFire);
        if (!achievement.IsAchieved)
        {
            achievement.IsAchieved = true;
            achievement.NeedSync = true;
        }

        IncreaseStat(SteamStat.CompletedRaids);
        CheckStats();
    }

    public void RegisterMonsterKill(MonsterFamily monsterFamily, bool isChaingun)
    {
        Achievement achievement = Achievements.First(x => x.Type == AchievementType.FirstBlood);
        if (!achievement.IsAchieved)
        {
            achievement.IsAchieved = true;
            achievement.NeedSync = true;
        }

        // Every kill counts toward KilledEnemies; only Zombies and Ghosts have family counters,
        // and other families add nothing more.
        IncreaseStat(SteamStat.KilledEnemies);

        switch (monsterFamily)
        {
            case MonsterFamily.Zombies:
                IncreaseStat(SteamStat.KilledZombies);
                break;
            case MonsterFamily.Ghosts:
                IncreaseStat(SteamStat.KilledGhosts);
                break;
        }

        if (isChaingun)
        {
            // Chaingun kills feed the machine-gun stat behind GunnerFromHell.
            IncreaseStat(SteamStat.KilledEnemiesMachineGun);
        }

        CheckStats();
    }

    /// <summary>
    /// Several achievements can unlock in one pass; e.g. KilledEnemies reaching 1000 unlocks
    /// Butcher and also SeasonedFighter if it was still locked.
    /// </summary>
    private void CheckStats()
    {
        foreach (Achievement achievement in Achievements)
        {
            if (achievement.Stat == SteamStat.None)
            {
                continue;
            }

            if (achievement.IsAchieved)
            {
                continue;
            }

            int stat = SteamStats[achievement.Stat];

            if (stat >= achievement.RequiredValue)
            {
                achievement.IsAchieved = true;
                achievement.NeedSync = true;
            }
        }
    }

    private void IncreaseStat(SteamStat stat, int val = 1)
    {
        // The stat must already be a key, which Awake ensures; raising the flag makes the next
        // valid tick push all counters.
        SteamStats[stat] += val;
        this._storeStats = true;

    }

    public void ResetAllStats()
    {
        // The true argument also clears achievements on Steam, and the local counters and
        // IsAchieved flags are then zeroed to match.
        SteamUserStats.ResetAllStats(true);
        foreach (SteamStat steamStat in SteamStats.Keys.ToList())
        {
            SteamStats[steamStat] = 0;
        }

        foreach (Achievement achievement in Achievements)
        {
            achievement.IsAchieved = false;
        }
    }
}
