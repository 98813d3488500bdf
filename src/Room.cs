/*
 * Room drives one map tile. Initialize copies a map element's type, id and settings and places the
 * tile. InitVisual then sets the sprites, an optional light, a loaded animation and its colours,
 * so Initialize has to come first. A left click that has not turned into a drag flashes the blick
 * image, plays a sound chosen by content type and raises RoomClicked, while drag events are handed
 * to the ScrollMap so dragging over a tile scrolls the map. HideRoom and ShowRoom switch the tile
 * and every GameObject in partsToHide on or off together and keep IsVisible in step.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AlvoRo
{
    public class Room : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public bool IsVisible { get; private set; }
        [SerializeField] public Image icon;
        [SerializeField] public Image blick;
        [SerializeField] private List<GameObject> partsToHide;
        [SerializeField] private SpriteHolder roomSpHolder;
        [SerializeField] private FxRoomLight fxRoomLight;
        [SerializeField] private RoomContent _content;
        public RoomContent Content => _content;

        private Tweener _blickTweener;
        /// <summary>
        /// Starting from an empty delegate lets OnPointerClick raise the event without a null
        /// check.
        /// </summary>
        public event Action<Room> RoomClicked = delegate { };
        public RectTransform Transform { get; private set; }
        public RectTransform Animations { get; private set; }

        /// <summary>
        /// Set only for InnerRoom tiles; it makes ExploreFeedback skip the flash.
        /// </summary>
        private bool _isInner;
        private ContentType ContentType => Content.Type;
        public ExplorableType Type { get; private set; }
        public int RoomId { get; private set; }
        private Explorable Explorable { get; set; }

        private ExplorableSettings _settings;
        private ScrollMap _scrollMap;

        /// <summary>
        /// Stores the data before placing the tile, because InitSizeAndPosition reads _settings,
        /// Type and Explorable; Content receives its own copy of the monster positions here for
        /// later ambush spawning.
        /// </summary>
        public void Initialize(Explorable explorable, ScrollMap scrollMap)
        {
            Explorable = explorable;
            _settings = explorable.Settings;
            Type = explorable.Type;
            RoomId = explorable.Id;
            InitSizeAndPosition();
            Content.Init(Type, Explorable.Settings.MonsterPositions);
            _scrollMap = scrollMap;
        }

        /// <summary>
        /// Sizes the rect from the settings, then maps the grid cell to local coordinates at 16
        /// units per cell, with Y counted down from ShellFormer.CanvasHeight, plus a fixed offset
        /// for the two junction types. Example: X=3, Y=10, CanvasHeight 50 and a default type give
        /// (48, 640, 0).
        /// </summary>
        private void InitSizeAndPosition()
        {
            var rt = GetComponent<RectTransform>();
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _settings.RectWidth);
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _settings.RectHeight);
            Vector2 fix;

            switch (Type)
            {
                case ExplorableType.JunctionHoriz:
                    fix = new Vector2(-4, -16);
                    break;
                case ExplorableType.JunctionVert:
                    fix = new Vector2(0, -20);
                    break;
                default:
                    fix = Vector2.zero;
                    break;
            }

            transform.localPosition = new Vector3(Explorable.X * 16 + fix.x, (ShellFormer.CanvasHeight - Explorable.Y) * 16 + fix.y, 0);
        }

        /// <summary>
        /// The icon takes the light colour first because ColorAnimations reads icon.color and
        /// copies it onto the animation layers; for InnerRoom, InitRoom replaces it with a
        /// transparent colour before that copy, so those layers get the transparent colour instead.
        /// </summary>
        public void InitVisual(Color lightColor)
        {
            icon.color = lightColor;
            string roomIconName = Type.ToString();
            InitIcons(roomIconName);
            if (Type.IsJunction()) InitJunction();
            else if (Type.IsSmallRoom()) InitRoom();
            else if (Type.IsHall()) InitHall();
            else if (Type.IsCorridor()) InitCorridor();
            // Only these hall and wide-corridor types get an extra light sprite, named after the
            // type with a "_light" suffix.
            switch (Type)
            {
                case ExplorableType.Hall:
                case ExplorableType.RombHall:
                case ExplorableType.CenterHall:
                case ExplorableType.MegaHall:
                case ExplorableType.WideLittleCorridorHoriz:
                case ExplorableType.WideSmallCorridorHoriz:
                case ExplorableType.WideLargeCorridorHoriz:
                case ExplorableType.WideLittleCorridorVert:
                    InitLight(roomIconName);
                    break;
            }

            InitAnimation();
            ColorAnimations();
        }

        /// <summary>
        /// Collects the Image components under the animation object, inactive ones included, and
        /// colours the first, second and third by the Main, Submain and Lamps flags; it needs
        /// InitAnimation to have set Animations and expects at least three images wherever a flag
        /// is on.
        /// </summary>
        public void ColorAnimations()
        {
            Color lightColor = icon.color;
            Image[] animationImages = Animations.GetComponentsInChildren<Image>(true);
            
            if (_settings.Main) animationImages[0].color = lightColor;
            if (_settings.Submain) animationImages[1].color = lightColor;
            if (_settings.Lamps) animationImages[2].color = lightColor;
        }

        /// <summary>
        /// For InnerRoom the icon becomes fully transparent and gets the feedback sprite, and
        /// _isInner turns off explore feedback.
        /// </summary>
        private void InitRoom()
        {
            switch (Type)
            {
                case ExplorableType.InnerRoom:
                    _isInner = true;
                    icon.color = new Color(1, 1, 1, 0);
                    icon.sprite = roomSpHolder.GetSprite("Room_feedback");
                    break;
            }
        }

        /// <summary>
        /// Only MegaHall icons stop taking raycasts; other halls keep receiving pointer events.
        /// </summary>
        private void InitHall()
        {
            switch (Type)
            {
                case ExplorableType.MegaHall:
                    icon.raycastTarget = false;
                    break;
            }
        }

        /// <summary>
        /// Junction icons let pointer events pass through and are renamed.
        /// </summary>
        private void InitJunction()
        {
            icon.raycastTarget = false;
            icon.name = "corridorIcon";
        }

        private void InitCorridor()
        {
            icon.raycastTarget = false;
        }

        /// <summary>
        /// Inner rooms never flash when explored.
        /// </summary>
        public void ExploreFeedback()
        {
            if (!_isInner) PressFeedback();
        }

        /// <summary>
        /// Rooms with empty content never flash. Otherwise the previous fade is stopped, the blick
        /// jumps to full opacity and fades to 0.3 over 0.15 seconds; OnKill clears the field so a
        /// finished or killed tween is not touched again.
        /// </summary>
        private void PressFeedback()
        {
            if (ContentType == ContentType.Empty) return;

            _blickTweener.SafeKill();
            blick.color = new Color(1, 1, 1, 1);
            _blickTweener = blick
                .DOFade(0.3f, 0.15f)
                .OnComplete(PressFeedbackCompleted)
                .OnKill(() => _blickTweener = null);
        }

        /// <summary>
        /// After the fade the blick is hidden. On junctions and empty-content rooms its GameObject
        /// is destroyed, which is why OnDestroy checks blick against null.
        /// </summary>
        private void PressFeedbackCompleted()
        {
            blick.color = new Color(1, 1, 1, 0);
            if (Type.IsJunction() || ContentType == ContentType.Empty) Destroy(blick.gameObject);
        }

        /// <summary>
        /// Corpse plays the search sound, Box the box attack and the other listed types the button
        /// click; any unlisted content type stays silent.
        /// </summary>
        private void SoundPressFeedback()
        {
            switch (ContentType)
            {
                case ContentType.Corpse:
                    SoundManager.Instance.SearchItem();
                    break;
                case ContentType.Item:
                case ContentType.Empty:
                case ContentType.Start:
                case ContentType.Finish:
                case ContentType.Ambush:
                case ContentType.AmmoTerminal:
                case ContentType.HealTerminal:
                case ContentType.AntidoteTerminal:
                    SoundManager.Instance.ButtonClick();
                    break;
                case ContentType.Box:
                    SoundManager.Instance.BoxAttack();
                    break;
            }
        }

        /// <summary>
        /// Deactivates the tile itself as well as each listed part.
        /// </summary>
        public void HideRoom()
        {
            IsVisible = false;
            gameObject.SetActive(false);
            foreach (GameObject part in partsToHide)
            {
                part.SetActive(false);
            }
        }

        public void ShowRoom()
        {
            IsVisible = true;
            // For start or empty content and for junctions and corridors, the content object is
            // dropped from partsToHide for good, so this and every later Show/Hide call no longer
            // switches it.
            if (ContentType.EqualsAnyOf(ContentType.Start, ContentType.Empty) || Type.IsJunction() || Type.IsCorridor())
                partsToHide.Remove(Content.gameObject);
            gameObject.SetActive(true);
            foreach (GameObject part in partsToHide)
            {
                part.SetActive(true);
            }
        }

        private void Awake()
        {
            Transform = GetComponent<RectTransform>();
        }

        /// <summary>
        /// Tears down the icon, blick and content objects along with the tile. The null checks rely
        /// on Unity reporting an already destroyed object as null.
        /// </summary>
        private void OnDestroy()
        {
            _blickTweener.SafeKill();
            Destroy(icon.gameObject);
            if (blick != null) Destroy(blick.gameObject);
            if (Content != null) Destroy(Content.gameObject);
        }

        /// <summary>
        /// Loads the shared animation prefab and an animator controller whose path is built from
        /// the type name, then instantiates the prefab under the icon; zero offsets pin its edges
        /// to its anchors. Adding it to partsToHide makes Hide/Show switch it together with the
        /// tile.
        /// </summary>
        private void InitAnimation()
        {
            var animationPrefab = Resources.Load<GameObject>("Prefabs/RoomAnimation");
            var animationController = Resources.Load<RuntimeAnimatorController>("Animations/" + Type + "_controller");

            var parent = icon.GetComponent<RectTransform>();
            var animationInstance = Instantiate(animationPrefab, parent, false);
            var animationTransform = animationInstance.GetComponent<RectTransform>();

            animationTransform.offsetMax = Vector2.zero;
            animationTransform.offsetMin = Vector2.zero;

            animationInstance.GetComponent<Animator>().runtimeAnimatorController = animationController;
            Animations = animationTransform;
            partsToHide.Add(animationInstance);
        }

        private void InitLight(string lightIconName)
        {
            // The light is parented without keeping its world position, so it sits in the icon's
            // local space.
            var fxLightInstance = Instantiate(fxRoomLight);
            fxLightInstance.transform.SetParent(icon.transform, false);

            SetSprite(fxLightInstance.roomLight, lightIconName + "_light", roomSpHolder);
        }

        /// <summary>
        /// InnerRoom gets its icon sprite from InitRoom instead. The blick uses the settings'
        /// override sprite name, or "Room_feedback" when that name is null or empty.
        /// </summary>
        private void InitIcons(string roomIcon)
        {
            if (Type != ExplorableType.InnerRoom) SetSprite(icon, roomIcon, roomSpHolder);
            var blickName = Explorable.Settings.OverridenBlick;
            if (string.IsNullOrEmpty(blickName)) blickName = "Room_feedback";
            blick.sprite = roomSpHolder.GetSprite(blickName);
        }

        private static void SetSprite(Image img, string spName, SpriteHolder spHolder)
        {
            img.sprite = spHolder.GetSprite(spName);
            img.SetNativeSize();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Only a left-button press that is still click-eligible and ends within 16 pixels of where
        /// it started counts; the drag handlers clear eligibility. Example: a move of (10, 12) has
        /// a squared length of 244, under 256, so it clicks; (12, 12) gives 288 and is ignored.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!eventData.eligibleForClick) return;
            var distance = eventData.pressPosition - eventData.position;
            if (distance.sqrMagnitude > 16 * 16) return;
            PressFeedback();
            SoundPressFeedback();
            RoomClicked(this);
        }

        /// <summary>
        /// Drag events go to the ScrollMap set in Initialize, so a drag that starts on a room
        /// scrolls the map.
        /// </summary>
        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            _scrollMap.OnInitializePotentialDrag(eventData);
        }

        /// <summary>
        /// Clearing eligibleForClick here and in OnDrag stops OnPointerClick from firing when the
        /// drag is released.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            eventData.eligibleForClick = false;
            _scrollMap.OnBeginDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            eventData.eligibleForClick = false;
            _scrollMap.OnDrag(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _scrollMap.OnEndDrag(eventData);
        }
    }
}
