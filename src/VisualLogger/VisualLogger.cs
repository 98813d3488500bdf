/*
 * Passes the message unchanged to Unity's Debug.Log.
 */
using UnityEngine;

namespace AlvoRo.VisualLogger.Runtime
{
    public static class VisualLogger
    {
        public static void Debug1(string message) => Debug.Log(message);
    }
}
