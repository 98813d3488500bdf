/*
 * Turns Unity key codes into short display labels: arrow keys become their direction word, the
 * left and right mouse buttons become LMB and RMB, and any other key falls back to its enum name.
 */
using UnityEngine;

namespace AlvoRo
{
    public static class KeyCodeExtension
    {
        public static string GetName(this KeyCode input)
        {
            switch (input)
            {
                case KeyCode.UpArrow:
                    return "Up";
                case KeyCode.DownArrow:
                    return "Down";
                case KeyCode.LeftArrow:
                    return "Left";
                case KeyCode.RightArrow:
                    return "Right";
                case KeyCode.Mouse0:
                    return "LMB";
                case KeyCode.Mouse1:
                    return "RMB";
                default:
                    return input.ToString();
            }
        }
    }
}
