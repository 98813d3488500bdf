/*
 * Runs two delayed actions on real-time timers. Holding R for three seconds resets progress and
 * restarts the game. CheckEscape starts a three-second countdown that calls GameManager.Escape
 * unless StopEscape cancels it first. Each action keeps one coroutine handle, so starting it again
 * restarts its countdown.
 */
using System.Collections;
using UnityEngine;

namespace AlvoRo
{
    public class KeyManager : MonoBehaviour
    {
        public static KeyManager Instance { get; private set; }

        private Coroutine _restartCoroutine;
        private Coroutine _escapeCoroutine;

        private IEnumerator RestartCoroutine()
        {
            // A realtime wait, so the countdown still runs while Time.timeScale is zero, for
            // example while paused.
            yield return new WaitForSecondsRealtime(3f);

            GameManager.Instance.ResetProgress();
            GameManager.Instance.RestartGame();
        }

        private IEnumerator EscapeCoroutine()
        {
            yield return new WaitForSecondsRealtime(3f);

            GameManager.Instance.Escape();
        }

        public void CheckEscape()
        {
            // Any running countdown is stopped first so only one escape can be pending.
            if (_escapeCoroutine != null)
            {
                StopCoroutine(_escapeCoroutine);
            }

            _escapeCoroutine = StartCoroutine(EscapeCoroutine());
        }

        public void StopEscape()
        {
            if (_escapeCoroutine != null)
            {
                StopCoroutine(_escapeCoroutine);
            }
        }

        private void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            // GetKeyDown and GetKeyUp each fire for a single frame, so releasing R before three
            // seconds stops the pending restart.
            if (Input.GetKeyDown(KeyCode.R))
            {
                if (_restartCoroutine != null)
                {
                    StopCoroutine(_restartCoroutine);
                }

                _restartCoroutine = StartCoroutine(RestartCoroutine());
            }
            else if (Input.GetKeyUp(KeyCode.R))
            {
                if (_restartCoroutine != null)
                {
                    StopCoroutine(_restartCoroutine);
                }
            }
        }

        private void OnDestroy()
        {
            StopEscape();
        }
    }
}
