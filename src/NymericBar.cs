/*
 * Shows an icon and a value label in a chosen color. Both overloads set the text and its color,
 * turn the icon on and load its sprite by name from the assigned sprite holder; they differ only
 * in taking the value as a number or as ready-made text.
 */
using TMPro;
using UnityEngine;

namespace AlvoRo
{
    public class NymericBar : MonoBehaviour
    {
        [SerializeField] private UnityEngine.UI.Image icon;
        [SerializeField] private TextMeshProUGUI value;
        [SerializeField] private SpriteHolder dmgSpHolder;

        public RectTransform IconTransform => icon.GetComponent<RectTransform>();

        public void Init(string iconName, int val, Color valColor)
        {
            value.text = val.ToString();
            value.color = valColor;
            icon.gameObject.SetActive(true);
            icon.sprite = dmgSpHolder.GetSprite(iconName);
        }

        public void Init(string iconName, string val, Color valColor)
        {
            value.text = val;
            value.color = valColor;
            icon.gameObject.SetActive(true);
            icon.sprite = dmgSpHolder.GetSprite(iconName);
        }
    }
}
