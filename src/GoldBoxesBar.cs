/*
 * Shows the gold box count from the global inventory and moves itself onto another gold box bar
 * when one already exists. The count is set and subscribed in Awake, so it is correct from the
 * first frame. In Start it looks up another instance, sets the pivot on both and copies that bar's
 * position.
 */
using System.Linq;
using TMPro;
using UnityEngine;

namespace AlvoRo
{
    public class GoldBoxesBar : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _amountText;

        /// <summary>
        /// Set in Awake and read by other instances in their Start, when they copy this bar's
        /// position.
        /// </summary>
        private RectTransform Transform { get; set; }

        private void Awake()
        {
            Singleton<GlobalInventory>.Instance.OnGoldBoxesChanged += OnGoldBoxesChanged;
            OnGoldBoxesChanged(Singleton<GlobalInventory>.Instance.GoldBoxes);

            Transform = GetComponent<RectTransform>();
        }

        private void Start()
        {
            CopyPosition();
        }

        private void OnDestroy()
        {
            if (Singleton<GlobalInventory>.Instance != null)
            {
                Singleton<GlobalInventory>.Instance.OnGoldBoxesChanged -= OnGoldBoxesChanged;
            }
        }

        private void OnGoldBoxesChanged(int amount)
        {
            _amountText.text = amount.ToString();
        }

        private void CopyPosition()
        {
            // Takes the last other gold box bar found; when there is none, the bar keeps its own
            // position.
            var oldBar = FindObjectsOfType<GoldBoxesBar>().LastOrDefault(x => x != this);
            
            if (oldBar != null)
            {
                // Both pivots are set the same way before the copy, so the two positions refer to
                // matching points.
                oldBar.Transform.SetPivot();
                Transform.SetPivot();
                Transform.position = oldBar.Transform.position;
            }
        }
    }
}
