/*
 * Decides what each generated room holds. Init subscribes to the splitter's room events, which
 * sort room ids by kind and link count into five lists. FillRooms then picks a start room, a
 * finish room as far from the start as possible and any requested terminals, and gives every
 * remaining room monsters, boxes, an item or a corpse. Each choice becomes a Content record
 * announced through OnContentAdded or OnAmbushAdded. Later, MakeRoomItem and MakeRoomEmpty change
 * a record in place and raise OnContentChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo
{
    public class ContentManager
    {
        private DetailSplitter _splitter;

        /// <summary>
        /// Events start with empty handlers, so raising them needs no null check.
        /// </summary>
        public event Action<int, ContentType, string> OnContentAdded = (a, b, c) => {};

        public event Action<int, List<MonsterType>> OnAmbushAdded = (a, b) => {};
        
        public event Action<int, ContentType, string> OnContentChanged = (a, b, c) => {};
        
        /// <summary>
        /// One Content per chosen room; lookups by room id rely on there being at most one entry
        /// per id.
        /// </summary>
        private readonly List<Content> _content;
        /// <summary>
        /// Monster lists keyed by room id, filled only for ambush rooms.
        /// </summary>
        private readonly Dictionary<int, List<MonsterType>> _battleContent;

        /// <summary>
        /// Candidate lists filled by OnRoomCreated. Dead ends with one link are kept apart so the
        /// finish can be placed in one; after UniteRoomsInCorridors, _corridors holds every room
        /// that still lacks content.
        /// </summary>
        private readonly List<int> _singleRooms;
        private readonly List<int> _typicalRooms;
        private readonly List<int> _singleHalls;
        private readonly List<int> _typicalHalls;
        private readonly List<int> _corridors;

        private int _startRoomId;
        private RaidData _raidData;
        
        public ContentManager()
        {
            _content = new List<Content>();
            _battleContent = new Dictionary<int, List<MonsterType>>();
            _singleRooms = new List<int>();
            _typicalRooms = new List<int>();
            _singleHalls = new List<int>();
            _typicalHalls = new List<int>();
            _corridors = new List<int>();
        }

        /// <summary>
        /// Must run before the splitter creates rooms, because rooms raised earlier are never
        /// sorted into the lists.
        /// </summary>
        public void Init(DetailSplitter splitter, RaidData data)
        {
            _splitter = splitter;
            _raidData = data;
            _splitter.OnRoomCreated += OnRoomCreated;
        }

        /// <summary>
        /// The start is picked first because the finish is measured from it. Both are taken out of
        /// the lists before the lists are merged, so neither gets a terminal or filler. Terminals
        /// leave _corridors before FillTypicalRooms, so each room gets one content. The count
        /// passed on includes start, finish and terminals.
        /// </summary>
        public void FillRooms(Configuration config)
        {
            CreateStart();
            CreateFinish();
            UniteRoomsInCorridors();
            if (config.NeedAmmoTerminal)
            {
                CreateTerminal(ContentType.AmmoTerminal);
            }
            if (config.NeedHealTerminal)
            {
                CreateTerminal(ContentType.HealTerminal);
            }
            if (config.NeedAntidoteTerminal)
            {
                CreateTerminal(ContentType.AntidoteTerminal);
            }

            FillTypicalRooms();
            _raidData.IncreaseRoomCount(_content.Count);
        }

        public Content GetContent(int id)
        {
            // SingleOrDefault returns null when no record has this id and throws if two do; the
            // callers below then fail on the null record.
            return _content.SingleOrDefault(c => c.RoomId == id);
        }

        public List<MonsterType> GetBattleContent(int id)
        {
            // Throws KeyNotFoundException for a room that was not made an ambush.
            return _battleContent[id];
        }

        public void MakeRoomItem(int id)
        {
            Content content = GetContent(id);
            ItemType itemId = DropManager<ItemType>.GenerateDrop(_raidData.CurrentLocation.ItemsOnMap);
            content.MakeItem(itemId.ToString());
            OnContentChanged(content.RoomId, content.Type, content.ContentId);
        }
        
        public void MakeRoomEmpty(int id)
        {
            Content content = GetContent(id);
            content.MakeEmpty();
            OnContentChanged(content.RoomId, content.Type, content.ContentId);
        }
        
        /// <summary>
        /// Inner rooms go straight to corridors. Plain rooms with one link are dead ends, with more
        /// links typical, and with zero links are dropped. Halls other than MegaHall split the same
        /// way, except that zero links counts as typical. Any other type is ignored.
        /// </summary>
        private void OnRoomCreated(int id, ExplorableType type, int linksCount)
        {
            if (type == ExplorableType.InnerRoom)
            {
                _corridors.Add(id);
            }
            else if (type == ExplorableType.Room)
            {
                if (linksCount == 1)
                {
                    _singleRooms.Add(id);
                }
                else if (linksCount > 1)
                {
                    _typicalRooms.Add(id);
                }
            }
            else if(type.IsHall() && type != ExplorableType.MegaHall)
            {
                if(linksCount == 1)
                {
                    _singleHalls.Add(id);
                }
                else
                {
                    _typicalHalls.Add(id);
                }
            }
        }

        /// <summary>
        /// The id is removed from every list, corridors included for the fallback case, so the
        /// finish cannot later receive a terminal or filler.
        /// </summary>
        private void CreateFinish()
        {
            int id = GetFarestSingleRoomOrHall();
            _singleHalls.Remove(id);
            _typicalHalls.Remove(id);
            _typicalRooms.Remove(id);
            _singleRooms.Remove(id);
            _corridors.Remove(id);
            _content.Add(new Content(id, ContentType.Finish, string.Empty));
            OnContentAdded(id, ContentType.Finish, string.Empty);
        }

        private void CreateStart()
        {
            // Prefers a room with several links and falls back to a dead-end room only when no
            // typical room exists; halls are never start candidates.
            int id = _typicalRooms.Count == 0 ? _singleRooms.GetRandomElement() : _typicalRooms.GetRandomElement();
            _typicalRooms.Remove(id);
            _singleRooms.Remove(id);
            _startRoomId = id;
            _content.Add(new Content(id, ContentType.Start, string.Empty));
            OnContentAdded(id, ContentType.Start, string.Empty);
        }

        private void UniteRoomsInCorridors()
        {
            // After this the list holds inner rooms plus every remaining room and hall.
            _corridors.AddRange(_typicalRooms);
            _corridors.AddRange(_singleRooms);
            _corridors.AddRange(_typicalHalls);
            _corridors.AddRange(_singleHalls);
        }

        private void CreateTerminal(ContentType terminalType)
        {
            int id = _corridors.GetRandomElement();
            _corridors.Remove(id);
            // Only the ammo terminal carries an id, the name of a random ammo type; heal and
            // antidote terminals use an empty string.
            string contentId = terminalType == ContentType.AmmoTerminal
                ? Items.Instance.GetRandomAmmo().Type.ToString()
                : string.Empty;
            _content.Add(new Content(id, terminalType, contentId));
            OnContentAdded(id, terminalType, contentId);
        }
        
        private void FillTypicalRooms()
        {
            foreach (int id in _corridors)
            {
                // A returned string that matches no case leaves the room without a record.
                switch (GetContentForCorridor())
                {
                    case "monsters":
                        List<MonsterType> monsters = BattleContentGenerator.Generate(_raidData);
                        // The ambush record shows one randomly chosen monster of the group,
                        // lowercased, while the whole list goes to _battleContent and
                        // OnAmbushAdded.
                        string monsterId = monsters.GetRandomElement().ToString().ToLower();
                        _raidData.IncreaseMonsterCount(monsters.Count);
                        _battleContent.Add(id, monsters);
                        _content.Add(new Content(id, ContentType.Ambush, monsterId));
                        OnAmbushAdded(id, monsters);
                        break;
                    case "boxes":
                        _content.Add(new Content(id, ContentType.Box, "box2"));
                        OnContentAdded(id, ContentType.Box, "box2");
                        break;
                    case "items":
                        ItemType itemType = DropManager<ItemType>.GenerateDrop(_raidData.CurrentLocation.ItemsOnMap);
                        string itemId = itemType.ToString();
                        _content.Add(new Content(id, ContentType.Item, itemId));
                        OnContentAdded(id, ContentType.Item, itemId);
                        break;
                    case "corpses":
                        // The integer Range excludes its upper bound, so this yields corpse1 to
                        // corpse8.
                        string corpseId = "corpse" + UnityEngine.Random.Range(1, 9);
                        _content.Add(new Content(id, ContentType.Corpse, corpseId));
                        OnContentAdded(id, ContentType.Corpse, corpseId);
                        break;
                }
            }
        }

        private string GetContentForCorridor()
        {
            if (_raidData.CurrentMapEvent == MapEvent.Carnage)
            {
                // Range(0, 100) returns 0 to 99 and only 86 to 99 pass, so about 14 rooms in 100
                // get monsters during these events and the rest get corpses or boxes.
                return UnityEngine.Random.Range(0, 100) > 85 ? "monsters" : "corpses";
            }
            else if (_raidData.CurrentMapEvent == MapEvent.Boxes)
            {
                return UnityEngine.Random.Range(0, 100) > 85 ? "monsters" : "boxes";
            }
            // Outside these two events, the location's weighted content table decides.
            return DropManager<string>.GenerateDrop(_raidData.CurrentLocation.Content);
        }
        
        private int GetFarestSingleRoomOrHall()
        {
            List<int> singleUnion = new List<int>();
            int greatestId = -1;
            float greatestDistance = 0;
            // Rooms are added before halls, so halls are checked last.
            singleUnion.AddRange(_singleRooms);
            singleUnion.AddRange(_singleHalls);
            Explorable start = _splitter.GetObject(_startRoomId);
            foreach (int id in singleUnion)
            {
                float currentDistance = _splitter.GetDistanceBetweenRooms(start, id);
                // With >= a tie goes to the later id, so a hall wins a tie with a room; distances
                // 4, 9, 9 pick the third id.
                if (currentDistance >= greatestDistance)
                {
                    greatestDistance = currentDistance;
                    greatestId = id;
                }
            }

            // With no dead ends this uses a typical room or corridor; CreateFinish removes either
            // from its list.
            if (greatestId == -1)
            {
                return _typicalRooms.Count > 0 ? _typicalRooms.GetRandomElement() : _corridors.GetRandomElement();
            }

            return greatestId;
        }
    }
}
