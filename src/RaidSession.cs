/*
 * Runs one raid: creates the MapController, shows the map screen and switches to a battle whenever
 * an ambush starts, coming back to the map once the battle screen has hidden. End and Cancel both
 * detach the controller handlers and clear the cyborg armor flag set for SuperArmor raids; only
 * End closes the screens. Finishing the map and dying both add to lifetime stats and open a menu,
 * and Escape is handled as a death.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlvoRo
{
  public class RaidSession
  {
    public bool IsEnded { get; private set; }
    public RaidData Data { get; private set; }
    private readonly MapController _mapController;
    private BattleController _battleController;
    private MapViewer _mapScreen;

    public RaidSession(RaidData data)
    {
      Data = data;
      _mapController = new MapController(data);
      _mapController.OnBattleStarted += OnBattleStarted;
      _mapController.OnMapFinished += OnMapFinished;

      // The armor flag lasts for the raid; End and Cancel reset it.
      if(data.CurrentMapEvent == MapEvent.SuperArmor)
        data.CurrentMerc.IsWearingCyborgArmor = true;
    }

    /// <summary>
    /// Start must run before any battle or finish handler, since they use _mapScreen.
    /// </summary>
    public void Start()
    {
      _mapScreen = ScreenManager.Instance.ActivateScreen<MapViewer>();
      _mapController.Init(_mapScreen);
      _mapController.ShowMap();
    }

    public void End()
    {
      _mapController.OnBattleStarted -= OnBattleStarted;
      _mapController.OnMapFinished -= OnMapFinished;
      _mapScreen.OnRaidEnded();
      ScreenManager.Instance.DeactivateScreen<BattleViewer>();
      ScreenManager.Instance.DeactivateScreen<MapViewer>();

      Data.CurrentMerc.IsWearingCyborgArmor = false;

      IsEnded = true;
    }
    
    public void Cancel()
    {
      _mapController.OnBattleStarted -= OnBattleStarted;
      _mapController.OnMapFinished -= OnMapFinished;

      Data.CurrentMerc.IsWearingCyborgArmor = false;

      IsEnded = true;
    }

    /// <summary>
    /// A new BattleController is made for each ambush; its handlers are removed again in
    /// OnMiddleMapLoaded.
    /// </summary>
    private void OnBattleStarted(int roomId, List<MonsterType> monsters)
    {
      _mapScreen.ApplyFade();
      Data.UnfreezeWeapon();

      if (Data.CurrentMerc.MainWeapon != null)
        Data.CurrentMerc.MainWeapon.Reload();
      
      _battleController = new BattleController(Data, monsters);
      _battleController.OnBattleEnded += OnBattleEnded;
      _battleController.PlayerDied += OnPlayerDied;
      _battleController.Init();
      _mapScreen.OnBattleStarted();
    }

    /// <summary>
    /// If healing particles or flying objects are still animating, this method re-subscribes itself
    /// to that manager's AnimationsEnded and returns, then checks again when it fires. Removing
    /// before adding keeps at most one subscription per manager.
    /// </summary>
    private void OnBattleEnded()
    {
      if (ParticleManager.Instance.IsHealingAnimationActive)
      {
        ParticleManager.Instance.AnimationsEnded -= OnBattleEnded;
        ParticleManager.Instance.AnimationsEnded += OnBattleEnded;
        return;
      }
      
      if (FlyingObjsManager.Instance.IsBusy)
      {
        FlyingObjsManager.Instance.AnimationsEnded -= OnBattleEnded;
        FlyingObjsManager.Instance.AnimationsEnded += OnBattleEnded;
        return;
      }

      OnBlockingAnimationEnded();
    }

    /// <summary>
    /// Drops both waiting subscriptions, then hooks the battle screen's hide: halfway it resolves
    /// the ambush room, at the end it removes the map fade.
    /// </summary>
    private void OnBlockingAnimationEnded()
    {
      ParticleManager.Instance.AnimationsEnded -= OnBattleEnded;
      FlyingObjsManager.Instance.AnimationsEnded -= OnBattleEnded;
      var battleViewerScreen = ScreenManager.Instance.GetScreen<BattleViewer>();
      battleViewerScreen.MiddleHid += OnMiddleMapLoaded;
      battleViewerScreen.Hid += _mapScreen.RemoveFade;

      ScreenManager.Instance.DeactivateScreen<BattleViewer>();
      Data.UnfreezeWeapon();
      _mapScreen.OnBattleEnded();
    }

    /// <summary>
    /// Unsubscribes itself so the next battle's hide does not run it twice, then detaches the
    /// finished battle controller.
    /// </summary>
    private void OnMiddleMapLoaded()
    {
      var battleViewerScreen = ScreenManager.Instance.GetScreen<BattleViewer>();

      if (battleViewerScreen != null)
            battleViewerScreen.MiddleHid -= OnMiddleMapLoaded;

        _battleController.OnBattleEnded -= OnBattleEnded;
      _battleController.PlayerDied -= OnPlayerDied;
      _mapController.CompleteLastAmbushRoom();
    }

    private void OnMapFinished()
    {
      Singleton<StatManager>.Instance.TotalKills += Data.MonstersKilled;
      Singleton<StatManager>.Instance.TotalRoomsExplored += Data.RoomsExplored;

      // The cap is computed before the bonus below is added.
      Data.MoneyMaxCanGather = Data.MoneyGathered * 3;
      
      // Trace with 100 gathered: all monsters or all rooms gives multiplier 1 and a 100 bonus;
      // both give 2 and 200; neither gives 0 and no bonus.
      var multiplier = 0;
      if (Data.MonstersKilled == Data.MonstersCount || Data.RoomsExplored == Data.RoomsCount)
        multiplier = 1;
      if (Data.MonstersKilled == Data.MonstersCount && Data.RoomsExplored == Data.RoomsCount)
        multiplier = 2;

      var moneyToCharge = Data.MoneyGathered * multiplier;
      if (moneyToCharge > 0)
      {
        Singleton<Credits>.Instance.Value += moneyToCharge;
        Data.IncreaseMoneyGathered(moneyToCharge);
      }
      
      var completeMenu = MenuManager.Instance.OpenMenu<LevelCompleteMenu>();
      completeMenu.SetGoldboxChance(Data.CurrentLocation.GoldboxChance);
    }

    /// <summary>
    /// Death records stats and the cap but pays no bonus.
    /// </summary>
    private void OnPlayerDied()
    {
      Singleton<StatManager>.Instance.TotalKills += Data.MonstersKilled;
      Singleton<StatManager>.Instance.TotalRoomsExplored += Data.RoomsExplored;
      Data.MoneyMaxCanGather = Data.MoneyGathered * 3;
      MenuManager.Instance.OpenMenu<GameOverMenu>();
    }
    
    public void Escape()
    {
      OnPlayerDied();
    }
  }
}
