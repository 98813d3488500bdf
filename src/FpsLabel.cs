/*
 * Shows the time scale and the measured frame rate, recomputed every half second of unscaled time,
 * only in development builds.
 */
using TMPro;
using UnityEngine;

namespace AlvoRo
{
public class FpsLabel : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI fpsTextLabel;

    private const float Frequency = 0.5f;
    private float _lastCountTime;
    private int _frames;
    private float _currentFps = 60;

    private void Awake()
    {
	    gameObject.SetActive(BuildConfiguration.IsDevelopment);
    }

    private void Start()
    {
        _lastCountTime = Time.unscaledTime;
        _frames = Time.frameCount;
    }

    private void Update()
    {
        if (Time.unscaledTime > _lastCountTime + Frequency)
        {
            // Frames since the last sample over elapsed unscaled seconds; 31 frames over 0.52 s
            // gives about 59.6.
            _currentFps = (Time.frameCount - _frames) / (Time.unscaledTime - _lastCountTime);

            fpsTextLabel.text = $"{Time.timeScale:F2}x {_currentFps:F1}";
            // Green at 30 or more, yellow above 10, red at 10 or below.
            fpsTextLabel.color = _currentFps >= 30 ? Color.green :
                _currentFps > 10 ? Color.yellow : Color.red;

            _lastCountTime = Time.unscaledTime;
            _frames = Time.frameCount;
        }
    }
}
}
