using System;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

namespace AlvoRo
{
    /// <summary>
    /// One raid: its level and location, the mercenary and avatar, the map event, and the counts
    /// that the end of the raid pays out on.
    /// </summary>
    public class RaidData
    {
        private readonly HashSet<int> _exploredRooms = new HashSet<int>();

        private RaidData(bool isFarm, int levelNumber, Location location, MapEvent mapEvent)
        {
            IsFarm = isFarm;
            LevelNumber = levelNumber;
            CurrentLocation = location;
            CurrentMapEvent = mapEvent;
            CurrentMerc = SingletonSettings<Mercenaries>.Instance.CurrentMercenary;
            MaxSkillCooldown = CurrentMerc.SkillCooldown;

            var monsters = SingletonSettings<Monsters>.Instance;
            var table = location.Monsters.Where(x => !monsters.IsMonsterLocked(x.Key)).ToDictionary(x => x.Key, x => x.Value);
            Monsters = (table.Count > 0 ? table : location.Monsters).ToDictionary(x => monsters[x.Key], x => x.Value);

            CurrentAvatar = new PlayerAvatar(0, CurrentMerc, this);
        }

        public bool IsFarm { get; }

        public int LevelNumber { get; }

        public Location CurrentLocation { get; }

        public MapEvent CurrentMapEvent { get; }

        public Mercenary CurrentMerc { get; }

        public PlayerAvatar CurrentAvatar { get; }

        /// <summary>
        /// The monsters that the location's rooms can hold, as weights; locked monsters stay out
        /// while any unlocked one is there.
        /// </summary>
        public Dictionary<Monster, int> Monsters { get; }

        public int MaxSkillCooldown { get; }

        public int CurrentSkillCooldown { get; private set; }

        public bool CanUsePerk => CurrentSkillCooldown == 0;

        public int RoomsCount { get; private set; }

        public int RoomsExplored => _exploredRooms.Count;

        public int MonstersCount { get; private set; }

        public int MonstersKilled { get; private set; }

        public int MoneyGathered { get; private set; }

        public int MoneyMaxCanGather { get; set; }

        /// <summary>
        /// A story raid at the current raid id, or a farm raid at the farm id in a location that is
        /// open for farming. Its map event is drawn by the location's chance.
        /// </summary>
        public static RaidData Generate(bool isFarm)
        {
            var progress = Singleton<PlayerProgressManager>.Instance;
            var locations = SingletonSettings<Locations>.Instance;
            var level = isFarm ? progress.CurrentFarmRaidId : progress.CurrentRaidId;
            var location = isFarm ? locations.GetUnlocked().GetRandomElement() : locations.GetStoryLocation(level);
            var mapEvent = MapEvent.Empty;
            if (Random.Range(0, 100) < location.MapEventChance)
            {
                mapEvent = Enum.GetValues(typeof(MapEvent)).Cast<MapEvent>().Where(x => x != MapEvent.Empty).ToList().GetRandomElement();
            }

            return new RaidData(isFarm, level, location, mapEvent);
        }

        /// <summary>
        /// The first raid of a new game is raid 1, with no map event.
        /// </summary>
        public static RaidData GenerateFirstRaid()
        {
            var progress = Singleton<PlayerProgressManager>.Instance;
            progress.CurrentRaidId = Math.Max(progress.CurrentRaidId, 1);
            var level = progress.CurrentRaidId;
            return new RaidData(false, level, SingletonSettings<Locations>.Instance.GetStoryLocation(level), MapEvent.Empty);
        }

        public void RestoreCooldown() => CurrentSkillCooldown = MaxSkillCooldown;

        public void DecreaseCoolDown() => CurrentSkillCooldown = Math.Max(CurrentSkillCooldown - 1, 0);

        public void IncreaseRoomCount(int count) => RoomsCount += count;

        public void ExploreRoom(int roomId) => _exploredRooms.Add(roomId);

        public void IncreaseMonsterCount(int count) => MonstersCount += count;

        public void IncreaseMonsterKills() => MonstersKilled++;

        public void DecreaseMonsterKills() => MonstersKilled--;

        public void IncreaseMoneyGathered(int value) => MoneyGathered += value;

        /// <summary>
        /// The active weapon freezes until the monster that froze it dies or the battle ends.
        /// </summary>
        public void FreezeWeapon() => CurrentMerc.ActiveWeapon.IsFreezed = true;

        public void UnfreezeWeapon()
        {
            foreach (var weapon in new[] { CurrentMerc.ActiveWeapon, CurrentMerc.MainWeapon, CurrentMerc.SecondaryWeapon }.Where(x => x != null))
            {
                weapon.IsFreezed = false;
            }
        }
    }
}
