/*
 * Pops up a banner for each completed quest, one at a time. Start waits until the Quests settings
 * singleton exists and then subscribes. A completion that arrives while a banner is up is queued.
 * When the show coroutine ends, it clears the busy flag and replays the oldest queued quest
 * through the same handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;

namespace AlvoRo
{
    public class QuestCompleteNotification : MonoBehaviour
    {
        #region Editor fields

        [SerializeField] private Image shadow;
        [SerializeField] private RectTransform notificationPanel;
        [SerializeField] private CanvasGroup _canvasGroup;

        [SerializeField] private TextMeshProUGUI questDesc;

        [SerializeField] private float shadowAppearTimeInSeconds;
        [SerializeField] private float panelLifeTimeInSeconds;
        
        [SerializeField] private float panelOffsetY;

        #endregion

        #region Private fields

        /// <summary>
        /// Quests waiting for the current banner to finish, shown first in, first out.
        /// </summary>
        private List<Quest> _questsToShow;
        private bool _isShowing;

        /// <summary>
        /// Rest position of the panel, captured once in Start and restored around each show.
        /// </summary>
        private Vector3 _initalPos;

        #endregion

        private IEnumerator Start()
        {
            _questsToShow = new List<Quest>();
            _initalPos = notificationPanel.position;

            yield return new WaitWhile(() => SingletonSettings<Quests>.Instance == null);

            SingletonSettings<Quests>.Instance.OnQuestCompleted += OnQuestCompleted;
        }

        private void OnDestroy()
        {
            if (SingletonSettings<Quests>.Instance != null)
                SingletonSettings<Quests>.Instance.OnQuestCompleted -= OnQuestCompleted;
        }

        private void OnQuestCompleted(Quest quest)
        {
            if (_isShowing)
            {
                _questsToShow.Add(quest);
                return;
            }

            questDesc.text = QuestPanel.GetQuestDescription(quest);
            StartCoroutine(ProcessShowNotification());
        }

        private IEnumerator ProcessShowNotification()
        {
            // Stops any tweens still running on the panel or group, so a new show starts from a
            // known state.
            notificationPanel.DOKill();
            _canvasGroup.DOKill();

            notificationPanel.position = _initalPos;

            SoundManager.Instance.QuestComplete();

            _isShowing = true;

            shadow.gameObject.SetActive(true);
            shadow.DOFade(1f, shadowAppearTimeInSeconds);

            _canvasGroup.alpha = 0f;
            _canvasGroup.DOFade(1f, 0.4f).SetEase(Ease.Linear);
            
            // From(true) treats the offset as relative, so with an offset of 200 the panel slides
            // in from 200 above its rest position.
            yield return notificationPanel.DOLocalMoveY(panelOffsetY, 0.4f).From(true).WaitForCompletion();
            yield return new WaitForSeconds(panelLifeTimeInSeconds);

            shadow.DOFade(0f, shadowAppearTimeInSeconds);

            _canvasGroup.DOFade(0f, 0.2f).SetEase(Ease.Linear);
            // Moving again by the same relative offset sends the panel back out the way it came
            // in.
            yield return
                notificationPanel.DOLocalMoveY(panelOffsetY, 0.4f)
                    .SetRelative(true)
                    .WaitForCompletion();

            shadow.gameObject.SetActive(false);

            // The flag is cleared before replaying a queued quest; otherwise OnQuestCompleted
            // would only queue it again.
            _isShowing = false;
            if (_questsToShow.Count > 0)
            {
                var item = _questsToShow[0];
                _questsToShow.RemoveAt(0);
                OnQuestCompleted(item);
            }

            notificationPanel.position = _initalPos;
        }
    }
}
