/*
 * Displays a raid's room map. Init subscribes to DetailSplitter and ContentManager events, after
 * which a Room card is created for each map object, content is filled in as it is added or
 * changed, and rooms are revealed as they are explored. After the last object is created, the
 * scroll content is sized to the combined room bounds, rooms are shifted so the top-left corner
 * becomes the origin, and content icons, labels and blicks are moved into shared layers. Update
 * maps keys to weapon switching, escape, inventory, a space-bar click and panning, and most keys
 * are blocked during the tutorial. Init must run before Start, which reads _raidData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AlvoRo
{
    public class MapViewer : CommonScreen
    {
        [SerializeField]
        private Image mapBackground;
        [SerializeField]
        private TextMeshProUGUI nymericHeroHealth;
        [SerializeField]
        private Room roomPrefab;
        [SerializeField]
        private RectTransform mapContent;
        [SerializeField]
        private RectTransform roomParent;
        [SerializeField]
        private Transform bgIconParent;
        [SerializeField]
        private Transform blickParent;
        [SerializeField]
        private Transform contentIconParent;
        [SerializeField]
        private Transform labelParent;
        [SerializeField]
        private Transform _animationsParent;
        [SerializeField]
        private ScrollMap scrollMap;

        [SerializeField]
        private Color[] lightColors;
        [SerializeField]
        private Color[] roomColors;
        [SerializeField]
        private ArsenalButton arsenalButton;
        [SerializeField]
        private HealthBar _heroHealthBar;
        [SerializeField]
        private PerkBar _perkBar;
        [SerializeField]
        private Image _fade;
        [SerializeField]
        private RectTransform _visibleZone;

        private ContentManager _contentManager;

        private DetailSplitter _splitter;

        private List<Room> _displayedObjects;

        private RaidData _raidData;

        private Color _currentColor;

        private GraphicRaycaster _raycaster;

        private Bounds _visibleBounds;
        /// <summary>
        /// Marks whether _visibleBounds holds a real room yet. Without it, the default Bounds would
        /// add the origin to the visible zone.
        /// </summary>
        private bool _isBoundsInitialized;

        private bool _inBattle;

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised directly, as TerminalClosed
        /// does, without a null check.
        /// </summary>
        public event Action<bool> OnTerminalClosed = a => { };
        public event Action<int> RoomClicked = a => { };
        public event Action<int> BypassRoomFound = a => { };

        private void Awake()
        {
            // The Space key raycasts through the first GraphicRaycaster found in the scene.
            _raycaster = FindObjectOfType<GraphicRaycaster>();
        }

        public void Init(DetailSplitter splitter, ContentManager contentManager, RaidData data)
        {
            _splitter = splitter;
            _contentManager = contentManager;
            _raidData = data;

            _displayedObjects = new List<Room>();

            // The colour index is the location id minus one. Location 1 uses roomColors[0], and an
            // id outside 1 to roomColors.Length throws.
            _currentColor = roomColors[_raidData.CurrentLocation.Id - 1];

            // Rooms must exist in _displayedObjects before content or exploration events name
            // them, because every handler uses the looked-up room without a null check.
            _splitter.OnMapObjectCreated += OnMapObjectCreated;
            _splitter.stateKeeper.OnMapObjectExplored += OnMapObjectExplored;
            _splitter.OnAllMapObjectsCreated += OnAllMapObjectsCreated;
            _contentManager.OnContentAdded += OnContentAdded;
            _contentManager.OnAmbushAdded += OnAmbushAdded;
            _contentManager.OnContentChanged += OnContentChanged;

            _heroHealthBar.SetModel(_raidData.CurrentAvatar);
            _perkBar.SetModel(_raidData);
        }

        public void OnItemGained(int roomId, ItemType itemType)
        {
            // SingleOrDefault throws if two rooms share an id. If no room has the id, the result
            // is null and reading room.Content throws.
            var room = _displayedObjects.SingleOrDefault(r => r.RoomId == roomId);

            var ingameItem = Items.Instance[itemType];

            var itemPosition = room.Content.transform.position;

            // Ammo refreshes the arsenal view. Items whose ammo type matches the current weapon
            // then fly as current ammo, and all others use the generic Spawn.
            if (ingameItem.Kind == ItemKind.Ammo)
            {
                arsenalButton.RefreshView();
            }
            if (itemType.GetAmmoType() == _raidData.CurrentAvatar.CurrentWeapon.AmmoType)
            {
                FlyingObjsManager.Instance.SpawnCurrentAmmo(ingameItem, itemPosition);
            }
            else
            {
                FlyingObjsManager.Instance.Spawn(ingameItem, itemPosition);
            }
        }

        public void OnCorpseSearched(int roomId)
        {
            var room = _displayedObjects.SingleOrDefault(r => r.RoomId == roomId);
            ParticleManager.Instance.SpawnBloodParticles(room.Content.transform, false);
        }

        public void OnBoxAttacked(int roomId, string boxId)
        {
            var room = _displayedObjects.SingleOrDefault(r => r.RoomId == roomId);
            ParticleManager.Instance.SpawnBoxParticles(room.Content.transform, false);
            // After the attack particles, the room's box content is rebuilt from boxId.
            room.Content.InitBox(boxId);
        }

        public void OnPlayerHealthUpdated(int currentHealth, int maxHealth)
        {
            nymericHeroHealth.text = currentHealth.ToString();
        }

        public void OpenAmmoTerminal(ItemType ammoType)
        {
            // Each terminal opener subscribes TerminalClosed, which removes itself again, so one
            // open and one close leave no handler behind.
            var menu = MenuManager.Instance.OpenMenu<TerminalMenu>();
            menu.InitAmmo(ammoType);
            menu.OnTerminalClosed += TerminalClosed;
        }

        public void OpenHealTerminal()
        {
            var menu = MenuManager.Instance.OpenMenu<TerminalMenu>();
            menu.InitHeal();
            menu.OnTerminalClosed += TerminalClosed;
        }

        public void OpenAntidoteTerminal()
        {
            var menu = MenuManager.Instance.OpenMenu<TerminalMenu>();
            menu.InitAntidote();
            menu.OnTerminalClosed += TerminalClosed;
        }

        public void ApplyFade()
        {
            _fade.enabled = true;
        }

        public void RemoveFade()
        {
            _fade.enabled = false;
            arsenalButton.RefreshView();
            _perkBar.Refresh();
        }

        private void Start()
        {
            arsenalButton.Init(_raidData.CurrentMerc);

            // Any pending map event waits until the loading screen completes. The handler
            // unsubscribes itself, so it runs once.
            LoadingScreen.Instance.Completed += OnLoadingCompleted;
        }

        private void OnLoadingCompleted()
        {
            LoadingScreen.Instance.Completed -= OnLoadingCompleted;

            // MapEvent.Empty means there is no event, so no menu opens.
            if (_raidData.CurrentMapEvent != MapEvent.Empty)
            {
                var menu = MenuManager.Instance.OpenMenu<MapEventMenu>();
                menu.SetEvent(_raidData.CurrentMapEvent);
            }
        }

        private void Update()
        {
            // The weapon keys are checked before the battle and menu guard, so they work during
            // battles and with menus open. In the tutorial, the return ends the whole Update for
            // that frame.
            if (Input.GetKeyDown(KeyCode.E))
            {
                if (TutorialManager.Instance.InTutorial)
                {
                    return;
                }

                _raidData.CurrentMerc.SwitchWeapon();
            }
            else if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                if (TutorialManager.Instance.InTutorial)
                {
                    return;
                }

                _raidData.CurrentMerc.SwitchToMainWeapon();
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                if (TutorialManager.Instance.InTutorial)
                {
                    return;
                }

                _raidData.CurrentMerc.SwitchToSecondaryWeapon();
            }

            // During a battle, or while any menu is open, all of the keys below are ignored.
            if (_inBattle || MenuManager.Instance.IsAnyMenuOpened())
            {
                return;
            }

            if (Input.GetKeyDown(KeyCode.L))
            {
                if (TutorialManager.Instance.InTutorial)
                {
                    return;
                }

                KeyManager.Instance.CheckEscape();
            }
            else if (Input.GetKeyUp(KeyCode.L))
            {
                // Releasing L is not blocked by the tutorial, so an escape check started earlier
                // can always be stopped.
                KeyManager.Instance.StopEscape();
            }
            else if (Input.GetKeyDown(KeyCode.I) || Input.GetKeyDown(KeyCode.B))
            {
                MenuManager.Instance.OpenMenu<InventoryMenu>();
            }
            else if (Input.GetKeyDown(KeyCode.Space))
            {
                if (TutorialManager.Instance.InTutorial)
                {
                    return;
                }

                // Space acts as a click at the cursor. It sends the pointer click to the first
                // raycast hit, and ExecuteHierarchy walks up that object's parents to the first
                // click handler.
                var pointerData = CursorUtility.GenerateClickData();
                var raycastResults = new List<RaycastResult>();
                _raycaster.Raycast(pointerData, raycastResults);
                if (raycastResults.Count > 0)
                {
                    var clickableObject = raycastResults.First().gameObject;
                    ExecuteEvents.ExecuteHierarchy(clickableObject, pointerData, ExecuteEvents.pointerClickHandler);
                }
            }
            else
            {
                // Panning runs only in frames where none of L, I, B or Space was handled, and held
                // keys combine into diagonal moves. Content moves opposite to the key at 500 units
                // per second, about 8.3 units per frame at 60 fps. Each move also recentres the
                // cursor.
                if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
                {
                    if (TutorialManager.Instance.InTutorial)
                    {
                        return;
                    }

                    mapContent.anchoredPosition += new Vector2(500 * Time.deltaTime, 0);
                    CursorUtility.CenterCursor();
                }

                if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
                {
                    if (TutorialManager.Instance.InTutorial)
                    {
                        return;
                    }

                    mapContent.anchoredPosition -= new Vector2(500 * Time.deltaTime, 0);
                    CursorUtility.CenterCursor();
                }

                if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
                {
                    if (TutorialManager.Instance.InTutorial)
                    {
                        return;
                    }

                    mapContent.anchoredPosition -= new Vector2(0, 500 * Time.deltaTime);
                    CursorUtility.CenterCursor();
                }

                if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
                {
                    if (TutorialManager.Instance.InTutorial)
                    {
                        return;
                    }

                    mapContent.anchoredPosition += new Vector2(0, 500 * Time.deltaTime);
                    CursorUtility.CenterCursor();
                }
            }
        }

        private void OnDestroy()
        {
            // Stopping any running escape check on destroy keeps it from outliving the map.
            if (KeyManager.Instance != null)
            {
                KeyManager.Instance.StopEscape();
            }
        }

        private void TerminalClosed(bool isTerminalUsed)
        {
            // Listeners of OnTerminalClosed hear about it before the terminal menu is unsubscribed
            // and closed.
            OnTerminalClosed(isTerminalUsed);
            var menu = MenuManager.Instance.GetOpenedMenu<TerminalMenu>();
            menu.OnTerminalClosed -= TerminalClosed;
            MenuManager.Instance.CloseMenu<TerminalMenu>();
        }

        private void OnRoomClicked(Room room)
        {
            RoomClicked(room.RoomId);
        }

        private void OnMapObjectCreated(Explorable obj)
        {
            // Each card starts hidden. OnMapObjectExplored reveals it with ShowRoom.
            var cardInstance = Instantiate(roomPrefab);

            cardInstance.transform.SetParent(roomParent, false);
            cardInstance.Initialize(obj, scrollMap);
            cardInstance.RoomClicked += OnRoomClicked;
            cardInstance.InitVisual(_currentColor);
            cardInstance.HideRoom();
            _displayedObjects.Add(cardInstance);
        }

        private void OnContentAdded(int roomId, ContentType type, string contentId)
        {
            var room = _displayedObjects.FirstOrDefault(r => r.RoomId == roomId);

            switch (type)
            {
                case ContentType.Start:
                    // Only the start room centres the scroll on itself as its content is set.
                    CentrateScrollOnRoom(room.GetComponent<RectTransform>());
                    room.Content.InitStartRoom();
                    break;
                case ContentType.Box:
                    room.Content.InitBox(contentId);
                    break;
                case ContentType.Finish:
                    room.Content.InitFinish();
                    break;
                case ContentType.Item:
                    room.Content.InitItem(contentId);
                    break;
                case ContentType.Corpse:
                    room.Content.InitCorpse(contentId);
                    break;
                case ContentType.AmmoTerminal:
                case ContentType.HealTerminal:
                case ContentType.AntidoteTerminal:
                    // All three terminal kinds share InitTerminal, which receives the content
                    // type.
                    room.Content.InitTerminal(type);
                    break;
            }
        }

        private void OnAmbushAdded(int roomId, List<MonsterType> monsterTypes)
        {
            var room = _displayedObjects.FirstOrDefault(r => r.RoomId == roomId);
            room.Content.InitAmbush(monsterTypes);
        }

        private void OnContentChanged(int roomId, ContentType type, string contentId)
        {
            var room = _displayedObjects.FirstOrDefault(r => r.RoomId == roomId);

            // Empty, ambush, corpse and box content all clear the room to empty, item content is
            // rebuilt, and other types leave the room unchanged.
            switch (type)
            {
                case ContentType.Empty:
                case ContentType.Ambush:
                case ContentType.Corpse:
                case ContentType.Box:
                    room.Content.InitEmpty();
                    break;
                case ContentType.Item:
                    room.Content.InitItem(contentId);
                    break;
            }
        }

        private void OnAllMapObjectsCreated()
        {
            // The bounds start from the first room and are measured in mapContent's space. First
            // throws if no rooms were created.
            var bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(mapContent, _displayedObjects.First().Transform);
            foreach (var room in _displayedObjects)
            {
                var elementBounds = RectTransformUtility.CalculateRelativeRectTransformBounds(mapContent, room.Transform);
                bounds.Encapsulate(elementBounds);
            }
            mapContent.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bounds.size.x);
            mapContent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, bounds.size.y);

            // The offset is the top-left corner. With bounds min x of -300 and max y of 200, a
            // room at (-300, 200) moves to (0, 0).
            var offset = new Vector3(bounds.min.x, bounds.max.y);
            foreach (var room in _displayedObjects)
            {
                room.transform.localPosition -= offset;
                // Passing true keeps each icon's world position while moving it into the shared
                // parent.
                room.Content.transform.SetParent(contentIconParent, true);
                room.Content.LabelsParent.transform.SetParent(labelParent, true);
                room.blick.transform.SetParent(blickParent, true);
            }

            var color = _currentColor;
            // The map background takes the location colour at 75% opacity.
            color.a = 0.75f;
            mapBackground.color = color;

            foreach (var room in _displayedObjects)
            {
                if (room.Type.IsJunction())
                {
                    // Later siblings are drawn over earlier ones in Unity UI, so junction rooms
                    // render on top of the other rooms.
                    room.transform.SetAsLastSibling();
                }
            }
        }

        private void OnMapObjectExplored(int roomId)
        {
            var roomObject = _displayedObjects.FirstOrDefault(x => x.RoomId == roomId);
            roomObject.ShowRoom();
            roomObject.ExploreFeedback();

            // The first explored ambush room, while tutorial_1 can still show, resets the zoom to
            // 1, centres on the room and anchors the tutorial to it.
            if (TutorialManager.CanShowTutorial("tutorial_1") && roomObject.Content.Type == ContentType.Ambush)
            {
                ScrollMap.Instance.ScaleFactor = 1;
                var rectTransform = roomObject.GetComponent<RectTransform>();
                CentrateScrollOnRoom(rectTransform);
                TutorialManager.Instance.ShowTutorial("tutorial_1", rectTransform);
            }

            if (roomObject.Type.IsSingleHall() || roomObject.Type.IsSmallRoom())
            {
                // Single halls and small rooms holding nothing, or only a terminal, raise
                // BypassRoomFound.
                if (roomObject.Content.Type.EqualsAnyOf(ContentType.Empty, ContentType.AmmoTerminal, ContentType.HealTerminal, ContentType.AntidoteTerminal))
                {
                    BypassRoomFound(roomId);
                }
            }

            AddToBounds(roomObject);
        }

        /// <summary>
        /// The visible bounds grow to enclose each explored room, and _visibleZone is then moved
        /// and resized to match them.
        /// </summary>
        private void AddToBounds(Room room)
        {
            if (_isBoundsInitialized)
            {
                _visibleBounds.Encapsulate(RectTransformUtility.CalculateRelativeRectTransformBounds(mapContent, room.Transform));
            }
            else
            {
                _visibleBounds = RectTransformUtility.CalculateRelativeRectTransformBounds(mapContent, room.Transform);
                _isBoundsInitialized = true;
            }
            _visibleZone.localPosition = _visibleBounds.center;
            _visibleZone.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _visibleBounds.size.x);
            _visibleZone.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _visibleBounds.size.y);
        }

        private void CentrateScrollOnRoom(RectTransform room)
        {
            room.SetPivot();
            // The content moves by the negative of the room's local position, so a room at (400,
            // -120) sets the content to (-400, 120).
            mapContent.transform.localPosition = -room.transform.localPosition;
        }

        public void OnBattleStarted()
        {
            // _inBattle blocks escape, inventory, the Space click and panning in Update.
            // OnBattleEnded and OnRaidEnded both clear it.
            _inBattle = true;
        }

        public void OnBattleEnded()
        {
            _inBattle = false;
        }

        public void OnRaidEnded()
        {
            _inBattle = false;
        }
    }
}
