/*
 * Helpers that move a RectTransform's pivot without moving it on screen, and copy size or
 * placement from one rect transform to another.
 */
using UnityEngine;

namespace AlvoRo
{
    public static class RectTransformExtensions
    {
        public static void SetPivot(this RectTransform rectTransform, Vector2 pivot)
        {
            if (rectTransform == null)
            {
                return;
            }

            Vector2 size = rectTransform.rect.size;
            Vector2 delta = rectTransform.pivot - pivot;
            Vector3 scale = rectTransform.localScale;
            // Offset of the pivot inside the rect scaled by size and local scale; e.g. size
            // 100×50, scale 1, pivot (0.5, 0.5) to (0, 0) gives (50, 25), and subtracting it keeps
            // the rect in place.
            Vector3 vector = new Vector3(delta.x * size.x * scale.x, delta.y * size.y * scale.y);

            rectTransform.pivot = pivot;
            rectTransform.localPosition = rectTransform.localPosition - vector;
        }

        public static void SetPivot(this RectTransform rectTransform)
        {
            rectTransform.SetPivot(Vector2.one / 2f);
        }

        public static void CopySizeFrom(this RectTransform target, RectTransform from)
        {
            target.sizeDelta = from.sizeDelta;
        }

        public static void CopySizeFrom(this Component target, Component from)
        {
            target.GetComponent<RectTransform>().CopySizeFrom(from.GetComponent<RectTransform>());
        }

        public static void CopySizeAndPositionFrom(this RectTransform target, RectTransform from)
        {
            // Collapsing the anchors to one point makes sizeDelta equal the rect's size, so the
            // source's actual size carries over whatever its anchors are.
            target.anchorMin = target.anchorMax = Vector2.one / 2f;
            target.pivot = from.pivot;
            target.sizeDelta = from.rect.size;
            target.position = from.position;
        }
    }
}
