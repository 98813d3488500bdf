/*
 * Makes an image pulse by fading alpha from 1 to 0 and back each second, endlessly, until
 * destroyed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
	public class FxRoomLight : MonoBehaviour
	{
		[SerializeField] public Image roomLight;

		private void Start()
		{
			roomLight.color = Color.white;
			roomLight.DOFade(0, 1).SetLoops(-1, LoopType.Yoyo);
		}

		private void OnDestroy()
		{
			DOTween.Kill(roomLight, false);
		}
	}
}
