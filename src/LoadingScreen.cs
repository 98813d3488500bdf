/*
 * Registers itself as Instance on Awake, starting invisible and click-through. Play fades in over
 * 0.5 s, holds for 0.5 s, fades out over 0.5 s, then raises Completed.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// The transition before a raid: it covers the screen, holds, uncovers it and reports Completed.
    /// </summary>
    public class LoadingScreen : MonoBehaviour
    {
        [SerializeField] private CanvasGroup _canvasGroup;

        public static LoadingScreen Instance { get; private set; }

        public event Action Completed = () => { };

        private void Awake()
        {
            Instance = this;
            _canvasGroup.alpha = 0;
            _canvasGroup.blocksRaycasts = false;
        }

        private void OnDestroy()
        {
            Completed = () => { };
        }

        public void Play()
        {
            // A second Play restarts the sequence, and the interrupted run never raises Completed;
            // a fade tween already running is not stopped.
            StopAllCoroutines();
            StartCoroutine(PlayCoroutine());
        }

        private IEnumerator PlayCoroutine()
        {
            // Clicks stay blocked for the whole sequence.
            _canvasGroup.blocksRaycasts = true;
            yield return _canvasGroup.DOFade(1, 0.5f).SetEase(Ease.Linear).WaitForCompletion();
            yield return new WaitForSeconds(0.5f);
            yield return _canvasGroup.DOFade(0, 0.5f).SetEase(Ease.Linear).WaitForCompletion();
            _canvasGroup.blocksRaycasts = false;
            Completed();
        }
    }
}
