/*
 * Spawns one-shot particle effects from prefabs and removes them later: blood and box effects
 * after five seconds, heal effects after two. Heal effects are counted while alive;
 * IsHealingAnimationActive reports a nonzero count, and AnimationsEnded fires when the count falls
 * back to zero.
 */
using System;
using System.Collections;
using UnityEngine;

namespace AlvoRo
{
	public class ParticleManager : MonoBehaviour
	{
		[SerializeField] private ParticleSystem _bloodParticleSystem;
		[SerializeField] private ParticleSystem _boxParticleSystem;
		[SerializeField] private ParticleSystem _healParticleSystem;
		
		/// <summary>
		/// Starts with an empty delegate so it can be invoked without a null check.
		/// </summary>
		public event Action AnimationsEnded = () => { }; 
		
		private RectTransform _transform;
		private int _healingParticles;

		public static ParticleManager Instance { get; private set; }

		public bool IsHealingAnimationActive => _healingParticles > 0;

		private void Awake()
		{
			Instance = this;
			_transform = GetComponent<RectTransform>();
		}

		public void SpawnBloodParticles(Transform target, bool targetAsParent = false)
		{
			Spawn(target, _bloodParticleSystem, targetAsParent);
		}

		public void SpawnBoxParticles(Transform target, bool targetAsParent = false)
		{
			Spawn(target, _boxParticleSystem, targetAsParent);
		}

		public void SpawnHealParticles(RectTransform target)
		{
			var part = Instantiate(_healParticleSystem, target, false);
			var partTransform = part.GetComponent<RectTransform>();
			// Centred on the target's rect, 5 units lower.
			partTransform.localPosition = target.rect.center + Vector2.down * 5;

			var size = target.rect.size;
			var shape = part.shape;
			// The emitter box takes the target's width as x and its height as z, with depth 1.
			shape.box = new Vector3(size.x, 1, size.y);

			var emission = part.emission;
			// Rate grows with the square root of area: a 100 by 16 rect gives 40.
			emission.rateOverTimeMultiplier = Mathf.Sqrt(size.x * size.y);

			part.Clear();
			part.Play();
			
			_healingParticles++;

			StartCoroutine(DelayedHealingDestroy(part.gameObject, 2));
		}

		private IEnumerator DelayedHealingDestroy(GameObject target, float time)
		{
			yield return new WaitForSeconds(time);

			// The effect may already be gone with its parent, yet the counter still drops so the
			// event can fire.
			if (target != null)
			{
				Destroy(target);
			}
			_healingParticles--;
			
			if (_healingParticles == 0)
			{
				AnimationsEnded();
			}
		}
		
		private void Spawn(Transform target, ParticleSystem particlePrefab, bool targetAsParent)
		{
			// With targetAsParent the effect follows the target; otherwise it sits under this
			// manager at the target's current world position.
			var part = Instantiate(particlePrefab, targetAsParent 
				? target : _transform, false);
			part.GetComponent<Transform>().position = target.position;
			part.Clear();
			part.Play();

			Destroy(part.gameObject, 5);
		}
	}
}
