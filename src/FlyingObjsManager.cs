/*
 * Spawns pooled flying effects for credits, items and damage text. It picks their targets from
 * whichever matching UI element is active in the scene. Instances are created on demand under this
 * object and reused once idle. Each new instance reports its Done event to Check, which raises
 * AnimationsEnded once no effect of any kind is still flying.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Object = UnityEngine.Object;

namespace AlvoRo
{
	public class FlyingObjsManager : MonoBehaviour
	{
		[SerializeField]
		private FxFlyingCredits _flyingCreditsPrefab;
		[SerializeField]
		private FxFlyingItem _flyingItemPrefab;
		[SerializeField]
		private FxFlyingText _flyingTextPrefab;

		public event Action AnimationsEnded = delegate { };

		private Transform _transform;

		/// <summary>
		/// Pools only grow. Every instance ever created stays in its list and is handed out again
		/// whenever its IsUsing is false.
		/// </summary>
		private readonly List<FxFlyingCredits> _flyingCredits = new List<FxFlyingCredits>();
		private readonly List<FxFlyingItem> _flyingItems = new List<FxFlyingItem>();
		private readonly List<FxFlyingText> _flyingText = new List<FxFlyingText>();

		public static FlyingObjsManager Instance { get; private set;}

		public bool IsBusy
		{
			get
			{
				return _flyingCredits.Any(x => x.IsUsing) ||
						_flyingItems.Any(x => x.IsUsing) ||
						_flyingText.Any(x => x.IsUsing);
			}
		}
	
		private void Awake()
		{
			_transform = GetComponent<Transform>();
			Instance = this;
		}

		/// <summary>
		/// Done is raised after the finishing object has cleared IsUsing, so that object already
		/// counts as idle here.
		/// </summary>
		private void Check()
		{
			if (!IsBusy)
			{
				AnimationsEnded();
			}
		}

		/// <summary>
		/// Each particle is delayed 0.03 s more than the previous one. For example, three particles
		/// start at 0, 0.03 and 0.06 s. Each particle receives the same onComplete, so the callback
		/// runs once per particle.
		/// </summary>
		private void SpawnItem(Vector3 from, IngameItem item, Vector3 to, int particles = 1, Action onComplete = null)  
		{
			for (int i = 0; i < particles; i++)
			{
				var spawnedItem = this.GetObj(_flyingItemPrefab, _flyingItems);
				spawnedItem.gameObject.SetActive(true);
				spawnedItem.Init(from, to, item, i*0.03f);
				spawnedItem.Play(onComplete);
			}	
		}

		private void SpawnItem (Vector3 from, IngameItem item, int particles = 1)
		{
			// First throws when no BackpackIcon is active, so one must be active when an item is
			// spawned.
			var backpackIcon = FindObjectsOfType<BackpackIcon>().First(x => x.gameObject.activeInHierarchy);
			var to = backpackIcon.Center.position;

			backpackIcon.Show(1.5f);

			SpawnItem(from, item, to, particles);
		}

		public void SpawnText(Vector3 from, int value, bool isCrit, bool isMiss)
		{
			var spawnedText = this.GetObj(_flyingTextPrefab, _flyingText);
			spawnedText.gameObject.SetActive(true);

			spawnedText.Init(from, value, isCrit, isMiss);
			spawnedText.Play();
		}

		/// <summary>
		/// All icons share the same start point, target and zero delay. Their spread comes from the
		/// random flight time in the credits effect.
		/// </summary>
		public void SpawnCredits(Vector3 from, int creditIcons = 3)
		{
			var to = FindObjectsOfType<CreditsBar>().First(x => x.gameObject.activeInHierarchy).CreditsTransform.position;

			for (int i = 0; i < creditIcons; i++)
			{
				var spawnedCredit = this.GetObj(_flyingCreditsPrefab, _flyingCredits);

				spawnedCredit.gameObject.SetActive(true);
				spawnedCredit.Init(from, to);
				spawnedCredit.Play();
			}
		}

		public void Spawn(IngameItem item, Vector3 from)
		{
			// Credits always fly to the active credits bar with the default three icons. Every
			// other kind flies to the backpack as a single particle.
			if (item.Kind == ItemKind.Credits)
			{
				SpawnCredits(from);
			}
			else
			{
				SpawnItem(from, item);
			}
		}

		public void SpawnAntidote(Vector3 from, int particles = 1)
		{
			var item = SingletonSettings<Items>.Instance[ItemType.AntidoteSmall];
			var to = HeartPanel.Instance.HealZone;
			// The heal particles appear at the heal zone when each particle arrives, not when it
			// is launched.
			var onComplete = new Action(() =>
			{
				ParticleManager.Instance.SpawnHealParticles(to);
			});

			SpawnItem(from, item, to.position, particles, onComplete);
		}

		public void SpawnCurrentAmmo(IngameItem item, Vector3 from)
		{
			var weaponPanel = FindObjectsOfType<WeaponPanel>().FirstOrDefault(x => x.gameObject.activeInHierarchy);
			var arsenalButton = FindObjectsOfType<ArsenalButton>().FirstOrDefault(x => x.gameObject.activeInHierarchy);
			// When there is no active WeaponPanel, the target comes from the arsenal button, so one
			// of the two must be active.
			var to = weaponPanel != null ? weaponPanel.AmmoIconTransform : arsenalButton.AmmoIconTransform;

			to.SetPivot(Vector2.one / 2f);
			SpawnItem(from, item, to.position, item.GetParticles());
		}

		/// <summary>
		/// IsFree is passed as a method group to FirstOrDefault to find an idle instance of any
		/// flying type.
		/// </summary>
		private static bool IsFree<T>(T x) where T : CommonFxFlying
		{
			return !x.IsUsing;
		}

		/// <summary>
		/// A free pooled object, or a new copy of the prefab here, whose end is checked for the
		/// last running animation. The caller activates it.
		/// </summary>
		private T GetObj<T>(T prefab, List<T> pool) where T : CommonFxFlying
		{
			T free = pool.FirstOrDefault(IsFree);
			if (free != null)
			{
				return free;
			}

			T created = Instantiate(prefab, _transform, false);
			// The subscription is made only once, when the instance is created, so reusing it
			// never adds a duplicate Check handler.
			created.Done += Check;
			pool.Add(created);
			return created;
		}
	}
}
