/*
 * Plays the intro video, fading its audio in and the overlay canvas in and then out, and then
 * deactivates itself through ScreenManager. The skip button ends it early, and the loading cursor
 * stays applied while the screen is enabled.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace AlvoRo {
    public class IntroScreen : CommonScreen {
        [SerializeField] private Button _skipButton;
        [SerializeField] private VideoPlayer _player;
        [SerializeField] private CanvasGroup _canvasGroup;

        private void OnEnable() {
            CursorController.Instance.Apply(CursorMode.Loading);
        }

        private void OnDisable() {
            CursorController.Instance.Remove(CursorMode.Loading);
        }

        private IEnumerator Start() {
            _canvasGroup.alpha = 0f;
            _skipButton.onClick.AddListener(OnSkipButtonPressed);
            _player.Prepare();

            // Waits for preparation plus one more frame before touching the audio source and
            // starting playback.
            yield return new WaitUntil(() => _player.isPrepared);
            yield return null;

            // From() tweens the volume up from 0 to its current level over 3 s.
            _player.GetTargetAudioSource(0).DOFade(0f, 3f).From().SetEase(Ease.Linear);

            _player.Play();
            yield return null;

            _canvasGroup.DOFade(1f, 0.5f).SetEase(Ease.Linear);
            // Real time, so time scale does not matter. Example: a 10 s clip waits 8.75 s, then
            // the 1 s fade ends at 9.75 s and deactivation follows.
            yield return new WaitForSecondsRealtime((float) _player.clip.length - 1.25f);

            yield return _canvasGroup.DOFade(0f, 1f).SetEase(Ease.Linear).WaitForCompletion();

            OnSkipButtonPressed();
        }

        private void OnSkipButtonPressed() {
            _player.Pause();
            ScreenManager.DeactivateScreen<IntroScreen>();
        }
    }
}
