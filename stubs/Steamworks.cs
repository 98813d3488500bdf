// Stand-in for Steamworks.NET and the Steam client (Steamworks): Init succeeds, stats and
// achievements are kept in Steam.json in the data folder (read at Init, written by StoreStats),
// RunCallbacks delivers what RequestCurrentStats and StoreStats queued, and the overlay is a line
// of output. No Steam client is reached.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value) => m_AppId = value;
    }

    public struct CGameID
    {
        private readonly ulong _id;

        public CGameID(AppId_t nAppID) => _id = nAppID.m_AppId;

        public static explicit operator ulong(CGameID that) => that._id;
    }

    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFail = 2,
        k_EResultInvalidParam = 8
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        internal static readonly List<DispatchDelegate> Handlers = new List<DispatchDelegate>();

        private Callback()
        {
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            Handlers.Add(func);
            return new Callback<T>();
        }

        internal static void Queue(T param) => SteamAPI.Pending.Enqueue(() => Handlers.ToList().ForEach(h => h(param)));
    }

    public static class SteamAPI
    {
        internal static readonly Queue<Action> Pending = new Queue<Action>();

        public static bool IsInitialized { get; private set; }

        /// <summary>A new session of the stand-in client: its stats and achievements are read back.</summary>
        public static bool Init()
        {
            SteamUserStats.Load();
            IsInitialized = true;
            return true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
            Pending.Clear();
        }

        public static void RunCallbacks()
        {
            while (Pending.Count > 0)
            {
                Pending.Dequeue()();
            }
        }
    }

    public static class SteamUtils
    {
        public const uint AppId = 480;

        /// <summary>
        /// Always gives the same fixed id, where the real call gives the id of the running game.
        /// </summary>
        public static AppId_t GetAppID() => new AppId_t(AppId);
    }

    public static class SteamUserStats
    {
        private static readonly Dictionary<string, int> Stats = new Dictionary<string, int>();
        private static readonly HashSet<string> Achieved = new HashSet<string>();
        private static readonly HashSet<string> Unstored = new HashSet<string>();

        public static IReadOnlyDictionary<string, int> StoredStats => Stats;

        private static string FilePath => Path.Combine(UnityEngine.Application.persistentDataPath, "Steam.json");

        private sealed class Saved
        {
            public Dictionary<string, int> Stats = new Dictionary<string, int>();
            public HashSet<string> Achievements = new HashSet<string>();
        }

        internal static void Load()
        {
            Saved saved = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Saved>(File.ReadAllText(FilePath)) : new Saved();
            Stats.Clear();
            Achieved.Clear();
            Unstored.Clear();
            saved.Stats.ToList().ForEach(x => Stats[x.Key] = x.Value);
            Achieved.UnionWith(saved.Achievements);
        }

        private static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(new Saved { Stats = Stats, Achievements = Achieved }));
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            Stats.Clear();
            if (bAchievementsToo)
            {
                Achieved.Clear();
                Unstored.Clear();
            }

            Save();
            return SteamAPI.IsInitialized;
        }

        public static IEnumerable<string> Achievements => Achieved;

        public static bool RequestCurrentStats()
        {
            if (!SteamAPI.IsInitialized)
            {
                return false;
            }

            Callback<UserStatsReceived_t>.Queue(new UserStatsReceived_t { m_nGameID = SteamUtils.AppId, m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            // An unknown stat name reads as 0 and still returns true once initialized, and no
            // earlier RequestCurrentStats is needed; the real call returns false for a stat the
            // game does not define or before stats have been received.
            pData = Stats.TryGetValue(pchName, out int v) ? v : 0;
            return SteamAPI.IsInitialized;
        }

        public static bool SetStat(string pchName, int nData)
        {
            Stats[pchName] = nData;
            return SteamAPI.IsInitialized;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = Achieved.Contains(pchName);
            return SteamAPI.IsInitialized;
        }

        public static bool SetAchievement(string pchName)
        {
            if (Achieved.Add(pchName))
            {
                Unstored.Add(pchName);
            }

            return SteamAPI.IsInitialized;
        }

        /// <summary>
        /// Only the "name" key answers, with the API name itself; every other key, "desc" and
        /// "hidden" included, gives an empty string, whereas Steam returns the localized name, the
        /// description, and "0" or "1" for "hidden".
        /// </summary>
        public static string GetAchievementDisplayAttribute(string pchName, string pchKey) => pchKey == "name" ? pchName : "";

        public static bool StoreStats()
        {
            if (!SteamAPI.IsInitialized)
            {
                return false;
            }

            Callback<UserStatsStored_t>.Queue(new UserStatsStored_t { m_nGameID = SteamUtils.AppId, m_eResult = EResult.k_EResultOK });
            foreach (string name in Unstored)
            {
                Callback<UserAchievementStored_t>.Queue(new UserAchievementStored_t { m_nGameID = SteamUtils.AppId, m_rgchAchievementName = name });
            }

            Unstored.Clear();
            Save();
            return true;
        }
    }

    public static class SteamFriends
    {
        public static void ActivateGameOverlay(string pchDialog) => Console.WriteLine("Steam overlay: " + pchDialog);
    }
}
