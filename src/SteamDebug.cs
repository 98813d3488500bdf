/*
 * Shows a development-only overlay listing the live stats and achievements of SteamAchievements,
 * with a button that resets them. Start waits for the singleton, then every real-time second
 * rebuilds both text panels from its current data; F7 shows or hides the overlay and switches its
 * input blocking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class SteamDebug : MonoBehaviour
    {
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private TextMeshProUGUI _left;
        [SerializeField] private TextMeshProUGUI _right;
        [SerializeField] private EnhancedButton _button;

        private void Awake()
        {
            // Outside development builds the object is destroyed before the button handler is
            // attached.
            if (!BuildConfiguration.IsDevelopment)
            {
                Destroy(gameObject);
                return;
            }

            this._button.Pressed += OnButtonClick;
        }

        private IEnumerator Start()
        {
            yield return new WaitWhile(() => SteamAchievements.Instance == null);
            yield return new WaitWhile(() => SteamAchievements.Instance.SteamStats == null);
            yield return new WaitWhile(() => SteamAchievements.Instance.Achievements == null);

            while (true)
            {
                yield return new WaitForSecondsRealtime(1f);

                string buffer = string.Empty;
                foreach (var stat in SteamAchievements.Instance.SteamStats)
                {
                    // Each line is rich text, e.g. "KilledEnemies: <color=blue>25</color>"
                    // followed by a newline.
                    buffer += string.Format("{0}: <color=blue>{1}</color>{2}", stat.Key, stat.Value, Environment.NewLine);
                }
                _right.text = buffer;

                buffer = string.Empty;
                foreach (var achievement in SteamAchievements.Instance.Achievements)
                {
                    // The opening color tag depends on the state, and the format string supplies
                    // the closing tag.
                    string isAchieved = achievement.IsAchieved ? "<color=green>true" : "<color=red>false";
                    buffer += string.Format("{0}: {1}</color>{2}", achievement.Name, isAchieved, Environment.NewLine);
                }
                _left.text = buffer;
            }

        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.F7))
            {
                // One minus alpha flips between 0 and 1; raycast blocking and the button's raycast
                // target are flipped alongside, so they track visibility only if they start in
                // step with it.
                _canvasGroup.alpha = 1f - _canvasGroup.alpha;
                _canvasGroup.blocksRaycasts = !_canvasGroup.blocksRaycasts;
                _button.targetGraphic.raycastTarget = !_button.targetGraphic.raycastTarget;
            }
        }

        private void OnButtonClick()
        {
            if (SteamAchievements.Instance != null)
            {
                SteamAchievements.Instance.ResetAllStats();
            }
        }
    }
}
