/*
 * Turns the shell former's canvases into numbered map objects, links them through junctions and
 * tracks which ones have been opened. Init must supply the ShellFormer before Split runs. Split
 * then takes three steps in order. It scans the preset canvas and registers each preset whose area
 * still holds its type code, adding inner rooms for settings with parts. It paints every object's
 * id over its footprint on a private canvas. It reads that canvas around each junction to fill the
 * objects' ObjectsForOpenning lists. Events report the objects and rooms once each step finishes.
 * Open and OpenNearby later walk those lists, recording progress in the state keeper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo {
    public class DetailSplitter {

        /// <summary>
        /// Open checks this keeper before marking a room, which is what stops the opening cascade
        /// from revisiting rooms.
        /// </summary>
        public readonly DetailStateKeeper stateKeeper;

        /// <summary>
        /// Each event starts with an empty delegate, so it can be raised without a null check.
        /// </summary>
        public event Action<Explorable> OnMapObjectCreated = delegate { };
        public event Action<int, ExplorableType, int> OnRoomCreated = delegate { };
        public event Action OnAllMapObjectsCreated = delegate { };
        public event Action OnAllRoomsCreated = delegate { };

        private ShellFormer _former;
        /// <summary>
        /// Holds the object ids painted over their footprints; a cell left at 0 matches no object,
        /// because ids start at 100.
        /// </summary>
        private readonly int[,] _canvas;
        private int _idCounter;

        private readonly List<Explorable> _objects;
        private readonly Dictionary<ExplorableType, ExplorableSettings> _explorableSettings;

        public DetailSplitter() {
            stateKeeper = new DetailStateKeeper();
            _idCounter = 100;
            _canvas = new int[ShellFormer.CanvasWidth, ShellFormer.CanvasHeight];
            _objects = new List<Explorable>();

            // Loads every ExplorableSettings asset under Resources/ExplorableSettings and keys it
            // by Type. Two assets with the same Type make ToDictionary throw. A registered type
            // with no asset makes the dictionary lookup in RegisterObjects throw.
            var settings = Resources.LoadAll<ExplorableSettings>("ExplorableSettings/");
            _explorableSettings = settings.ToDictionary(x => x.Type, y => y);
        }

        public void Init(ShellFormer former) {
            _former = former;
        }

        /// <summary>
        /// The order matters: contacts are read from the id canvas, and that canvas is painted only
        /// from the objects that were registered first.
        /// </summary>
        public void Split() {
            RegisterObjects();
            PrepareTempCanvasToChildCheck();
            CheckObjectContacts();
        }

        public static void PrintMap(int[,] canvas, int modifier = 0) {
        }

        /// <summary>
        /// The room is marked explored before the recursion, so a loop of linked corridors stops
        /// once it reaches an id it has already explored. Only corridors and MegaHall pass the
        /// opening on to their linked objects; any other room opens alone.
        /// </summary>
        public void Open(int id) {
            if (stateKeeper.IsRoomExplored(id)) {
                return;
            }

            var room = GetObject(id);
            stateKeeper.ExploreRoom(id);

            if (room.Type.IsCorridor() || room.Type == ExplorableType.MegaHall) {
                OpenNearby(room.Id);
            }
        }

        public void OpenNearby(int id) {
            var obj = GetObject(id);
            foreach (var o in obj.ObjectsForOpenning) {
                Open(o.Id);
            }
        }

        /// <summary>
        /// Gives the Euclidean distance between the two objects' anchor points (X, Y), not between
        /// their centres.
        /// </summary>
        public float GetDistanceBetweenRooms(int firstRoomId, int secondRoomId) {
            var first = GetObject(firstRoomId);
            var second = GetObject(secondRoomId);
            return Vector2.Distance(new Vector2(first.X, first.Y), new Vector2(second.X, second.Y));
        }

        public float GetDistanceBetweenRooms(Explorable firstRoom, int secondRoomId) {
            var second = GetObject(secondRoomId);
            return Vector2.Distance(new Vector2(firstRoom.X, firstRoom.Y), new Vector2(second.X, second.Y));
        }

        private void RegisterObjects() {
            // Scans cells 2 through 997 on both axes of the preset canvas; a non-null entry marks
            // a preset's anchor cell.
            for (var i = 2; i < 998; i++) {
                for (var j = 2; j < 998; j++) {
                    var preset = _former.PresetCanvas[i, j];

                    if (preset == null) {
                        continue;
                    }

                    var width = preset.InnerWidth;
                    var height = preset.InnerHeight;
                    var type = preset.Type;

                    // The spot is rejected unless the preset's whole inner rectangle still holds
                    // this type's code.
                    if (!CanApply(type, i, j, width, height)) {
                        continue;
                    }

                    var settings = _explorableSettings[type];
                    // Ids are handed out as 100, 101, … in scan order. The raw cell becomes the
                    // anchor, and Explorable adds the settings' local offset to it.
                    var room = new Explorable(_idCounter++, type, settings, i, j);
                    _objects.Add(room);

                    if (settings.Parts.Count > 0) {
                        CreateInnerRooms(room, i, j);
                    }
                }
            }
            // Listeners hear about objects only after the whole scan, so every object, inner rooms
            // included, already exists when OnMapObjectCreated fires.
            foreach (var obj in _objects) {
                OnMapObjectCreated(obj);
            }
            OnAllMapObjectsCreated();
        }

        private void PrepareTempCanvasToChildCheck() {
            foreach (var obj in _objects) {
                // The footprint runs right from X and downward from Y, as in CanApply. Inner rooms
                // come after their parent in the list, so their ids overwrite the parent's cells
                // where the two overlap.
                for (var i = obj.X; i < obj.X + obj.Width; i++) {
                    for (var j = obj.Y; j > obj.Y - obj.Height; j--) {
                        _canvas[i, j] = obj.Id;
                    }
                }
            }
        }

        private void CheckObjectContacts() {
            foreach (var obj in _objects) {
                if (!obj.Type.IsJunction()) {
                    continue;
                }

                // The junction's link target is whichever object's id was painted last on the
                // junction's own anchor cell.
                var parentRoom = GetObject(_canvas[obj.X, obj.Y]);
                Explorable upOrLeftRoom;
                Explorable downOrRightRoom;
                if (obj.Type == ExplorableType.JunctionVert) {
                    // A vertical junction samples two cells above and below its anchor; a
                    // horizontal one samples two cells to either side.
                    upOrLeftRoom = GetObject(_canvas[obj.X, obj.Y + 2]);
                    downOrRightRoom = GetObject(_canvas[obj.X, obj.Y - 2]);
                } else {
                    upOrLeftRoom = GetObject(_canvas[obj.X + 2, obj.Y]);
                    downOrRightRoom = GetObject(_canvas[obj.X - 2, obj.Y]);
                }

                // A side that lands on an unpainted cell (0) gives null, and the junction then
                // links nothing.
                if (upOrLeftRoom == null || downOrRightRoom == null) {
                    continue;
                }

                upOrLeftRoom.ObjectsForOpenning.Add(parentRoom);
                downOrRightRoom.ObjectsForOpenning.Add(parentRoom);

                // An inner room found across the junction is replaced by its parent, so the link
                // points to the whole room.
                downOrRightRoom.ObjectsForOpenning
                    .Add(upOrLeftRoom.Type == ExplorableType.InnerRoom ? GetObject(upOrLeftRoom.ParentId) : upOrLeftRoom);
                upOrLeftRoom.ObjectsForOpenning
                    .Add(downOrRightRoom.Type == ExplorableType.InnerRoom ? GetObject(downOrRightRoom.ParentId) : downOrRightRoom);
            }
            foreach (var obj in _objects) {
                // Each contact adds two entries to each room it joins: the junction object and the
                // room across it. Halving therefore counts contacts, but it also includes the
                // children that CreateInnerRooms added.
                var count = obj.ObjectsForOpenning.Count / 2;
                OnRoomCreated(obj.Id, obj.Type, count);
            }
            OnAllRoomsCreated();
        }

        public Explorable GetObject(int id) {
            // A linear search that returns null for an unknown id.
            return _objects.FirstOrDefault(obj => obj.Id == id);
        }

        private void CreateInnerRooms(Explorable parent, int x, int y) {
            var settings = _explorableSettings[parent.Type];
            // Each part becomes an InnerRoom anchored at the parent's raw cell, with the part's
            // own offset applied. The child is listed in the parent's ObjectsForOpenning.
            for (var i = 0; i < settings.Value; i++) {
                var innerSettings = settings.Parts[i];
                var child = new Explorable(_idCounter++, ExplorableType.InnerRoom, innerSettings, x, y, parent.Id);
                parent.ObjectsForOpenning.Add(child);
                _objects.Add(child);
            }
        }

        /// <summary>
        /// Returns true only if every cell in the width × height block, going right from stX and
        /// down from stY, equals the type's integer code. It then blanks that block on the former's
        /// canvas, so a later anchor cannot claim the same area. A repeated Split therefore finds
        /// nothing.
        /// </summary>
        private bool CanApply(ExplorableType type, int stX, int stY, int width, int height) {
            var typeCode = (int)type;

            for (var i = stX; i < stX + width; i++) {
                for (var j = stY; j > stY - height; j--) {
                    if (_former.Canvas[i, j] != typeCode) {
                        return false;
                    }
                }
            }

            for (var i = stX; i < stX + width; i++) {
                for (var j = stY; j > stY - height; j--) {
                    _former.Canvas[i, j] = Preset.EmptyCell;
                }
            }
            return true;
        }
    }
}
