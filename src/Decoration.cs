/*
 * Restores and saves the burning state of all FirePoint children. The state is stored as a JSON
 * array of bools in PlayerProgressManager under the id given to Init. Init must run before Start,
 * because Load reads _id. Every fire point gets Save as its callback, so each newly lit point
 * rewrites the whole array. When all points burn, one to three BurningMen spawn at random fire
 * points.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace AlvoRo
{
	public class Decoration : MonoBehaviour
	{
		private FirePoint[] _firePoints;

		private string _id;

		public void Init(string id, bool isEnabled)
		{
			_id = id;
			// This can only switch the object off, never on. An object deactivated here does not
			// run Start, and so does not load, until it is activated again.
			gameObject.SetActive(gameObject.activeSelf && isEnabled);
		}

		private void Start()
		{
			_firePoints = GetComponentsInChildren<FirePoint>(true);
			Load();
		}

		private void Save()
		{
			if (_firePoints != null)
			{
				// A FirePoint calls back only when it first ignites. This spawn therefore happens
				// on the save that lights the last unlit point, and not again after that.
				if (_firePoints.All(x => x.IsBurning))
				{
					ShowBurningMan();
				}

				var json = JsonConvert.SerializeObject(_firePoints.Select(x => x.IsBurning).ToArray());

				PlayerProgressManager.Instance.SetDecoration(_id, json);
			}
		}

		private void Load()
		{
			if (_firePoints != null)
			{
				var json = PlayerProgressManager.Instance.GetDecoration(_id);
				if (!string.IsNullOrEmpty(json))
				{
					var isBurnings = JsonConvert.DeserializeObject<bool[]>(json);
					// The loop stops at the shorter array. Fire points beyond the saved length get
					// no Init call and no Save callback.
					for (var i = 0; i < _firePoints.Length && i < isBurnings.Length; i++)
					{
						_firePoints[i].Init(isBurnings[i], Save);
					}
				}
				else
				{
					foreach (var firePoint in _firePoints)
					{
						firePoint.Init(false, Save);
					}
				}
			}
		}

		private void ShowBurningMan()
		{
			var burningmanPrefab = Resources.Load<BurningMan>("Prefabs/BurningMan");

			// The integer Random.Range excludes 4, so one to three figures appear.
			var burningmanCount = UnityEngine.Random.Range(1, 4);
			var parent = ScreenManager.Instance.GetScreen<WorldMapScreen>().Backgrounds;
			for (var i = 0; i < burningmanCount; i++)
			{
				Instantiate(burningmanPrefab, _firePoints.GetRandomElement().transform.position, Quaternion.identity, parent);
			}
		}
	}
}
