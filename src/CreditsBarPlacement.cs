/*
 * Placeholder that spawns a credits bar prefab next to itself and then destroys itself. Both the
 * placeholder and the new bar get a right-middle pivot. Under a layout group the bar's
 * ContentSizeFitter is removed; otherwise the bar is moved either to the position of an existing
 * credits bar or to the placeholder's own position.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class CreditsBarPlacement : MonoBehaviour
    {
        [SerializeField] private RectTransform _barPrefab;
        [SerializeField] private bool _copyPosition = true;

        private void Start()
        {
            var rectTransform = GetComponent<RectTransform>();
            rectTransform.SetPivot(new Vector2(1f, 0.5f));

            var bar = Instantiate(_barPrefab, rectTransform.parent);
            bar.SetPivot(new Vector2(1f, 0.5f));
            if (bar.parent.GetComponent<ILayoutGroup>() != null)
            {
                Destroy(bar.GetComponent<ContentSizeFitter>());
            }
            else
            {
                if (_copyPosition)
                {
                    // The new bar's own CreditsBar has already run Awake during Instantiate, so
                    // its Transform is set and the filter leaves it out; the last other bar found
                    // supplies the position.
                    var oldBar = FindObjectsOfType<CreditsBar>().LastOrDefault(x => x.Transform != bar);
                    if (oldBar != null)
                    {
                        bar.position = oldBar.Transform.position;
                    }
                }
                else
                {
                    // The placeholder's pivot was set to match the bar's, so both positions refer
                    // to the same right-middle point.
                    bar.position = rectTransform.position;
                }
            }

            Destroy(gameObject);
        }
    }
}
