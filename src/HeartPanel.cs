/*
 * Shows the heart percentage and the heartbeat animation for the current infection stage,
 * redrawing both on every HeartChanged from HeartController. It registers itself as Instance in
 * Awake and exposes the heal zone rect; hovering fades the percentage text in and leaving fades it
 * out.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace AlvoRo
{
    public class HeartPanel : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private TextMeshProUGUI _heartValue;
        [SerializeField]
        private Heartbeat[] _heartbeats;
        [SerializeField]
        private RectTransform _healZone;

        public RectTransform HealZone => _healZone;

        public static HeartPanel Instance { get; private set; }

        private void Awake()
        {
            Instance = this;

            HeartController.Instance.HeartChanged += OnHeartChanged;

            InitHearbeat();
        }

        private void OnDestroy()
        {
            if (HeartController.Instance != null)
            {
                HeartController.Instance.HeartChanged -= OnHeartChanged;
            }
        }

        private void InitHearbeat()
        {
            _heartValue.text = $"{HeartController.Instance.HeartPercent}%";

            // Stage 1 selects the first heartbeat; stage 0 or a stage beyond the array leaves all
            // of them hidden.
            var selectedIndex = HeartController.Instance.InfectionStage - 1;

            for (int i = 0; i < _heartbeats.Length; i++)
            {
                _heartbeats[i].gameObject.SetActive(i == selectedIndex);
            }
        }

        private void OnHeartChanged(int newValue)
        {
            InitHearbeat();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Killing the text's tweens first stops an unfinished opposite fade; with
            // SetSpeedBased the 2 is alpha per second, so a full fade takes 0.5 s.
            DOTween.Kill(_heartValue);
            _heartValue.DOFade(1, 2).SetSpeedBased().Play();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            DOTween.Kill(_heartValue);
            _heartValue.DOFade(0, 2).SetSpeedBased().Play();
        }
    }
}
