using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    /// <summary>
    /// One monster of an ambush, waiting in its room; now and then it mumbles.
    /// </summary>
    public class MonsterPoint : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Image _mumble;

        public void Init(MonsterType type, RectTransform parent, Vector2 position)
        {
            transform.SetParent(parent, false);
            ((RectTransform)transform).anchoredPosition = position;
            _icon.sprite = Sprites.GetSprite("point_" + type.ToString().ToLower());
            _mumble.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the mumble bubble; returns how long it shows, in seconds.
        /// </summary>
        public float ShowMumble()
        {
            const float duration = 1.5f;
            _mumble.gameObject.SetActive(true);
            _mumble.color = new Color(1, 1, 1, 0);
            DOTween.Sequence()
                .Append(_mumble.DOFade(1, 0.25f))
                .AppendInterval(duration - 0.5f)
                .Append(_mumble.DOFade(0, 0.25f))
                .AppendCallback(() => _mumble.gameObject.SetActive(false))
                .SetTarget(this);
            return duration;
        }

        private void OnDestroy()
        {
            DOTween.Kill(this);
        }
    }
}
