/*
 * Pools floating effect labels under this object and exposes them through a static Instance set on
 * wake. Each show method takes a label that is not running, or instantiates a new one when every
 * pooled label is busy, so the pools only grow. ShowHeal without a position places the heal label
 * at the first active merc icon found in the scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo
{	
	public class FxLabelManager : MonoBehaviour
	{
		[SerializeField] private FxLabel _labelPrefab;
		[SerializeField] private FxHealLabel _healLabelPrefab;

		private readonly List<FxLabel> _labels = new List<FxLabel>();
		private readonly List<FxHealLabel> _healLabels = new List<FxHealLabel>();
		private Transform _transform;

		public static FxLabelManager Instance { get; private set; }

		private void Awake()
		{
			_transform = GetComponent<Transform>();
			Instance = this;
		}

		private void OnDestroy()
		{
			// Callers see null rather than a destroyed manager.
			Instance = null;
		}

		public void ShowCrit()
		{
			var freeLabel = GetFreeLabel();
			if (freeLabel != null)
			{
				freeLabel.ShowLabel(FxLabel.LabelType.Crit, 0.5f);
			}
		}

		public void ShowMiss()
		{
			var freeLabel = GetFreeLabel();
			if (freeLabel != null)
			{
				freeLabel.ShowLabel(FxLabel.LabelType.Miss, 0.5f);
			}
		}

		public void ShowHeal()
		{
			// Searches the whole scene on each call; with no active icon nothing is shown.
			var icon = FindObjectsOfType<IngameMercIcon>().FirstOrDefault(x => x.gameObject.activeInHierarchy);
			if (icon == null)
			{
				return;
			}
			
			var rectTransform = icon.GetComponent<RectTransform>();
			rectTransform.SetPivot();
			ShowHeal(rectTransform.position);
		}

		public void ShowHeal(Vector3 pos)
		{
			var freeLabel = GetFreeHealLabel();
			if (freeLabel != null)
			{
				freeLabel.Show(pos);
			}
		}

		public void ShowSkillRepeat(Vector3 position)
		{
			var freeLabel = GetFreeLabel();
			if (freeLabel != null)
			{
				// Reuses the Crit label type at a given position, passing 1.5 where crit and miss
				// pass 0.5.
				freeLabel.ShowLabel(FxLabel.LabelType.Crit, position, 1.5f);
			}
		}
		
		private FxLabel GetFreeLabel()
		{
			var freeLabel = _labels.FirstOrDefault(x => !x.IsRunning);
			if (freeLabel == null)
			{
				freeLabel = Instantiate(_labelPrefab);
				var labelTransform = freeLabel.GetComponent<Transform>();
				// SetParent keeps world scale by default, changing the local scale, so it is reset
				// to one afterwards.
				labelTransform.SetParent(_transform);
				labelTransform.localScale = Vector3.one;

				_labels.Add(freeLabel);
			}

			return freeLabel;
		}

		private FxHealLabel GetFreeHealLabel()
		{
			var freeLabel = _healLabels.FirstOrDefault(x => !x.IsRunning);
			if (freeLabel == null)
			{
				freeLabel = Instantiate(_healLabelPrefab);
				var labelTransform = freeLabel.GetComponent<Transform>();
				labelTransform.SetParent(_transform);
				labelTransform.localScale = Vector3.one;

				_healLabels.Add(freeLabel);
			}

			return freeLabel;
		}
	}
}
