/*
 * Replaces a text label's content with its localized string and redraws it whenever the language
 * changes. At Start, the text set on the label is read once and kept as the lookup key, so later
 * refreshes use that key and not the already translated text.
 */
using TMPro;
using UnityEngine;

namespace AlvoRo
{
    [DisallowMultipleComponent]
    public class AutoTranslate : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _cachedText;

        private string _textKey;

        private void Start()
        {
            // Uses _cachedText, or the TextMeshProUGUI on this object when that field is null.
            var textComponent = _cachedText ?? GetComponent<TextMeshProUGUI>();
            _textKey = textComponent.text;
            textComponent.text = Singleton<LocalizationManager>.Instance.Get(_textKey);

            Singleton<LocalizationManager>.Instance.OnLangChanged += OnLangChanged;
        }

        private void OnDestroy()
        {
            // Only unsubscribes when the localization singleton is still non-null.
            if (Singleton<LocalizationManager>.Instance != null)
            {
                Singleton<LocalizationManager>.Instance.OnLangChanged -= OnLangChanged;
            }
        }

        private void OnLangChanged()
        {
            var textComponent = _cachedText ?? GetComponent<TextMeshProUGUI>();
            textComponent.text = Singleton<LocalizationManager>.Instance.Get(_textKey);
        }
    }
}
