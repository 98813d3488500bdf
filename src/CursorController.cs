/*
 * Shows one cursor image chosen from a set of modes that can each be switched on or off, picking
 * the highest-priority mode that is on. Awake builds one on/off flag per mode and one
 * texture-and-hotspot pair per mode. Apply and Remove flip a flag and call OnValueChanged, which
 * finds the first flag that is set. It calls Cursor.SetCursor only when that mode differs from the
 * one already shown. CursorHandler components reach this through the static Instance as the
 * pointer enters and leaves them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo
{
    public class CursorController : MonoBehaviour
    {
        [SerializeField] private Texture2D _normalCursor;
        [SerializeField] private Texture2D _loadingCursor;
        [SerializeField] private Texture2D _takeCursor;
        [SerializeField] private Texture2D _attackCursor;
        [SerializeField] private Texture2D _unavailableCursor;

        /// <summary>
        /// Set in Awake with no guard, so the last controller to wake is the one every handler
        /// talks to.
        /// </summary>
        public static CursorController Instance { get; private set; }

        private CursorMode _currentMode;
        /// <summary>
        /// Insertion order acts as priority: entries are added in reverse enum declaration order,
        /// so OnValueChanged checks the last-declared mode first.
        /// </summary>
        private Dictionary<CursorMode, bool> _appliedModes;
        private Dictionary<CursorMode, CursorData> _cursorData;

        private void Awake()
        {
            Instance = this;

            // None is left out so it can never be selected, and every other mode starts off.
            _appliedModes = Enum.GetValues(typeof(CursorMode)).Cast<CursorMode>().Where(x => x != CursorMode.None).Reverse().ToDictionary(x => x, y => false);
            // Textures and hotspots are read once here, so later changes to the serialized
            // textures do not reach the cursor.
            _cursorData = _appliedModes.Keys.ToDictionary(x => x, y => new CursorData(GetHotspot(y), GetTexture(y)));
            _appliedModes[CursorMode.Normal] = true;
            // Seeding with a mode other than Normal makes the OnValueChanged call below see a
            // difference and actually set the Normal cursor.
            _currentMode = CursorMode.Unavailable;

            OnValueChanged();
        }

        public void Apply(CursorMode mode)
        {
            if (mode == CursorMode.None)
            {
                return;
            }

            _appliedModes[mode] = true;
            OnValueChanged();
        }

        public void Remove(CursorMode mode)
        {
            // Normal stays applied, as Awake sets it, so a handler leaving in Normal mode keeps it.
            if (mode == CursorMode.None || mode == CursorMode.Normal)
            {
                return;
            }

            _appliedModes[mode] = false;
            OnValueChanged();
        }

        private void OnValueChanged()
        {
            // Remove never clears Normal, so at least one flag stays true and First always finds a
            // match.
            CursorMode mode = _appliedModes.First(x => x.Value).Key;

            // Skips redundant SetCursor calls. For example, Apply on a mode declared before one
            // that is already on changes a flag but leaves the shown cursor as it is.
            if (mode != _currentMode)
            {
                _currentMode = mode;
                CursorData data = _cursorData[_currentMode];
                Cursor.SetCursor(data.Texture, data.Hotspot, UnityEngine.CursorMode.Auto);
            }
        }

        private Texture2D GetTexture(CursorMode mode)
        {
            switch (mode)
            {
                case CursorMode.Normal:
                    return _normalCursor;
                case CursorMode.Loading:
                    return _loadingCursor;
                case CursorMode.Take:
                    return _takeCursor;
                case CursorMode.Attack:
                    return _attackCursor;
                case CursorMode.Unavailable:
                    return _unavailableCursor;
                default:
                    throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
            }
        }

        private Vector2 GetHotspot(CursorMode mode)
        {
            switch (mode)
            {
                case CursorMode.Normal:
                case CursorMode.Loading:
                case CursorMode.Take:
                case CursorMode.Unavailable:
                    // The hotspot is the pixel offset from the texture's top-left corner that acts
                    // as the click point; Attack uses a different point from the other four.
                    return new Vector2(5, 0);
                case CursorMode.Attack:
                    return new Vector2(11, 11);
                default:
                    throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
            }
        }

        private class CursorData
        {
            public CursorData(Vector2 hotspot, Texture2D texture)
            {
                Hotspot = hotspot;
                Texture = texture;
            }
            
            public Texture2D Texture { get; private set; }
            public Vector2 Hotspot { get; private set; }
        }
    }
}
