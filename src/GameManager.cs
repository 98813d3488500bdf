/*
 * Coordinates the game's session lifecycle and its endings. Initialization raises the launch count
 * and subscribes to screen deactivation. When the intro screen closes, music starts and either the
 * first raid or the main menu follows. Raids go through InitSession, StartSession and EndSession,
 * which wrap a RaidSession and raise RaidEnded. CompleteGame picks an ending and shows an ending
 * screen, whose callback records stats, clears saved data and reloads the scene.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AlvoRo
{
    public class GameManager : InitializableMono
    {
        [SerializeField] private GameTimer _gameTimer = default;

        private bool _gameCompleted;

        /// <summary>
        /// Events start with empty handlers so they can be invoked without null checks, and
        /// OnDestroy resets them to drop all subscribers.
        /// </summary>
        public event Action GameRestart = () => { };
        public event Action<bool> GameCompleted = a => { };
        public event Action<bool> RaidEnded = a => { };

        private RaidSession RaidSession { get; set; }

        public static GameManager Instance { get; private set; }

        /// <summary>
        /// RaidSession starts null, so this needs InitSession to have run first.
        /// </summary>
        public RaidData GetRaidData() => RaidSession.Data;

        public void InitSession(RaidData data)
        {
            // A session that has not ended is cancelled before being replaced, so the old one is
            // not left running alongside the new one.
            if (RaidSession != null && !RaidSession.IsEnded)
            {
                RaidSession.Cancel();
            }

            RaidSession = new RaidSession(data);
        }
        
        public void StartSession()
        {
            RaidSession.Start();
        }

        public void EndSession(bool isVictory)
        {
            // Listeners are notified only after the session's End call returns.
            RaidSession.End();
            RaidEnded.Invoke(isVictory);
        }

        private void Awake()
        {
            Instance = this;

            Debug.Log("Game version: " + BuildConfiguration.VersionText);
        }

        private void OnDestroy()
        {
            GameRestart = () => { };
            GameCompleted = a => { };
            RaidEnded = a => { };

            if (ScreenManager.Instance != null)
            {
                ScreenManager.Instance.ScreenDeactivated -= OnScreenDeactivated;
            }
        }

        private void NormalStart()
        {
            MenuManager.Instance.OpenMenu<MainMenu>();
        }
        
        private void StartFirstRaid()
        {
            InitSession(RaidData.GenerateFirstRaid());
            StartSession();
        }

        private void OnScreenDeactivated(CommonScreen screen)
        {
            if (screen is IntroScreen)
            {
                SoundManager.Instance.PlayMusic();

                // LaunchCount is raised during initialization, so on the very first launch it
                // reads 1 here and the first raid starts right away, as it does on any launch
                // before the first raid was ever started.
                if (PlayerProfile.LaunchCount <= 1 || Singleton<PlayerProgressManager>.Instance.CurrentRaidId == 0)
                {
                    StartFirstRaid();
                }
                else
                {
                    NormalStart();
                }
            }
        }
        
        public void Escape()
        {
            RaidSession.Escape();
        }
        
        public void ResetProgress()
        {
            SaveManager.Instance.ClearPlayerData();
        }
        
        public void RestartGame()
        {
            GameRestart();

            // Kills all tweens, and with true also resets DOTween itself, before the scene objects
            // are destroyed.
            DOTween.Clear(true);

            GameObject[] rootObjects = SceneManager.GetActiveScene().GetRootGameObjects();
            foreach (GameObject gameObject in rootObjects)
            {
                // The root object with this name survives the reload; every other root object is
                // destroyed before LoadScene.
                if (gameObject.name != "SteamManager")
                {
                    Destroy(gameObject);
                }
            }

            // Static world-map data is reset here because destroying scene objects does not touch
            // it.
            WorldMapData.DestroyInstance();

            SceneManager.LoadScene(SceneManager.GetActiveScene().name, LoadSceneMode.Single);
        }

        public void CompleteGame(bool reachedSpaceship)
        {
            // A second call is ignored; the flag lives on this instance, so only a scene reload
            // with a fresh GameManager clears it.
            if (_gameCompleted)
            {
                return;
            }

            _gameCompleted = true;

            ScreenManager.Instance.DeactivateScreen<WorldMapScreen>();

            int infectionStage = SingletonSettings<HeartController>.Instance.InfectionStage;

            int ending;
            bool canBeRestarted;
            bool rankUp = false;

            // Example: reaching the spaceship at infection stage 3 gives ending 3, restartable,
            // with rank up. At stage 4 or more it gives ending 2, not restartable. Not reaching it
            // gives ending 1, restartable. The number selects a localization key such as
            // "storyline_ending.3".
            if (reachedSpaceship)
            {
                if (infectionStage < 4)
                {
                    ending = 3;
                    canBeRestarted = true;
                    rankUp = true;
                }
                else
                {
                    ending = 2;
                    canBeRestarted = false;
                }
            }
            else
            {
                ending = 1;
                canBeRestarted = true;
            }

            GameCompleted(rankUp);

            string phrase = Singleton<LocalizationManager>.Instance.Get("storyline_ending." + ending);
            // The ending screen is parented under the first Canvas found below the main camera and
            // keeps its local layout, since worldPositionStays is false.
            Transform parent = Camera.main.GetComponentInChildren<Canvas>().GetComponent<Transform>();
            EndingScreen endingScreenPrefab = Resources.Load<EndingScreen>("Prefabs/EndingScreen");
            EndingScreen endingScreen = Instantiate(endingScreenPrefab, parent, false);

            endingScreen.Show(phrase, canBeRestarted, () =>
            {
                EndingScreenCallback(reachedSpaceship, infectionStage);
            });
        }

        /// <summary>
        /// Mirrors the branches of CompleteGame: every spaceship arrival is counted, stage below 4
        /// counts a win, and any other outcome counts a loss.
        /// </summary>
        private void EndingScreenCallback(bool reachedSpaceship, int infectionStage)
        {
            if (reachedSpaceship)
            {
                if (infectionStage < 4)
                {
                    Singleton<PlayerProgressManager>.Instance.TimesReachedSpaceship++;
                    Singleton<PlayerProgressManager>.Instance.GamesWon++;
                }
                else
                {
                    Singleton<PlayerProgressManager>.Instance.TimesReachedSpaceship++;
                    Singleton<PlayerProgressManager>.Instance.GamesLost++;
                }
            }
            else
            {
                Singleton<PlayerProgressManager>.Instance.GamesLost++;
            }

            // Stats and accumulated time are updated before ResetProgress and RestartGame run.
            GameTimer.Instance.AccumulateTime();

            ResetProgress();
            RestartGame();
        }

        protected override IEnumerator InitializationCoroutineInternal()
        {
            PlayerProfile.LaunchCount++;

            // Unsubscribed again in OnDestroy if the screen manager still exists.
            ScreenManager.Instance.ScreenDeactivated += OnScreenDeactivated;

            // The game timer is enabled one frame after the subscription.
            yield return null;

            _gameTimer.enabled = true;
        }
    }
}
