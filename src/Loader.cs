/*
 * Runs the startup sequence once as a coroutine. It initializes settings, holds the two logos on
 * screen, fades them, starts the initializer and loads every settings and singleton instance in a
 * fixed order. It then waits for initialization, for the screen manager and for SteamManager to
 * report it is initialized. Only then does it open the intro screen and destroy its own object.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class Loader : MonoBehaviour
    {
        [SerializeField] private Image _talrinixLogo1 = default;
        [SerializeField] private Image _talrinixLogo2 = default;

        private IEnumerator Start()
        {
            SettingsManager.Init();

            // A scaled-time wait, so unlike the realtime waits in KeyManager it depends on
            // Time.timeScale.
            yield return new WaitForSeconds(2);

            // The first logo's half-second fade is awaited; the second logo's one-second fade is
            // started but not awaited, so it continues while the loads below run.
            yield return _talrinixLogo1.DOFade(0, 0.5f).WaitForCompletion();
            _talrinixLogo2.DOFade(0, 1);

            Initializer.Instance.Initialize();

            Application.targetFrameRate = 60;

            // All loads run in the listed order within one frame, before any of the waits below.
            SingletonSettings<AntidoteTerminalData>.LoadInstance();
            SingletonSettings<GlobalParamsManager>.LoadInstance();
            SingletonSettings<DifficultyManager>.LoadInstance();
            SingletonSettings<WorldMapSettings>.LoadInstance();
            SingletonSettings<AmmoTerminalData>.LoadInstance();
            SingletonSettings<Locations>.LoadInstance();
            SingletonSettings<Abilities>.LoadInstance();
            SingletonSettings<Monsters>.LoadInstance();
            SingletonSettings<Weapons>.LoadInstance();
            SingletonSettings<Items>.LoadInstance();
            SingletonSettings<Perks>.LoadInstance();
            SingletonSettings<Cards>.LoadInstance();
            Singleton<PlayerProgressManager>.LoadInstance();
            Singleton<LocalizationManager>.LoadInstance();
            Singleton<WorldMapManager>.LoadInstance();
            Singleton<ShellFormer>.LoadInstance();
            Singleton<StatManager>.LoadInstance();
            Singleton<Credits>.LoadInstance();
            Singleton<GlobalInventory>.LoadInstance();
            SingletonSettings<HeartController>.LoadInstance();
            SingletonSettings<Mercenaries>.LoadInstance();
            SingletonSettings<Spaceship>.LoadInstance();
            SingletonSettings<Quests>.LoadInstance();

            // Each WaitUntil is checked once per frame, and the intro screen opens only when all
            // three conditions hold; GameManager reacts when that screen is later deactivated.
            yield return new WaitUntil(() => Initializer.Instance.IsInitialized);
            yield return new WaitUntil(() => ScreenManager.Instance != null);
            yield return new WaitUntil(() => SteamManager.Initialized);

            ScreenManager.Instance.ActivateScreen<IntroScreen>();
            // The loader's GameObject is destroyed once the intro screen is active.
            Destroy(gameObject);
        }
    }
}
