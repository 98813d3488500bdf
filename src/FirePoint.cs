/*
 * Holds one fire point's burning flag. When lit, it shows the point's image and plays the "Burn"
 * trigger, and a 2D collider entering the point lights it. The callback from Init runs only when a
 * collision lights the point, not when Init restores it as already burning.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
	public class FirePoint : MonoBehaviour
	{
		public bool IsBurning { get; private set; }

		[SerializeField]
		private Animator _animator;
		[SerializeField]
		private Image _image;

		private Action _callback;

		private void Awake()
		{
			// Awake runs before Init, while IsBurning is still false, so the image starts hidden.
			_image.enabled = IsBurning;
		}

		public void Init(bool isBurning, Action onEnter)
		{
			IsBurning = isBurning;
			_image.enabled = IsBurning;
			_callback = onEnter;
			if (IsBurning)
			{
				Play();
			}
		}

		private void Play()
		{
			_animator.SetTrigger("Burn");
			_image.enabled = true;
		}

		void OnTriggerEnter2D(Collider2D other)
		{
			if (IsBurning)
			{
				return;
			}

			IsBurning = true;
			Play();
			_callback?.Invoke();
		}
	}
}
