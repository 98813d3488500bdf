/*
 * Lets the player step through screen resolutions and a windowed toggle, then apply them. Awake
 * builds a sorted list with no duplicate sizes and selects the current window size. The arrows
 * move the selection through that list, and Apply calls Screen.SetResolution. Every selection
 * change refreshes the label and button states by comparing the selection with the live screen.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class ResolutionPanel : MonoBehaviour
    {
	    /// <summary>
	    /// Treats two resolutions as equal when width and height match, ignoring refresh rate. The
	    /// hash mixes the same two fields, so it agrees with Equals.
	    /// </summary>
	    private class ResolutionComparer : IEqualityComparer<Resolution>
	    {
		    private static ResolutionComparer _instance;
		    public static ResolutionComparer Instance
		    {
			    get { return _instance ?? (_instance = new ResolutionComparer()); }
		    }

		    public bool Equals(Resolution x, Resolution y)
		    {
			    return x.width == y.width &&
			           x.height == y.height;
		    }

		    public int GetHashCode(Resolution obj)
		    {
			    return obj.width * 131337 + obj.height;
		    }
	    }

        [SerializeField] private TextMeshProUGUI _resolutionText;
        [SerializeField] private Toggle _windowedToggle;
        [SerializeField] private Button _left;
        [SerializeField] private Button _right;  
        [SerializeField] private Button _apply;

        private List<Resolution> _availableResolutions;
        private Resolution _selectedResolution;

	    /// <summary>
	    /// Adds whole multiples of the canvas reference size that fit within the largest reported
	    /// mode. With a 640x360 reference and a largest mode of 1920x1080, both multipliers are 3,
	    /// giving 640x360, 1280x720 and 1920x1080.
	    /// </summary>
	    private List<Resolution> GetManualResolutions()
	    {
		    var screenResolutions = Screen.resolutions;
		    var resolutionList = new List<Resolution>();

		    var widthMult = screenResolutions.Max(x => x.width)/CustomCanvasScaler.Instance.ReferenceWidth;
			var heightMult = screenResolutions.Max(x => x.height)/CustomCanvasScaler.Instance.ReferenceHeight;
			
		    var upscale = Mathf.Min(widthMult, heightMult);

			for (int i = 1; i <= upscale; i++)
			{
				resolutionList.Add(new Resolution
				{
					width = CustomCanvasScaler.Instance.ReferenceWidth*i, 
					height = CustomCanvasScaler.Instance.ReferenceHeight*i
				});
			}

		    return resolutionList;
	    }

	    void Awake()
	    {
		    // Modes smaller than 640x360 are dropped, then the current window size and the scaled
		    // reference sizes are added. Distinct keeps the first entry of each size, so a
		    // reported mode wins over an added copy.
		    _availableResolutions =
			    Screen.resolutions.Where(x => ((x.width >= 640) && (x.height >= 360)))
				    .Concat(new[] {CurrentResolution})
				    .Concat(GetManualResolutions())
				    .Distinct(ResolutionComparer.Instance)
				    .OrderBy(x => x.width)
				    .ThenBy(x => x.height)
				    .ThenBy(x => x.refreshRate)
				    .ToList();

		    SwitchToResolution(CurrentResolution, Screen.fullScreen);
            ApplyResolution();

            _windowedToggle.onValueChanged.AddListener(OnToggleChanged);

            _left.onClick.AddListener(PrevResolution);
            _right.onClick.AddListener(NextResolution);
            _apply.onClick.AddListener(ApplyResolution);
        }

        private void ApplyResolution()
        {
            Screen.SetResolution(_selectedResolution.width, _selectedResolution.height, !_windowedToggle.isOn);
            // The new size is not in place as soon as SetResolution returns, so the buttons are
            // refreshed again half a second later.
            StartCoroutine(DelayedUpdate());
        }

        private System.Collections.IEnumerator DelayedUpdate()
        {
            UpdateButtons();
            yield return new WaitForSeconds(0.5f);
            UpdateButtons();
        }

        void SwitchToResolution(Resolution resolution, bool fullscreen)
        {
            _selectedResolution = resolution;

            _windowedToggle.isOn = !fullscreen;
            UpdateButtons();
        }

        bool CanMoveRight()
        {
            return (CurrentIndex < (_availableResolutions.Count - 1));
        }

        bool CanMoveLeft()
        {
            return (CurrentIndex > 0);
        }

        void NextResolution()
        {
            SwitchToResolution(_availableResolutions[CurrentIndex + 1], !(_windowedToggle.isOn));
        }

        void PrevResolution()
        {
            SwitchToResolution(_availableResolutions[CurrentIndex - 1], !(_windowedToggle.isOn));
        }

        void OnToggleChanged(bool newValue)
        {
            SwitchToResolution(_selectedResolution, !(_windowedToggle.isOn));
        }

        void UpdateButtons()
        {
            _left.interactable = CanMoveLeft();
            _right.interactable = CanMoveRight();

            _resolutionText.text = _selectedResolution.width + "x" + _selectedResolution.height;

            // Apply is usable when the selected size differs from the window, or when the chosen
            // windowed mode differs from the current one. For example, a fullscreen screen with
            // Windowed checked enables Apply.
            _apply.interactable = !(ResolutionComparer.Instance.Equals(_selectedResolution, CurrentResolution)) ||
                                  Screen.fullScreen == _windowedToggle.isOn;
        }

        Resolution CurrentResolution
        {
            get
            {
                var res = new Resolution();
                res.width = Screen.width;
                res.height = Screen.height;
                return res;
            }
        }

        int CurrentIndex
        {
            // Returns -1 when the selection is not in the list; then Left is disabled and Right
            // moves to the first entry.
            get { return _availableResolutions.FindIndex(x => ResolutionComparer.Instance.Equals(x, _selectedResolution)); }
        }
    }
}
