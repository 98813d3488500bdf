/*
 * Drives the game's scene from text commands, one per line, with no real screen or input. The
 * constructor clears state left from a previous run and hooks up the scene builder; Start builds
 * the scene, and Run passes each line to Execute until input ends or the game quits. Click, Hold
 * and Drag send pointer events to the target through ExecuteEvents, then run frames so that their
 * effects take hold. These three share the hovered-object field, so that enter and exit events
 * pair up. Screen and Find number same-named objects in the same hierarchy order, so a name
 * printed by Screen can be typed back as a path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace Host
{
    /// <summary>Plays Unity's part: builds the scene, runs the frames and carries out typed commands.</summary>
    public sealed class GameHost
    {
        /// <summary>
        /// The object that last got pointer-enter; Hover sends it pointer-exit before entering a
        /// different target.
        /// </summary>
        private GameObject _hovered;

        public GameHost(string dataPath)
        {
            // A new run of the game: no objects, and no world map data kept from a run before.
            Engine.Reset();
            AlvoRo.WorldMapData.DestroyInstance();
            Application.persistentDataPath = dataPath;
            // This must come before Start: it makes SceneManager.LoadScene rebuild the scene, and
            // it stops the world-map layer from colliding with itself.
            SceneBuilder.Register();
        }

        /// <summary>
        /// Run, Execute and Frames all check this, so a quit requested inside a frame ends the run
        /// at the next check.
        /// </summary>
        public bool Ended => Application.QuitRequested;

        public void Start() => SceneBuilder.Build();

        /// <summary>Runs the commands, one to a line, until quit, Application.Quit or their end.</summary>
        public void Run(TextReader input)
        {
            string line;
            // The loop stops at end of input, once the game has asked to quit, or when Execute
            // returns false for a quit command.
            while (!Ended && (line = input.ReadLine()) != null)
            {
                if (!Execute(line))
                {
                    break;
                }
            }
        }

        /// <summary>Carries out one command; false once the run should end.</summary>
        public bool Execute(string line)
        {
            // Splitting on a null separator splits on any whitespace, and empty entries are
            // dropped, so "  click   Play " gives ["click", "Play"].
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // A blank line or one starting with # is a comment and keeps the run going.
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return true;
            }

            // A missing argument raises IndexOutOfRangeException, a bad number FormatException,
            // and an unknown path, key or button ArgumentException; the catch prints these and the
            // run continues.
            try
            {
                switch (words[0].ToLowerInvariant())
                {
                    case "wait":
                        Frames(Seconds(words[1]));
                        break;
                    case "frames":
                        Frames(int.Parse(words[1], CultureInfo.InvariantCulture));
                        break;
                    case "key":
                        // The key is held for one frame and released for the next, so code that
                        // polls key-down and key-up sees each in its own frame.
                        Input.Press(Key(words[1]));
                        Frames(1);
                        Input.Release(Key(words[1]));
                        Frames(1);
                        break;
                    case "hold":
                        // The last word is the duration and every word between is a key or object
                        // path: "hold Space Play 2" holds Space and presses on Play for two
                        // seconds of frames.
                        Hold(words.Skip(1).Take(words.Length - 2).ToList(), Seconds(words[words.Length - 1]));
                        break;
                    case "click":
                        // The last word counts as a button only with at least three words: "click
                        // Room A right" right-clicks "Room A", but "click right" left-clicks an
                        // object named right.
                        bool button = words.Length > 2 && Buttons.Contains(words[words.Length - 1].ToLowerInvariant());
                        Click(string.Join(" ", words.Skip(1).Take(words.Length - (button ? 2 : 1))), button ? words[words.Length - 1] : "left");
                        break;
                    case "drag":
                        // The last two words are dx and dy, and the rest are joined with spaces as
                        // the path: "drag Slider Handle 100 0" drags "Slider Handle" 100 units
                        // right.
                        Drag(string.Join(" ", words.Skip(1).Take(words.Length - 3)), Number(words[words.Length - 2]), Number(words[words.Length - 1]));
                        break;
                    case "screen":
                        Console.Write(Screen());
                        break;
                    case "seed":
                        UnityEngine.Random.InitState(int.Parse(words[1], CultureInfo.InvariantCulture));
                        break;
                    case "quit":
                        return false;
                    default:
                        Console.WriteLine($"host: unknown command '{words[0]}'");
                        break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                Console.WriteLine($"host: {line.Trim()}: {e.Message}");
            }

            // Any command may have led the game to quit, so the result follows Ended rather than
            // always being true.
            return !Ended;
        }

        public void Frames(int count)
        {
            // This stops early when a frame requests quitting, so the remaining frames never run.
            for (int i = 0; i < count && !Ended; i++)
            {
                Engine.RunFrame();
            }
        }

        /// <summary>
        /// The active objects that show text, a picture (as &lt;sprite&gt;) or take clicks, indented by
        /// hierarchy, under the screens and menus on the canvas; then the pointer's cursor.
        /// </summary>
        public string Screen()
        {
            var text = new StringBuilder();
            foreach (GameObject root in Engine.RootObjects.ToArray())
            {
                Describe(root.transform, 0, text);
            }

            if (Cursor.Current != null)
            {
                text.Append("cursor <").Append(Cursor.Current.name).AppendLine(">");
            }

            return text.ToString();
        }

        private static void Describe(Transform t, int depth, StringBuilder text)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }

            TMP_Text label = t.GetComponent<TMP_Text>();
            // The text is cut to maxVisibleCharacters so that only the revealed part prints:
            // "Hello" with 3 visible prints "Hel". Hidden, empty or zero-visible labels print
            // nothing.
            string shown = label != null && Visible(label) && !string.IsNullOrEmpty(label.text) && label.maxVisibleCharacters > 0
                ? label.text.Substring(0, Math.Min(label.text.Length, label.maxVisibleCharacters))
                : null;
            bool clickable = Clickable(t.gameObject);
            bool onCanvas = t.parent != null && t.parent.GetComponent<Canvas>() != null;
            string sprite = Sprite(t);
            // An object is listed if it shows text, takes clicks or sits directly on a canvas. A
            // lone sprite is listed only when it is neither inside a clickable nor within a
            // clickable's rect, because those sprites print in that clickable's <...> instead.
            if (shown != null || clickable || onCanvas || sprite != null && !UnderClickable(t) && !OverClickable(t))
            {
                // Depth grows only when a line is printed, so objects left out of the listing add
                // no indentation to their children.
                text.Append(new string(' ', depth * 2)).Append(t.name).Append(Index(t));
                // A clickable lists all its pictures together; any other object lists only its own
                // sprite.
                string pictures = clickable ? string.Join(" ", Pictures(t)) : sprite;
                if (!string.IsNullOrEmpty(pictures))
                {
                    text.Append(" <").Append(pictures).Append('>');
                }

                if (shown != null)
                {
                    text.Append(": \"").Append(shown.Replace("\n", "\\n")).Append('"');
                }

                if (clickable)
                {
                    Selectable selectable = t.GetComponent<Selectable>();
                    // A clickable is shown disabled when its Selectable is not interactable or
                    // when Blocked finds the pointer kept off it.
                    text.Append(selectable != null && !selectable.interactable || Blocked(t) ? " [click, disabled]" : " [click]");
                }

                text.AppendLine();
                depth++;
            }

            // Children are ordered by their sorting order; OrderBy is stable, so children with
            // equal orders keep their hierarchy order.
            foreach (Transform child in t.Cast<Transform>().OrderBy(Canvas.SortingOrderOf))
            {
                Describe(child, depth, text);
            }
        }

        /// <summary>A graphic shows when it and the canvas groups over it are not transparent.</summary>
        private static bool Visible(Graphic g) => g.enabled && g.color.a > 0 && g.GetComponentsInParent<CanvasGroup>().All(c => c.alpha > 0);

        /// <summary>
        /// The sprite an image shows, unless it is a blank placeholder or has no width; a partly
        /// filled image shows how full it is.
        /// </summary>
        private static string Sprite(Transform t)
        {
            Image image = t.GetComponent<Image>();
            if (image == null || !Visible(image) || image.sprite == null || Prefabs.IsPlaceholder(image.sprite) || image.rectTransform.rect.width <= 0)
            {
                return null;
            }

            // A partly filled image adds its fill percentage, so fillAmount 0.374 prints "Bar
            // 37%", since Mathf.RoundToInt(37.4) is 37.
            return image.fillAmount < 1 ? $"{image.sprite.name} {Mathf.RoundToInt(image.fillAmount * 100)}%" : image.sprite.name;
        }

        /// <summary>
        /// This is true when t's rect fits inside another clickable's rect on the same screen; that
        /// clickable reports the sprite through Pictures.
        /// </summary>
        private static bool OverClickable(Transform t) =>
            ActiveTransforms().Any(c => c != t && Clickable(c.gameObject) && Screen(c) == Screen(t) && Inside(((RectTransform)t).WorldRect, ((RectTransform)c).WorldRect));

        private static bool UnderClickable(Transform t)
        {
            // The walk starts at t itself, so a clickable object counts as under a clickable.
            for (Transform p = t; p != null; p = p.parent)
            {
                if (Clickable(p.gameObject))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// What a clickable object shows: its own pictures, then, for what is not a button, those
        /// drawn over its rect from elsewhere in the hierarchy, as a map's room shows its content.
        /// </summary>
        private static IEnumerable<string> Pictures(Transform t)
        {
            // These are the sprites of t and of those descendants that are not clickable
            // themselves, so a nested button's picture stays with that button.
            IEnumerable<string> own = t.GetComponentsInChildren<Transform>().Where(c => !Clickable(c.gameObject) || c == t).Select(Sprite);
            if (t.GetComponent<Selectable>() != null)
            {
                return own.Where(x => x != null).Distinct();
            }

            Rect area = ((RectTransform)t).WorldRect;
            Transform screen = Screen(t);
            // Sprites from outside t on the same screen, not inside any clickable, whose rects fit
            // within t's, count as shown on t.
            IEnumerable<string> over = ActiveTransforms()
                .Where(c => !c.IsChildOf(t) && Screen(c) == screen && !UnderClickable(c) && Inside(((RectTransform)c).WorldRect, area))
                .Select(Sprite);
            // Own pictures come first; nulls and repeated sprite names are dropped.
            return own.Concat(over).Where(x => x != null).Distinct();
        }

        /// <summary>The screen or menu on the canvas that holds the object.</summary>
        private static Transform Screen(Transform t)
        {
            // The loop climbs until the parent is a canvas; an object with no canvas above it gets
            // its root.
            while (t.parent != null && t.parent.GetComponent<Canvas>() == null)
            {
                t = t.parent;
            }

            return t;
        }

        /// <summary>
        /// A half-unit margin absorbs float rounding at shared edges, so an inner xMin of 99.7
        /// still fits an outer xMin of 100.
        /// </summary>
        private static bool Inside(Rect inner, Rect outer) =>
            inner.xMin >= outer.xMin - 0.5f && inner.xMax <= outer.xMax + 0.5f && inner.yMin >= outer.yMin - 0.5f && inner.yMax <= outer.yMax + 0.5f;

        /// <summary>
        /// Pointer-down alone does not make a Selectable other than a Button clickable; a click
        /// handler, or pointer-down on anything else, does.
        /// </summary>
        private static bool Clickable(GameObject go) =>
            go.GetComponents<Behaviour>().Any(b => b.enabled && (b is IPointerClickHandler || b is IPointerDownHandler && !(b is Selectable && !(b is Button))));

        /// <summary>
        /// The active object at a path of names from the root, or with a unique name or path ending;
        /// "NAME#N" takes the N-th active object of that name, as screen numbers them.
        /// </summary>
        public static GameObject Find(string path)
        {
            // The check for hash > 0 keeps a leading # as part of the name. "Panel/Button#2" takes
            // the second match for Panel/Button, while "Item#x" fails to parse and is looked up
            // whole.
            int hash = path.LastIndexOf('#');
            int index = hash > 0 && int.TryParse(path.Substring(hash + 1), out int n) ? n : 0;
            string[] parts = (index > 0 ? path.Substring(0, hash) : path).Split('/');
            List<GameObject> found = ActiveTransforms().Where(t => Matches(t, parts)).Select(t => t.gameObject).ToList();
            if (index > 0)
            {
                // With #N, extra matches are allowed; fewer than N matches throws.
                return found.Count >= index ? found[index - 1] : throw new ArgumentException($"no active object {path}");
            }

            if (found.Count == 0)
            {
                throw new ArgumentException("no active object " + path);
            }

            if (found.Count > 1)
            {
                throw new ArgumentException($"{found.Count} active objects match {path}; add #N");
            }

            return found[0];
        }

        /// <summary>
        /// This walks root by root in hierarchy order; Find and Index both depend on this shared
        /// order.
        /// </summary>
        private static IEnumerable<Transform> ActiveTransforms() =>
            Engine.RootObjects.ToArray().SelectMany(r => r.GetComponentsInChildren<Transform>());

        /// <summary>"#N" when other active objects share the name.</summary>
        private static string Index(Transform t)
        {
            // The number is the 1-based position among every same-named object in
            // ActiveTransforms, so the third "Slot" prints "#3" even if the other two are not
            // listed.
            List<Transform> same = ActiveTransforms().Where(x => x.name == t.name).ToList();
            return same.Count > 1 ? "#" + (same.IndexOf(t) + 1) : "";
        }

        private static bool Matches(Transform t, string[] parts)
        {
            // This compares path parts from last to first while stepping up through parents;
            // running out of parents fails the match, so "Button" alone matches every Button.
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (t == null || t.name != parts[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A canvas group that blocks no raycasts keeps the pointer off everything under it, and so does
        /// a graphic of a canvas sorted above the object's, where it covers the object (or, for an object
        /// off the screen, the nearest point of the screen, which the pointer never leaves).
        /// </summary>
        private static bool Blocked(Transform t) => t.GetComponentsInParent<CanvasGroup>().Any(g => !g.blocksRaycasts) || Covered(t);

        private static bool Covered(Transform t)
        {
            var hits = new List<RaycastResult>();
            // The test point is clamped into the screen: an object at x -50 is tested at x 0.
            var at = new Vector2(Mathf.Clamp(t.position.x, 0, UnityEngine.Screen.width - 1), Mathf.Clamp(t.position.y, 0, UnityEngine.Screen.height - 1));
            // Without a GraphicRaycaster the hit list stays empty, and nothing counts as covered.
            UnityEngine.Object.FindObjectOfType<GraphicRaycaster>()?.Raycast(new PointerEventData(null) { position = at }, hits);
            // Only graphics with a higher sorting order than the object block it; hits at equal or
            // lower order do not.
            return hits.Any(h => Canvas.SortingOrderOf(h.gameObject.transform) > Canvas.SortingOrderOf(t));
        }

        public void Click(string path, string button = "left") => Click(Find(path), button);

        /// <summary>Clicks the object: its pointer-down, pointer-up and click handlers, then the frame runs on.</summary>
        public void Click(GameObject target, string button = "left")
        {
            // A blocked click only prints a message, and no frame runs.
            if (Blocked(target.transform))
            {
                Console.WriteLine($"host: {target.name} takes no clicks now");
                return;
            }

            PointerEventData data = Pointer(target, button);
            Hover(target, data);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
            // The events go down, then up, then click, as in a real press; one frame then lets the
            // handlers' effects run.
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
            Frames(1);
        }

        /// <summary>
        /// Holds keys, and the pointer down on objects, together for that many frames. A name that
        /// is no KeyCode is an object's path.
        /// </summary>
        private void Hold(List<string> names, int frames)
        {
            // Every path is found before anything is pressed, so a bad path throws before any key
            // is held.
            var keys = names.Where(IsKey).Select(Key).ToList();
            var pressed = names.Where(n => !IsKey(n)).Select(Find).Select(t => (target: t, data: Pointer(t, "left"))).ToList();
            keys.ForEach(Input.Press);
            foreach ((GameObject target, PointerEventData data) in pressed)
            {
                Hover(target, data);
                ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            }

            Frames(frames);
            keys.ForEach(Input.Release);
            foreach ((GameObject target, PointerEventData data) in pressed)
            {
                // Clearing eligibleForClick before pointer-up keeps handlers that check it from
                // treating the hold as a click.
                data.eligibleForClick = false;
                ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
            }

            Frames(1);
        }

        public void Drag(string path, float dx, float dy)
        {
            // The drag spreads over ten frames in equal steps, so dx 100 moves 10 units per frame.
            const int steps = 10;
            GameObject target = Find(path);
            if (Blocked(target.transform))
            {
                Console.WriteLine($"host: {path} takes no drags now");
                return;
            }

            PointerEventData data = Pointer(target, "left");
            Hover(target, data);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            // initializePotentialDrag comes before beginDrag, in the same order as Unity's event
            // system.
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.initializePotentialDrag);
            data.dragging = true;
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.beginDragHandler);
            for (int i = 0; i < steps; i++)
            {
                data.delta = new Vector2(dx / steps, dy / steps);
                data.position += data.delta;
                // The mouse position follows the drag, so code that polls Input sees the pointer
                // move.
                Input.mousePosition = data.position;
                ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.dragHandler);
                Frames(1);
            }

            data.eligibleForClick = false;
            // Pointer-up is sent before end-drag, and dragging is cleared only after both.
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.endDragHandler);
            data.dragging = false;
            Frames(1);
        }

        private void Hover(GameObject target, PointerEventData data)
        {
            if (_hovered == target)
            {
                return;
            }

            if (_hovered != null)
            {
                ExecuteEvents.ExecuteHierarchy(_hovered, data, ExecuteEvents.pointerExitHandler);
            }

            _hovered = target;
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerEnterHandler);
        }

        private static PointerEventData Pointer(GameObject target, string button)
        {
            // The world position serves as the screen point, because the canvas is built with
            // screen coordinates as its world ones.
            Vector3 at = target.transform.position;
            Input.mousePosition = at;
            return new PointerEventData(null)
            {
                button = (PointerEventData.InputButton)Enum.Parse(typeof(PointerEventData.InputButton), button, true),
                position = at,
                pressPosition = at,
                eligibleForClick = true,
                pointerPress = target
            };
        }

        private static readonly string[] Buttons = { "left", "right", "middle" };

        /// <summary>
        /// Lookups ignore case. Enum parsing accepts numeric strings, so without these entries "1"
        /// would become the KeyCode whose value is 1 instead of the top-row digit key.
        /// </summary>
        private static readonly Dictionary<string, KeyCode> Aliases = new Dictionary<string, KeyCode>(StringComparer.OrdinalIgnoreCase)
        {
            ["Enter"] = KeyCode.Return,
            ["Esc"] = KeyCode.Escape,
            ["1"] = KeyCode.Alpha1,
            ["2"] = KeyCode.Alpha2,
            ["3"] = KeyCode.Alpha3
        };

        /// <summary>
        /// Any name that Enum.TryParse accepts counts as a key, numbers included, so in hold it is
        /// never taken as an object path.
        /// </summary>
        private static bool IsKey(string name) => Aliases.ContainsKey(name) || Enum.TryParse(name, true, out KeyCode _);

        private static KeyCode Key(string name) =>
            Aliases.TryGetValue(name, out KeyCode alias) ? alias : (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

        /// <summary>
        /// Invariant culture makes "0.5" parse the same way under any system locale.
        /// </summary>
        private static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>
        /// Seconds are rounded to the nearest whole frame; with a frame time of 0.02, "wait 0.5"
        /// runs 25 frames.
        /// </summary>
        private static int Seconds(string s) => (int)Math.Round(Number(s) / Engine.FrameTime);
    }
}
