/*
 * Base for UI bars that follow a model of type T and set their width to a fraction of a maximum
 * width. Subclasses supply the maximum width and the model event subscriptions; SetModel swaps
 * models by unsubscribing, assigning and subscribing in that order. A ratio set before the width
 * is known is stored and applied once Start has read the width.
 */
using System.Collections;
using UnityEngine;

namespace AlvoRo
{
    public abstract class BaseBar<T> : MonoBehaviour
    {
        protected T Model { get; private set; }

        protected RectTransform Transform { get; private set; }

        /// <summary>
        /// Stays -1 until Start reads it; SetRatio changes no size while it is not positive.
        /// </summary>
        private float _maxWidth = -1f;
        /// <summary>
        /// -1 means no ratio has been set yet; Start only reapplies values of 0 or more.
        /// </summary>
        protected float Ratio = -1f;

        protected virtual void Awake()
        {
            Transform = GetComponent<RectTransform>();
        }

        protected IEnumerator Start()
        {
            // Waits one frame before reading the maximum width.
            yield return null;
            _maxWidth = GetMaxWidth();

            if (Ratio >= 0f)
            {
                SetRatio(Ratio);
            }
        }

        protected abstract float GetMaxWidth();

        protected virtual void OnDisable()
        {
            Unsubscribe();
        }

        protected abstract void Subscribe();

        protected abstract void Unsubscribe();

        protected virtual void SetRatio(float ratio)
        {
            Ratio = ratio;

            if (_maxWidth > 0f)
            {
                // For example, a ratio of 0.25 with a maximum width of 200 gives a width of 50.
                Transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ratio * _maxWidth);
            }
        }

        public virtual void SetModel(T model)
        {
            Unsubscribe();
            Model = model;
            Subscribe();
        }
    }
}
