/*
 * Creates, stacks and removes UI screens by type. ActivateScreen loads the prefab named after the
 * type when no live instance is cached, and keeps one instance per type. It moves the screen to
 * the top of both the active list and the canvas's child order. DeactivateScreen takes the screen
 * off the list, hides a BattleViewer through Hide and destroys any other screen. SendKey passes
 * Enter or Escape to the most recently activated screen that still exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// Runs the full-screen screens, made from their prefabs "Prefabs/&lt;Type&gt;" under the main
    /// camera's canvas when they activate, one instance of each at most. A screen with a Hide method
    /// leaves through it; the others are destroyed.
    /// </summary>
    public class ScreenManager : MonoBehaviour
    {
        private readonly Dictionary<Type, CommonScreen> _screens = new Dictionary<Type, CommonScreen>();
        private readonly List<CommonScreen> _active = new List<CommonScreen>();

        public static ScreenManager Instance { get; private set; }

        public static Transform CanvasTransform => Camera.main.GetComponentInChildren<Canvas>().transform;

        public event Action<CommonScreen> ScreenActivated = s => { };
        public event Action<CommonScreen> ScreenDeactivated = s => { };

        private void Awake()
        {
            // Whichever ScreenManager wakes last becomes Instance.
            Instance = this;
        }

        private void OnDestroy()
        {
            ScreenActivated = s => { };
            ScreenDeactivated = s => { };
        }

        public T ActivateScreen<T>() where T : CommonScreen
        {
            // Unity's overloaded == makes a destroyed screen compare equal to null, so it is
            // recreated from the prefab.
            if (!_screens.TryGetValue(typeof(T), out CommonScreen screen) || screen == null)
            {
                screen = Instantiate(Resources.Load<T>("Prefabs/" + typeof(T).Name), CanvasTransform, false);
                screen.name = typeof(T).Name;
                screen.Init(this);
                _screens[typeof(T)] = screen;
            }

            // Removing and then adding moves an already active screen to the top while keeping a
            // single entry.
            _active.Remove(screen);
            _active.Add(screen);
            screen.transform.SetAsLastSibling();
            screen.gameObject.SetActive(true);
            ScreenActivated(screen);
            return (T)screen;
        }

        public void DeactivateScreen<T>() where T : CommonScreen
        {
            var screen = GetScreen<T>();
            // If Remove returns false the screen was not active, so nothing happens and no event
            // fires.
            if (screen == null || !_active.Remove(screen))
            {
                return;
            }

            if (screen is BattleViewer battleViewer)
            {
                battleViewer.Hide();
            }
            else
            {
                // Dropping the cache entry makes the next activation load the prefab again. A
                // BattleViewer keeps its entry and is reused.
                _screens.Remove(typeof(T));
                screen.gameObject.SetActive(false);
                Destroy(screen.gameObject);
            }

            ScreenDeactivated(screen);
        }

        public T GetScreen<T>() where T : CommonScreen =>
            _screens.TryGetValue(typeof(T), out CommonScreen screen) && screen != null ? (T)screen : null;

        /// <summary>
        /// Enter or Escape for the screen on top.
        /// </summary>
        public void SendKey(bool enter)
        {
            // Destroyed screens are pruned first so they are never chosen as the top.
            _active.RemoveAll(x => x == null);
            var top = _active.LastOrDefault();
            if (top == null)
            {
                return;
            }

            if (enter)
            {
                top.OnEnterPressed();
            }
            else
            {
                top.OnEscapePressed();
            }
        }
    }
}
