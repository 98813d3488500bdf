using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// The raid locations. A location is open for farm raids once the story has reached it, or once
    /// a card has unlocked it; those unlocks are kept under "Locations.data".
    /// </summary>
    public class Locations : SingletonSettings<Locations>
    {
        private const string Key = "Locations.data";

        [JsonProperty("Locations")] private List<Location> _locations = new List<Location>();

        private List<int> _unlocked = new List<int>();

        public Location this[int id] => _locations.First(x => x.Id == id);

        /// <summary>
        /// The location of a story raid: the last one whose FromLevel it has reached.
        /// </summary>
        public Location GetStoryLocation(int level) => _locations.Where(x => x.FromLevel <= level).OrderBy(x => x.FromLevel).LastOrDefault() ?? _locations[0];

        public bool IsUnlocked(int id) => _unlocked.Contains(id) || this[id].FromLevel <= Singleton<PlayerProgressManager>.Instance.CurrentRaidId;

        public List<Location> GetUnlocked() => _locations.Where(x => IsUnlocked(x.Id)).ToList();

        public void Unlock(int locationId)
        {
            if (!_unlocked.Contains(locationId))
            {
                _unlocked.Add(locationId);
                PlayerPrefs.SetString(Key, JsonConvert.SerializeObject(_unlocked));
            }
        }

        protected override void LoadData()
        {
            var data = PlayerPrefs.GetString(Key, string.Empty);
            _unlocked = string.IsNullOrEmpty(data) ? new List<int>() : JsonConvert.DeserializeObject<List<int>>(data);
        }
    }
}
