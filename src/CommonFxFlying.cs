/*
 * Gives a pooled UI effect a flight from a source to a destination after a delay. Subclasses
 * supply the flight and finish animation in ProcessFlying. One of the Init overloads must run
 * before Play, because Play's coroutine reads Delay and Destination. Play waits for the delay,
 * runs the subclass animation and calls the caller's callback. It then clears IsUsing, which
 * raises Done, and deactivates the object so a pool can reuse it.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace AlvoRo
{
	public abstract class CommonFxFlying : MonoBehaviour
	{
		private Vector3 Destination { get; set; }
		private Vector3 Source { get; set; }
		private Vector3 Middle { get; set; }
		private float Delay { get; set; }

		protected RectTransform Transform;

		public event Action Done = delegate { };

		private bool _isUsing = false;

		public bool IsUsing
		{
			get { return _isUsing; }
			// Done is raised only on a change from true to false. The equality guard makes
			// repeated false assignments a no-op, so Done fires once per use.
			protected set
			{
				if (_isUsing == value)
					return;

				_isUsing = value;
				if (!value)
				{
					Done();
				}
			}
		}

		private void Awake()
		{
			Transform = GetComponent<RectTransform>();
		}

		protected void Init(Vector3 from, float delay = 0f)
		{
			Delay = delay;

			// This marks the object busy before it flies, so a pool looking for an idle instance
			// skips it until the flight ends.
			IsUsing = true;
			// The scale is reset here because subclass finish animations leave it changed, for
			// example at half size or shrunk, from the previous use.
			transform.localScale = new Vector3(1f, 1f, 1f);
			transform.position = from;
			Source = from;

			var randomWidth = UnityEngine.Random.Range(Source.x, Destination.x);
			var randomHeight = UnityEngine.Random.Range(Source.y, Destination.y);
			Middle = new Vector3(randomWidth, randomHeight, Source.z);
		}

		/// <summary>
		/// Destination is assigned after the shared Init. ProcessFlying(float) flies to it, so this
		/// overload, or the three-point one, must be used before Play when the effect travels.
		/// </summary>
		public void Init(Vector3 from, Vector3 to, float delay = 0f)
		{
			Init(from, delay);
			Destination = to;
		}

		protected void Init(Vector3 from, Vector3 to, Vector3 middle, float delay = 0f)
		{
			Init(from, to, delay);
			Middle = middle;
		}

		public void Play(Action onComplete = null)
		{
			StartCoroutine(DelayCoroutine(onComplete));
		}

		private IEnumerator DelayCoroutine(Action onComplete)
		{
			yield return new WaitForSeconds(Delay);

			// The subclass animation runs to completion before the callback. The callback
			// therefore fires on arrival, not at launch.
			yield return ProcessFlying();

			if (onComplete != null)
			{
				onComplete();
			}

			// The object is still active while Done listeners run. Deactivating it afterwards also
			// stops any coroutines still running on it.
			IsUsing = false;
			gameObject.SetActive(false);
		}

		protected abstract IEnumerator ProcessFlying();

		protected IEnumerator ProcessFlying(float flyingTime)
		{
			yield return transform.DOFly(Destination, flyingTime, false).WaitForCompletion();
			// After the tween completes, the position is set exactly to the target so the finish
			// animation starts from the destination.
			transform.position = Destination;
		}
	}
}
