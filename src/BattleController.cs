/*
 * Connects one Battle model to the BattleViewer screen: panel presses go to Battle.ActionOnPanel,
 * and the model's end and death events are relayed to the controller's owner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace AlvoRo
{
    public class BattleController
    {
        private readonly List<MonsterType> _monsters;
        private readonly Battle _model;
        private BattleViewer _viewer;

        public event Action OnBattleEnded = () => {};
        public event Action PlayerDied = () => {};

        public BattleController(RaidData data, List<MonsterType> startMonsters)
        {
            // Keeps the caller's list itself, not a copy; it is read when Init starts the battle.
            _monsters = startMonsters;
            _model = new Battle(data);
        }

        public void Init()
        {
            // Must run before anything else, since Subscribe needs _viewer. Subscriptions are in
            // place before Start spawns the starting monsters.
            _viewer = ScreenManager.Instance.ActivateScreen<BattleViewer>();
            _viewer.Init(_model);
            Subscribe();
            _model.Start(_monsters);
            _viewer.Show();
        }

        private void PrepareForNextUse()
        {
            Unsubscribe();
            _viewer.PrepareForNextUse();
            _model.Unsubscribe();
        }

        private void BattleEnded()
        {
            // Controller, viewer and model are unhooked before OnBattleEnded is raised, so this
            // battle is detached before the owner reacts.
            PrepareForNextUse();
            OnBattleEnded();
        }

        private void Subscribe()
        {
            _model.OnBattleEnded += BattleEnded;
            _model.PlayerDied += OnPlayerDied;
            _viewer.OnPanelPressed += OnPanelPressed;
        }

        private void Unsubscribe()
        {
            _model.OnBattleEnded -= BattleEnded;
            _model.PlayerDied -= OnPlayerDied;
            _viewer.OnPanelPressed -= OnPanelPressed;
        }

        private void OnPanelPressed(int panelId, PointerEventData.InputButton button)
        {
            _model.ActionOnPanel(panelId, button);
        }

        private void OnPlayerDied()
        {
            // Only relays the event; unlike BattleEnded, it does not run PrepareForNextUse.
            PlayerDied();
        }
    }
}
