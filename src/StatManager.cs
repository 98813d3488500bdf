/*
 * Four lifetime counters that live only in PlayerPrefs. Every get reads the key, giving 0 when it
 * is absent, and every set writes it at once, so an increment such as TotalKills++ is one read and
 * one write, with nothing held in the object.
 */
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// Lifetime totals, each kept under its own "StatManager.*" key.
    /// </summary>
    public class StatManager : Singleton<StatManager>
    {
        public int TotalKills
        {
            get => PlayerPrefs.GetInt("StatManager.TotalKills", 0);
            set => PlayerPrefs.SetInt("StatManager.TotalKills", value);
        }

        public int TotalQuests
        {
            get => PlayerPrefs.GetInt("StatManager.TotalQuests", 0);
            set => PlayerPrefs.SetInt("StatManager.TotalQuests", value);
        }

        public int TotalRoomsExplored
        {
            get => PlayerPrefs.GetInt("StatManager.TotalRoomsExplored", 0);
            set => PlayerPrefs.SetInt("StatManager.TotalRoomsExplored", value);
        }

        public int TotalCasesOpened
        {
            get => PlayerPrefs.GetInt("StatManager.TotalCasesOpened", 0);
            set => PlayerPrefs.SetInt("StatManager.TotalCasesOpened", value);
        }
    }
}
