/*
 * Loads tutorial settings from the "Tutorials" JSON resource and shows one tutorial at a time
 * through a shared popup. A tutorial counts as passed once PlayerPrefs holds a value above zero
 * under its id; the popup writes that value when it hides. The static checks read the popup
 * through Instance, so this component must have run Awake before they are called.
 */
using System.Collections.Generic;
using System.Linq;
using AlvoRo;
using Newtonsoft.Json;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Tutorial ids, used both as keys into the loaded settings and as PlayerPrefs keys.
    /// </summary>
    public const string Tutorial1 = "tutorial_1";
    public const string Tutorial2 = "tutorial_2";
    public const string Tutorial3 = "tutorial_3";
    public const string Tutorial4_1 = "tutorial_4.1";
    public const string Tutorial4_2 = "tutorial_4.2";
    public const string Tutorial5 = "tutorial_5";
    public const string Tutorial6 = "tutorial_6";

    [SerializeField] private TutorialPopup _popup;

    private Dictionary<string, TutorialSettings> _tutorials;

    public static TutorialManager Instance { get; private set; }

    public bool InTutorial => _popup.IsBusy;

    private void Awake()
    {
        var json = Resources.Load<TextAsset>("Tutorials").text;

        _tutorials = JsonConvert
            .DeserializeObject<List<TutorialSettings>>(json)
            .ToDictionary(x => x.Id, y => y);

        Instance = this;
    }

    public void ShowTutorial(string tutorialId, RectTransform target)
    {
        // Skips tutorials already passed, and any tutorial while another is on screen.
        if (!CanShowTutorial(tutorialId))
        {
            return;
        }

        // An id missing from the JSON throws KeyNotFoundException here.
        var settings = _tutorials[tutorialId];

        _popup.Init(settings, target);
    }

    public static bool CanShowTutorial(string tutorialId)
    {
        return !IsTutorialPassed(tutorialId) && !Instance._popup.IsBusy;
    }

    public static bool IsTutorialPassed(string tutorialId)
    {
        // Ids never stored read as 0, meaning not passed.
        return PlayerPrefs.GetInt(tutorialId, 0) > 0;
    }
}
