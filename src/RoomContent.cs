/*
 * RoomContent shows what a room holds and switches between item, ambush, corpse, terminal, box,
 * start, finish and empty presentations. Init must run first: it keeps a private copy of the
 * monster positions that InitAmbush consumes. Each Init* method sets up the icon or effects and
 * assigns Type last; all except InitAmbush first remove earlier monster points. The Type setter
 * picks the cursor mode for the content. While an ambush is active, a coroutine started in
 * OnEnable periodically makes a random monster point show a mumble.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class RoomContent : MonoBehaviour
    {
        public Transform LabelsParent => _labelsParent;

        [SerializeField] private Image _icon;
        [SerializeField] private Transform _labelsParent;
        [SerializeField] private FxArrow _fxStartRoomArrow;
        [SerializeField] private FxAnimatedItem _fxAnimatedItem;
        [SerializeField] private SpriteHolder _monsterSpHolder;
        [SerializeField] private SpriteHolder _corpseSpHolder;
        [SerializeField] private Sprite _finishRoomIconSprite;
        [SerializeField] private MonsterPoint _monsterPointPrefab;
        [SerializeField] private CursorHandler _cursorHandler;

        private FxAnimatedItem _animatedItemInst;
        private FxArrow _startRoomArrow;
        private List<Vector2> _monsterPositions;
        private readonly List<MonsterPoint> _instantiatedPoints = new List<MonsterPoint>();
        private ContentType _type;
        private Coroutine _mumblingCoroutine;

        /// <summary>
        /// The setter maps each content type to a cursor mode and throws
        /// ArgumentOutOfRangeException for any value not listed, so a new ContentType needs a case
        /// here.
        /// </summary>
        public ContentType Type
        {
            get { return _type; }
            private set
            {
                _type = value;
                switch (value)
                {
                    case ContentType.Start:
                    case ContentType.Empty:
                        _cursorHandler.Mode = CursorMode.Normal;
                        break;
                    case ContentType.Finish:
                        _cursorHandler.Mode = CursorMode.Loading;
                        break;
                    case ContentType.Ambush:
                        _cursorHandler.Mode = CursorMode.Attack;
                        break;
                    case ContentType.Item:
                    case ContentType.Corpse:
                    case ContentType.Box:
                    case ContentType.HealTerminal:
                    case ContentType.AmmoTerminal:
                    case ContentType.AntidoteTerminal:
                        _cursorHandler.Mode = CursorMode.Take;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(value), value, null);
                }
            }
        }

        private ExplorableType ExplorableType { get; set; }

        private static void SetSprite(Image img, string spName, SpriteHolder spHolder)
        {
            img.sprite = spHolder.GetSprite(spName);
            img.SetNativeSize();
        }

        private static void SetSprite(Image img, Sprite sp)
        {
            img.sprite = sp;
            img.SetNativeSize();
        }

        /// <summary>
        /// Copying the list means that removing positions in InitAmbush leaves the caller's list
        /// untouched.
        /// </summary>
        public void Init(ExplorableType type, List<Vector2> monsterPositions)
        {
            _monsterPositions = new List<Vector2>(monsterPositions);
            ExplorableType = type;
        }

        /// <summary>
        /// The icon stays enabled but fully transparent and acts as the parent of the animated item
        /// effect, whose sprite is looked up as "item_" plus the lower-cased item name.
        /// </summary>
        public void InitItem(string itemName)
        {
            ClearMonsterPoints();
            _icon.enabled = true;
            var fxItem = Instantiate<FxAnimatedItem>(_fxAnimatedItem);
            fxItem.transform.SetParent(_icon.transform, false);
            _icon.color = new Color(0f, 0f, 0f, 0f);
            SetSprite(fxItem.itemIcon, Sprites.GetSprite("item_" + itemName.ToLower()));
            _animatedItemInst = fxItem;
            fxItem.Animate();
            Type = ContentType.Item;
        }

        /// <summary>
        /// Spawns one monster point per monster type, but never more than the remaining positions.
        /// Each point takes a random position that is then removed, so no two points share one.
        /// Example: three types and two positions yield two points and leave the position list
        /// empty for any later call.
        /// </summary>
        public void InitAmbush(List<MonsterType> monsterTypes)
        {
            _icon.enabled = false;
            var rt = _icon.GetComponent<RectTransform>();
            var positionsCount = _monsterPositions.Count;
            for (var i = 0; i < monsterTypes.Count && i < positionsCount; i++)
            {
                var monsterType = monsterTypes[i];
                var monsterPoint = Instantiate<MonsterPoint>(_monsterPointPrefab);
                var rnd = UnityEngine.Random.Range(0, _monsterPositions.Count);
                var point = _monsterPositions.ElementAt(rnd);
                _monsterPositions.RemoveAt(rnd);
                monsterPoint.Init(monsterType, rt, point);
                _instantiatedPoints.Add(monsterPoint);
            }
            Type = ContentType.Ambush;
        }

        /// <summary>
        /// Switching away from an ambush spawns blood at each monster point before it is removed.
        /// The Image component is destroyed, not its GameObject, and the labels parent goes too,
        /// which OnDestroy's null check allows for.
        /// </summary>
        public void InitEmpty()
        {
            ClearMonsterPoints(Type == ContentType.Ambush);
            _icon.enabled = false;
            _icon.name = "emptyIcon";
            if (_animatedItemInst != null) Destroy(_animatedItemInst.gameObject);
            if (_startRoomArrow != null) Destroy(_startRoomArrow.gameObject);
            Destroy(_icon);
            Destroy(_labelsParent.gameObject);
            Type = ContentType.Empty;
        }

        public void InitCorpse(string corpseName)
        {
            // Switching away from an ambush spawns blood at each monster point, the same as in
            // InitEmpty.
            ClearMonsterPoints(Type == ContentType.Ambush);
            _icon.enabled = true;
            SetSprite(_icon, corpseName, _corpseSpHolder);
            Type = ContentType.Corpse;
        }

        /// <summary>
        /// Maps the terminal type to a sprite suffix such as "terminal_ammo"; the given value also
        /// becomes Type.
        /// </summary>
        public void InitTerminal(ContentType terminalType)
        {
            ClearMonsterPoints();
            var terminalName = string.Empty;
            switch (terminalType)
            {
                case ContentType.HealTerminal:
                    terminalName = "health";
                    break;
                case ContentType.AmmoTerminal:
                    terminalName = "ammo";
                    break;
                case ContentType.AntidoteTerminal:
                    terminalName = "antidote";
                    break;
            }
            _icon.enabled = true;
            SetSprite(_icon, Sprites.GetSprite("terminal_" + terminalName));
            Type = terminalType;
        }

        public void InitBox(string boxName)
        {
            ClearMonsterPoints();
            _icon.enabled = true;
            SetSprite(_icon, Sprites.GetSprite(boxName));
            Type = ContentType.Box;
        }

        /// <summary>
        /// Start and finish rooms both show the arrow under the labels parent; only the finish room
        /// shows an icon.
        /// </summary>
        public void InitStartRoom()
        {
            ClearMonsterPoints();
            InitArrow();
            _icon.enabled = false;
            Type = ContentType.Start;
        }

        public void InitFinish()
        {
            ClearMonsterPoints();
            InitArrow();
            _icon.enabled = true;
            SetSprite(_icon, _finishRoomIconSprite);
            Type = ContentType.Finish;
        }

        private void InitArrow()
        {
            var arrow = Instantiate(_fxStartRoomArrow);
            arrow.transform.SetParent(_labelsParent.transform, false);
            // Places the arrow 24 units above its anchor inside the labels parent.
            arrow.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 24);
            _startRoomArrow = arrow;
        }

        /// <summary>
        /// Stops the mumbling coroutine before destroying the points it picks from, and empties the
        /// list so the next Init starts clean. With spawnParticles, blood is spawned at each
        /// point's transform first.
        /// </summary>
        private void ClearMonsterPoints(bool spawnParticles = false)
        {
            if (_mumblingCoroutine != null) StopCoroutine(_mumblingCoroutine);
            foreach (var monsterPoint in _instantiatedPoints)
            {
                if (spawnParticles) ParticleManager.Instance.SpawnBloodParticles(monsterPoint.GetComponent<Transform>());
                Destroy(monsterPoint.gameObject);
            }
            _instantiatedPoints.Clear();
        }

        /// <summary>
        /// Only an ambush mumbles, and only OnEnable starts it, so an ambush set up while the
        /// object is already active begins mumbling after its next enable. Unity stops the
        /// coroutine when the GameObject is deactivated.
        /// </summary>
        private void OnEnable()
        {
            if (Type == ContentType.Ambush)
            {
                _mumblingCoroutine = StartCoroutine(MumblingCoroutine());
            }
        }

        /// <summary>
        /// Waits 3 to 18 seconds, then repeats forever: a random point shows its mumble, the
        /// coroutine waits for the time ShowMumble returns, then pauses another 5 to 30 seconds.
        /// </summary>
        private IEnumerator MumblingCoroutine()
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 18f));
            while (true)
            {
                var point = _instantiatedPoints.GetRandomElement();
                yield return new WaitForSeconds(point.ShowMumble());
                yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 30f));
            }
        }

        /// <summary>
        /// The labels parent is destroyed with the content; the check skips it once InitEmpty has
        /// already removed it.
        /// </summary>
        private void OnDestroy()
        {
            if (_labelsParent != null)
                Destroy(_labelsParent.gameObject);
        }
    }
}
