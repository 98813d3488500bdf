/*
 * Holds the game's version text, which gets a dev suffix in debug builds, as the host's
 * --development flag sets.
 */
using UnityEngine;

namespace AlvoRo
{
    public static class BuildConfiguration
    {
        public static GameVersion Version { get; } = new GameVersion(1, 0, 35, 0);

        public static string VersionText => IsDevelopment ? $"{Version} dev" : Version.ToString();

        public static bool IsDevelopment => Debug.isDebugBuild;
    }
}
