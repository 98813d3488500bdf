/*
 * Counts real play time for the current walkthrough, starting from the saved walkthrough time and
 * adding unscaled frame time each Update. A coroutine writes the value back every three real
 * seconds. Restart or game completion stops both counting and saving. Opening the main or
 * inventory menu, or showing the world map, map viewer or battle viewer, puts a timer panel under
 * that UI.
 */
using System.Collections;
using UnityEngine;

namespace AlvoRo
{
    public class GameTimer : MonoBehaviour
    {
        public static GameTimer Instance { get; private set; }
        public float CurrentTime { get; private set; }

        private GameObject _panelPrefab;

        private void Awake()
        {
            Instance = this;
            _panelPrefab = Resources.Load<GameObject>("Prefabs/GameTimerPanel");
        }

        private void Start()
        {
            StartCoroutine(SaveCoroutine());
            CurrentTime = Singleton<PlayerProgressManager>.Instance.WalkthroughTime;

            GameManager.Instance.GameRestart += Stop;
            GameManager.Instance.GameCompleted += OnGameCompleted;
            ScreenManager.Instance.ScreenActivated += OnScreenActivated;
            MenuManager.Instance.MenuOpened += OnMenuOpened;
        }

        private void Update()
        {
            // Unscaled, so time keeps counting even when timeScale is zero.
            CurrentTime += Time.unscaledDeltaTime;
        }

        private void OnDisable()
        {
            GameManager.Instance.GameRestart -= Stop;
            GameManager.Instance.GameCompleted -= OnGameCompleted;

            if (MenuManager.Instance != null)
            {
                MenuManager.Instance.MenuOpened -= OnMenuOpened;
            }

            if (ScreenManager.Instance != null)
            {
                ScreenManager.Instance.ScreenActivated -= OnScreenActivated;
            }
        }

        private void OnGameCompleted(bool isVictory)
        {
            Stop();
        }

        private void OnMenuOpened(CommonMenu menu)
        {
            if (menu is MainMenu || menu is InventoryMenu)
            {
                AddTimerPanel(menu.GetComponent<RectTransform>());
            }
        }

        private void OnScreenActivated(CommonScreen screen)
        {
            if (screen is WorldMapScreen || screen is MapViewer || screen is BattleViewer)
            {
                AddTimerPanel(screen.GetComponent<RectTransform>());
            }
        }

        IEnumerator SaveCoroutine()
        {
            while (true)
            {
                // Realtime wait, so saves also ignore timeScale; up to three seconds can go
                // unsaved.
                yield return new WaitForSecondsRealtime(3f);
                Save();
            }
        }

        void Save()
        {
            Singleton<PlayerProgressManager>.Instance.WalkthroughTime = CurrentTime;
        }

        void Stop()
        {
            StopAllCoroutines();
            // Disabling halts Update, freezing CurrentTime, and runs OnDisable, which unsubscribes
            // the handlers.
            enabled = false;
        }

        public void AccumulateTime()
        {
            // CurrentTime is not reset here, so a second call adds the same time again.
            Singleton<PlayerProgressManager>.Instance.TotalTimeSpent += CurrentTime;
            Singleton<PlayerProgressManager>.Instance.WalkthroughTime = 0;
        }

        void AddTimerPanel(Transform target)
        {
            // False keeps the prefab's local layout relative to the target.
            Instantiate(_panelPrefab, target, false);
        }
    }
}
