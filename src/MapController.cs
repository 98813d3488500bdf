/*
 * Sits between the generated Map and the MapViewer. It resolves each room click by the content
 * type stored for that room, changes the avatar, credits, inventory and quests, and raises events
 * that the viewer and the raid session listen to. Init must run before ShowMap, because generation
 * reports start rooms and boxes through the OnContentAdded handler that Init subscribes. Terminal
 * and ambush rooms are remembered in fields so the later callbacks (terminal closed, ambush
 * completed) know which room to resolve.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlvoRo
{
  public class MapController
  {
    /// <summary>
    /// Each event starts with an empty handler, so raising it with no subscribers does not throw.
    /// </summary>
    public event Action<int, List<MonsterType>> OnBattleStarted = (a, b) => { };
    public event Action<int, ItemType> OnItemGained = (a, b) => { };
    public event Action<int> OnCorpseSearched = a => { };
    public event Action<int, string> OnBoxAttacked = (a, b) => { };
    public event Action OnMapFinished = () => { };

    private readonly RaidData _raidData;
    private readonly Map _model;
    private MapViewer _viewer;
    /// <summary>
    /// Hits left per box room, seeded with 2 when the box is placed and decremented by each click.
    /// </summary>
    private readonly Dictionary<int, int> _boxCapacityInfo;
    /// <summary>
    /// Ammo type parsed when the terminal is opened, reused when it closes to pick the ammo pack.
    /// </summary>
    private ItemType _terminalAmmo;
    private int _lastTerminalRoomId;
    /// <summary>
    /// Room of the ambush in progress; CompleteLastAmbushRoom clears it once the battle is over.
    /// </summary>
    private int _lastAmbushRoomId;

    public MapController(RaidData data)
    {
      _raidData = data;
      _model = new Map(ShellFormer.Instance, data);

      _boxCapacityInfo = new Dictionary<int, int>();
    }

    public void Init(MapViewer viewer)
    {
      _viewer = viewer;
      _viewer.Init(_model.Splitter, _model.Content, _raidData);

      _viewer.RoomClicked += RoomClicked;
      _viewer.BypassRoomFound += OnBypassRoomFound;
      _viewer.OnTerminalClosed += OnTerminalClosed;
      OnCorpseSearched += _viewer.OnCorpseSearched;
      OnBoxAttacked += _viewer.OnBoxAttacked;
      OnItemGained += _viewer.OnItemGained;
      // Must be attached before ShowMap generates content, or start rooms would not open and boxes
      // would have no entry in _boxCapacityInfo.
      _model.Content.OnContentAdded += OnContentAdded;
    }

    public void ShowMap()
    {
      _model.Generate();
      _viewer.OnPlayerHealthUpdated(_raidData.CurrentAvatar.CurrentHealth, _raidData.CurrentAvatar.MaxHealth);
    }
    
    public void CompleteLastAmbushRoom()
    {
      _model.Content.MakeRoomEmpty(_lastAmbushRoomId);
      _model.Splitter.OpenNearby(_lastAmbushRoomId);
      _viewer.OnPlayerHealthUpdated(_raidData.CurrentAvatar.CurrentHealth, _raidData.CurrentAvatar.MaxHealth);
    }
    
    private void OnContentAdded(int roomId, ContentType type, string contentId)
    {
      if (type == ContentType.Start)
        _model.Splitter.Open(roomId);
      
      if (type == ContentType.Box)
        _boxCapacityInfo.Add(roomId, 2);
    }

    /// <summary>
    /// Only a used terminal applies its effect, charges credits and empties the room, but
    /// neighbours open either way, so declining still lets the player continue.
    /// </summary>
    private void OnTerminalClosed(bool wasUsed)
    {
      var content = _model.Content.GetContent(_lastTerminalRoomId);
      if (wasUsed)
      {
        if (content.Type == ContentType.HealTerminal)
        {
          _raidData.CurrentAvatar.IncreaseHealth(_raidData.CurrentAvatar.MaxHealth);
          _raidData.CurrentAvatar.RestoreToxicLevel();
          _viewer.OnPlayerHealthUpdated(_raidData.CurrentAvatar.CurrentHealth, _raidData.CurrentAvatar.MaxHealth);
          Credits.Instance.Value -= SingletonSettings<GlobalParamsManager>.Instance.HealTerminalCost;
          OnItemGained(_lastTerminalRoomId, ItemType.Medkit);
        }
        else if (content.Type == ContentType.AmmoTerminal)
        {
          var ammoPack = SingletonSettings<AmmoTerminalData>.Instance[_terminalAmmo];
          GlobalInventory.Instance.AddAmmo(ammoPack);
          Credits.Instance.Value -= ammoPack.Cost;
          OnItemGained(_lastTerminalRoomId, _terminalAmmo);
        }else if (content.Type == ContentType.AntidoteTerminal)
        {
          // Unlike the other terminals, the antidote adds a heart and raises no item-gained event.
          HeartController.Instance.Heart++;
          Credits.Instance.Value -= SingletonSettings<GlobalParamsManager>.Instance.AntidoteTerminalCost;
        }

        _model.Content.MakeRoomEmpty(_lastTerminalRoomId);
      }

      _model.Splitter.OpenNearby(_lastTerminalRoomId);
    }
    
    private void ExploreRoom(int id)
    {
      _raidData.ExploreRoom(id);
    }

    private void OnBypassRoomFound(int roomId)
    {
      ExploreRoom(roomId);
      _model.Splitter.OpenNearby(roomId);
    }

    private void RoomClicked(int roomId)
    {
      var content = _model.Content.GetContent(roomId);
      // Rooms with no content ignore clicks.
      if (content == null) return;

      switch (content.Type)
      {
        case ContentType.Start:
          _model.Content.MakeRoomEmpty(roomId);
          _model.Splitter.OpenNearby(roomId);
          ExploreRoom(roomId);
          break;

        case ContentType.Empty:
          _model.Splitter.OpenNearby(roomId);
          ExploreRoom(roomId);
          break;

        case ContentType.Finish:
          ExploreRoom(roomId);
          OnMapFinished();
          break;

        case ContentType.Ambush:
          // Neighbours are not opened here; that waits for CompleteLastAmbushRoom after the
          // battle.
          _lastAmbushRoomId = roomId;
          OnBattleStarted(roomId, _model.Content.GetBattleContent(roomId));
          ExploreRoom(roomId);
          break;

        case ContentType.AmmoTerminal:
          _lastTerminalRoomId = roomId;
          // Enum.Parse throws if ContentId is not the name of an ItemType member.
          _terminalAmmo = (ItemType) Enum.Parse(typeof(ItemType), content.ContentId);
          _viewer.OpenAmmoTerminal(_terminalAmmo);
          break;

        case ContentType.HealTerminal:
          _lastTerminalRoomId = roomId;
          _viewer.OpenHealTerminal();
          break;
        
        case ContentType.AntidoteTerminal:
          _lastTerminalRoomId = roomId;
          _viewer.OpenAntidoteTerminal();
          break;

        case ContentType.Corpse:
          OnCorpseSearched(roomId);
          Quests.Instance.RegisterEvent(QuestType.SearchCorpse, 1);
          SteamAchievements.Instance.RegisterCorpseSearch();
          // The corpse turns into an item room without opening neighbours, so a further click
          // takes the item through the Item case.
          _model.Content.MakeRoomItem(roomId);
          break;

        case ContentType.Box:
          // Trace: capacity 2 -> first click 1 and "box1", second 0 and "box0", third -1, "box0"
          // again and the box breaks into an item. Later clicks go to the Item case because the
          // content type has changed.
          var capacity = _boxCapacityInfo[roomId];
          capacity -= 1;
          OnBoxAttacked(roomId, "box" + (capacity >= 0 ? capacity : 0));
          if (capacity < 0)
          {
            SteamAchievements.Instance.RegisterBoxDestroy();
            Quests.Instance.RegisterEvent(QuestType.DestroyBox, 1);
            _model.Content.MakeRoomItem(roomId);
          }

          _boxCapacityInfo[roomId] = capacity;
          break;

        case ContentType.Item:
          var item = (ItemType) Enum.Parse(typeof(ItemType), content.ContentId);
          var equipableItem = Items.Instance[item];
          _raidData.CurrentAvatar.TakeItem(equipableItem);
          OnItemGained(roomId, item);

          // Only medkits change health, so only they refresh the health display.
          if (equipableItem.Kind == ItemKind.Medkit)
            _viewer.OnPlayerHealthUpdated(_raidData.CurrentAvatar.CurrentHealth, _raidData.CurrentAvatar.MaxHealth);

          ExploreRoom(roomId);
          // Taking the item leaves the room empty and opens the rooms around it.
          _model.Content.MakeRoomEmpty(roomId);
          _model.Splitter.OpenNearby(roomId);
          break;
      }
    }
  }
}
