/*
 * Sets the CanvasScaler's scale factor to the largest whole multiple of the reference resolution
 * that fits the screen on both axes. Awake applies it once. Start then polls the screen size every
 * half second of real time and recomputes the factor when the size changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace AlvoRo
{
	[RequireComponent(typeof(CanvasScaler))]
	public class CustomCanvasScaler : MonoBehaviour
	{
		private CanvasScaler _canvasScaler;
	
		[SerializeField]
		private int _referenceWidth = 640;
		[SerializeField]
		private int _referenceHeight = 360;
		
		/// <summary>
		/// Each Awake overwrites this, so the instance that woke last is the one returned.
		/// </summary>
		public static CustomCanvasScaler Instance { get; private set; }

		public int ReferenceWidth
		{
			get { return _referenceWidth; }
		}

		public int ReferenceHeight
		{
			get { return _referenceHeight; }
		}

		public float ScaleFactor
		{
			get { return _canvasScaler.scaleFactor; }
		}

		private void Awake ()
		{
		    Instance = this;
			_canvasScaler = GetComponent<CanvasScaler>();
			UpdateScaleFactor();
		}

		private void UpdateScaleFactor ()
		{
			var trueScreenWidth = Screen.width;
			var trueScreenHeight = Screen.height;

			// This is integer division, so results truncate. For example, 1920x1080 over 640x360
			// gives 3 and 3, so the factor is 3, and 1366x768 gives 2 and 2, so the factor is 2.
			var scaleFactorX = trueScreenWidth / _referenceWidth;
			var scaleFactorY = trueScreenHeight / _referenceHeight;

			var resultScaleFactor = Mathf.Min(scaleFactorY, scaleFactorX);
	    
			_canvasScaler.scaleFactor = resultScaleFactor;
		}

		private IEnumerator Start ()
		{
			var width = Screen.width;
			var height = Screen.height;

			while (true)
			{
				// Realtime waiting keeps the polling going while Time.timeScale is zero.
				yield return new WaitForSecondsRealtime(0.5f);

				if (width != Screen.width || height != Screen.height)
				{
					UpdateScaleFactor();
					width = Screen.width;
					height = Screen.height;
				}
			}
		}
	}
}
