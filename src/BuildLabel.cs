/*
 * Shows the build version text, and only in development builds; otherwise the label deactivates
 * itself on wake.
 */
using TMPro;
using UnityEngine;

namespace AlvoRo
{
	public class BuildLabel : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI _buildText;

		private void Awake()
		{
			gameObject.SetActive(BuildConfiguration.IsDevelopment);
			_buildText.text = BuildConfiguration.VersionText;
		}
	}
}
