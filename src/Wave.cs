/*
 * Drives a UI strip that widens steadily over real time; its width, minus a fixed offset, is kept
 * in the player progress manager as the wave position. Init restores that position, or resets it
 * to zero for an introduction, and then activates the object. Start then plays the introduction
 * growth and fires the callback. While running, Update widens the strip and saves the position at
 * a throttled rate, and open dialog or reward menus stop growth through a multiplier. Disappear
 * stops growth, shrinks and fades the strip, deactivates it and fires the callback.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace AlvoRo
{
    public class Wave : MonoBehaviour
    {
        [SerializeField] private RectTransform _transform;
        [SerializeField] private float _speed = 3f;
        [SerializeField] private float _introductionOffset = 540;
        [SerializeField] private float _introductionTime = 4;
        /// <summary>
        /// Every write goes through the IsRunning setter, which also saves the position.
        /// </summary>
        private bool _isRunning;
        private bool _introduction;
        private Action _callback;
        /// <summary>
        /// Width that is always part of the strip but never part of the saved position: a saved
        /// position of 100 gives a width of 300.
        /// </summary>
        private const float Offset = 200f;
        private const float SavePeriod = 0.5f;
        private float _lastSaveTime;
        /// <summary>
        /// Set to 0 while a dialog or reward menu is open and to 1 when it closes, so TotalSpeed is
        /// 3 × 0 = 0 and growth pauses.
        /// </summary>
        private float _dialogMultiplier = 1f;

        public bool IsRunning
        {
            get => _isRunning;
            set
            {
                _isRunning = value;
                Save();
            }
        }

        private float TotalSpeed => _speed * _dialogMultiplier;

        /// <summary>
        /// Set _introduction before the object becomes active, because Start reads it on the first
        /// frame after SetActive(true).
        /// </summary>
        public void Init(bool introduction, Action onComplete)
        {
            _introduction = introduction;
            if (introduction)
            {
                Singleton<PlayerProgressManager>.Instance.WavePos = 0f;
            }

            _callback = onComplete;

            // When introduction is true this reads the zero written just above, so the strip
            // starts at width Offset.
            float wavePos = Singleton<PlayerProgressManager>.Instance.WavePos;

            _transform.anchoredPosition = new Vector2(-Offset, 0);
            _transform.sizeDelta = new Vector2(Offset + wavePos, 0f);

            // During an introduction the strip does not grow in Update; Start runs the tween
            // instead.
            IsRunning = !introduction;
            gameObject.SetActive(true);
        }

        private void Awake()
        {
            MenuManager.Instance.MenuOpened += OnMenuOpened;
            MenuManager.Instance.MenuClosed += OnMenuClosed;
        }

        private IEnumerator Start()
        {
            if (_introduction)
            {
                Singleton<PlayerProgressManager>.Instance.WaveIntroStarted = true;
                // SetRelative adds 540 to the current width over 4 seconds; SetUpdate(true) makes
                // it ignore Time.timeScale, the same as the realtime wait that follows.
                yield return _transform
                    .DOSizeDelta(new Vector2(_introductionOffset, 0), _introductionTime)
                    .SetRelative()
                    .SetUpdate(true)
                    .SetEase(Ease.OutSine)
                    .Play()
                    .WaitForCompletion();
                yield return new WaitForSecondsRealtime(1f);
                Singleton<PlayerProgressManager>.Instance.WaveIntroFinished = true;
                if (_callback != null)
                {
                    _callback();
                    // Cleared so the introduction callback fires only once.
                    _callback = null;
                }
            }
        }

        private void Update()
        {
            if (IsRunning)
            {
                if (Application.isFocused)
                {
                    // Unscaled delta keeps the strip growing while the time scale is zero; nothing
                    // grows while the application lacks focus.
                    _transform.sizeDelta += Vector2.right * Time.unscaledDeltaTime * TotalSpeed;
                }

                // Throttles saves to about one every 0.5 s of real time instead of one per frame.
                if (Time.unscaledTime > _lastSaveTime + SavePeriod)
                {
                    _lastSaveTime = Time.unscaledTime;
                    Save();
                }
            }
        }
        
        private void OnDestroy()
        {
            // Saves the final width before unsubscribing from the menu events.
            Save();

            MenuManager.Instance.MenuOpened -= OnMenuOpened;
            MenuManager.Instance.MenuClosed -= OnMenuClosed;
        }

        private void OnMenuOpened(CommonMenu menu)
        {
            if (menu is DialogMenu || menu is WorldMapRewardMenu)
            {
                _dialogMultiplier = 0f;
            }
        }

        private void OnMenuClosed(CommonMenu menu)
        {
            if (menu is DialogMenu || menu is WorldMapRewardMenu)
            {
                _dialogMultiplier = 1f;
            }
        }
        
        private void Save()
        {
            Singleton<PlayerProgressManager>.Instance.WavePos = _transform.sizeDelta.x - Offset;
        }

        public void Disappear(Action onComplete)
        {
            _callback = onComplete;
            IsRunning = false;
            // SetSpeedBased makes DOTween treat _introductionTime as units per second, so the
            // shrink by 540 runs slowly and is stopped by DOKill when the 1.5 s fade ends.
            _transform.DOSizeDelta(new Vector2(-_introductionOffset, 0), _introductionTime)
                .SetRelative()
                .SetSpeedBased()
                .SetUpdate(true)
                .SetEase(Ease.OutQuad)
                .Play();
            GetComponent<CanvasGroup>().DOFade(0, 1.5f)
                .SetUpdate(true)
                .SetEase(Ease.Linear)
                .Play()
                .OnComplete(OnDisappear);
        }

        private void OnDisappear()
        {
            _transform.DOKill();
            gameObject.SetActive(false);
            if (_callback != null)
            {
                _callback();
            }
        }
    }
}
