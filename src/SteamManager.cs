using Steamworks;
using UnityEngine;

/// <summary>
/// Starts the Steam API and runs its callbacks each frame. It lives on the root named
/// "SteamManager", which a restart keeps.
/// </summary>
[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
    private static SteamManager _instance;

    public static bool Initialized => _instance != null && _instance._initialized;

    private bool _initialized;

    private void Awake()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
        DontDestroyOnLoad(gameObject);
        _initialized = SteamAPI.Init();
        if (!_initialized)
        {
            Debug.LogError("[Steamworks.NET] SteamAPI.Init() failed.");
        }
    }

    private void Update()
    {
        if (_initialized)
        {
            SteamAPI.RunCallbacks();
        }
    }

    private void OnDestroy()
    {
        if (_instance != this)
        {
            return;
        }

        _instance = null;
        if (_initialized)
        {
            SteamAPI.Shutdown();
        }
    }
}
