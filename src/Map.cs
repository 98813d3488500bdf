/*
 * Builds one raid map by turning the current location's settings into a Configuration, then
 * running the shell former, the detail splitter and the content manager in that order. The
 * constructor links the splitter to the shared former and the content manager to the splitter and
 * raid data, so Generate can reuse those same objects. PrepareConfiguration refills the single
 * Configuration instance on every Generate call, including random terminal flags and a randomly
 * drawn map type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace AlvoRo
{
  public class Map
  {
    private readonly RaidData _raidData;
    private readonly ShellFormer _former;
    private readonly Configuration _config;

    /// <summary>
    /// Weights handed to DropManager when a map type is drawn in PrepareConfiguration; they total
    /// 100.
    /// </summary>
    private readonly Dictionary<MapType, int> _mapTypeRates = new Dictionary<MapType, int>()
    {
      {MapType.Normal, 75},
      {MapType.BigRooms, 15},
      {MapType.BigRoomsWorld, 5},
      {MapType.CorridorWorld, 5},
    };
    public DetailSplitter Splitter { get; private set; }
    public ContentManager Content { get; private set; }

    public Map(ShellFormer shellFormer, RaidData data)
    {
      _config = new Configuration();
      Splitter = new DetailSplitter();
      Content = new ContentManager();

      _former = shellFormer;
      _raidData = data;

      Splitter.Init(_former);
      Content.Init(Splitter, data);
    }
    
    public void Generate()
    {
      PrepareConfiguration();
      
      // The splitter was initialised with the former and the content manager with the splitter, so
      // the shell is built before it is split and split before rooms are filled.
      _former.Generate(_config);
      Splitter.Split();
      Content.FillRooms(_config);
    }

    private void PrepareConfiguration()
    {
      _config.SetVolumeLimit(_raidData.CurrentLocation.MinRooms, _raidData.CurrentLocation.MaxRooms);
      // Range(0,100) gives 0..99, so a chance of 0 never succeeds and 100 always does.
      _config.NeedAmmoTerminal =
        Random.Range(0, 100) < _raidData.CurrentLocation.AmmoTerminalChance;
      _config.NeedHealTerminal = Random.Range(0, 100) < _raidData.CurrentLocation.HealTerminalChance;
      // Farm raids use a flat 0.4 chance for the antidote terminal; other raids look up a
      // per-level chance indexed by LevelNumber.
      if (_raidData.IsFarm)
        _config.NeedAntidoteTerminal = Random.Range(0f, 1f) <= 0.4f;
      else
        _config.NeedAntidoteTerminal = Random.Range(0f, 1f) < SingletonSettings<AntidoteTerminalData>.Instance[_raidData.LevelNumber];

      var type = DropManager<MapType>.GenerateDrop(_mapTypeRates);
      // The usage rates set here are the weights ShellFormer.GetAvailablePreset draws preset kinds
      // from, so Hall at 150 favours halls rather than being a percentage.
      switch (type)
      {
        case MapType.Normal:
          _config.SetUsageRate(PresetKind.SmallRoom, 85).
            SetUsageRate(PresetKind.Corridor, 20).
            SetUsageRate(PresetKind.Hall, 50);
          break;

        case MapType.BigRooms:
          _config.SetUsageRate(PresetKind.SmallRoom, 70).
            SetUsageRate(PresetKind.Corridor, 30).
            SetUsageRate(PresetKind.Hall, 100);
          break;
        
        case MapType.BigRoomsWorld:
          _config.SetUsageRate(PresetKind.SmallRoom, 70).
            SetUsageRate(PresetKind.Corridor, 30).
            SetUsageRate(PresetKind.Hall, 150);
          break;

        case MapType.CorridorWorld:
          _config.SetUsageRate(PresetKind.SmallRoom, 60).
            SetUsageRate(PresetKind.Corridor, 50).
            SetUsageRate(PresetKind.Hall, 30);
          break;
      }
    }
  }
}
