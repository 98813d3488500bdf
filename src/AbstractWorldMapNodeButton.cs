/*
 * Runs one clickable world-map node tied to a raid id. SetActualRaidId compares that id with the
 * current raid id and switches the node between the actual, passed and locked looks. Show and Hide
 * fade a child CanvasGroup with DOTween, or switch the object on or off at once. Init must run
 * before SetActualRaidId, and SetWorldMapScreen must supply the screen that gates clicks and is
 * told of destruction. When a 2D collider enters, the node reports its destruction, fires the
 * "Explode" animator trigger and spawns a BurningMan under the screen's backgrounds.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AlvoRo
{
    public abstract class AbstractWorldMapNodeButton : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// SetActualRaidId picks the state: Actual for the current raid, Passed for lower ids and
        /// Locked for higher ids.
        /// </summary>
        public enum WorldMapNodeState
        {
            Actual,
            Passed,
            Locked
        }

        public int RaidId { get; private set; }
        public bool IsDestructed { get; private set; }

        /// <summary>
        /// Subclasses can override this to keep the arrow hidden even while the node is actual.
        /// </summary>
        protected virtual bool ShowFxArrow => true;

        protected WorldMapNodeState State { get; private set; }
        protected WorldMapScreen WorldMapScreen { get; private set; }

        [SerializeField]
        private Image _background;
        [SerializeField]
        protected TextMeshProUGUI _text;
        [SerializeField]
        private FxArrow _arrow;
        [SerializeField]
        private Sprite _passedRaidSprite;
        [SerializeField]
        private Sprite _actualRaidSprite;
        [SerializeField]
        private Sprite _lockedRaidSprite;

        /// <summary>
        /// Set on the first accepted click and never cleared, so OnClick runs at most once per node
        /// instance.
        /// </summary>
        private bool _isClicked;

        /// <summary>
        /// Assign the fields before checking them, because the check reads RaidId and IsDestructed.
        /// </summary>
        public void Init(int raidId, bool isDestructed)
        {
            IsDestructed = isDestructed;
            RaidId = raidId;

            // Nodes past the last node and nodes that have already been destroyed are switched off
            // at once.
            if (RaidId > WorldMapSettings.LastNodeIndex || IsDestructed)
            {
                // Instant hiding deactivates the GameObject directly, so no fade tween is started
                // for nodes that start out hidden.
                Hide(true);
            }
        }

        /// <summary>
        /// With actualRaidId 5, node 5 becomes actual, node 3 becomes passed and node 7 becomes
        /// locked.
        /// </summary>
        public void SetActualRaidId(int actualRaidId)
        {
            if (RaidId == actualRaidId)
            {
                MakeActual();
            }
            else if (RaidId < actualRaidId)
            {
                MakePassed();
            }
            else
            {
                MakeLocked();
            }
        }

        public virtual void MakeActual()
        {
            _arrow.gameObject.SetActive(ShowFxArrow);

            _background.sprite = _actualRaidSprite;
            
            if (_text != null)
            {
                // The actual node shows no number, while passed and locked nodes show their
                // RaidId.
                _text.text = string.Empty;
            }

            State = WorldMapNodeState.Actual;
        }

        public virtual void MakePassed()
        {
            _arrow.gameObject.SetActive(false);

            _background.sprite = _passedRaidSprite;
            
            if (_text != null)
            {
                _text.text = RaidId.ToString();
            }

            State = WorldMapNodeState.Passed;
        }

        public virtual void MakeLocked()
        {
            _arrow.gameObject.SetActive(false);

            _background.sprite = _lockedRaidSprite;
            
            if (_text != null)
            {
                _text.text = RaidId.ToString();
            }

            State = WorldMapNodeState.Locked;
        }

        public void Hide(bool instant = false)
        {
            if (instant)
            {
                gameObject.SetActive(false);
            }
            else
            {
                // Passing true also finds a CanvasGroup on an inactive child. If no group exists,
                // a non-instant Hide leaves the node visible.
                var group = GetComponentInChildren<CanvasGroup>(true);
                if (group != null)
                {
                    // Killing tweens on the group first stops a running Show fade from fighting
                    // this 0.5 second fade-out.
                    DOTween.Kill(group);
                    group.DOFade(0f, 0.5f)
                         .SetEase(Ease.Linear)
                         .OnComplete(() =>
                                     {
                                         // Unity's overloaded null check is true if the node was
                                         // destroyed before the fade finished, which skips
                                         // SetActive on a dead object.
                                         if (gameObject != null)
                                         {
                                             gameObject.SetActive(false);
                                         }
                                     });
                }
            }
        }

        public void Show(bool instant)
        {
            // Activate first so a hidden node can be seen. The fade then runs from the group's
            // current alpha up to 1 over one second.
            gameObject.SetActive(true);
            var group = GetComponentInChildren<CanvasGroup>(true);
            if (group != null)
            {
                DOTween.Kill(group);
                if (instant)
                {
                    group.alpha = 1;
                }
                else
                {
                    group.DOFade(1f, 1f).SetEase(Ease.Linear);
                }
            }
        }

        public virtual void SetWorldMapScreen(WorldMapScreen worldMapScreen)
        {
            WorldMapScreen = worldMapScreen;
        }

        protected abstract void OnClick();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_isClicked)
            {
                return;
            }

            // Clicks dropped while the screen has NodesLocked do not set _isClicked, so the node
            // can still be clicked later.
            if (WorldMapScreen != null && WorldMapScreen.NodesLocked)
            {
                return;
            }

            _isClicked = true;

            OnClick();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // This guard makes destruction happen once per node, even if several colliders enter
            // or the node was already marked destroyed in Init.
            if (IsDestructed)
            {
                return;
            }

            IsDestructed = true;

            // WorldMapScreen is used here without a null check, so SetWorldMapScreen must have run
            // before any collision.
            WorldMapScreen.OnNodeDestructed(RaidId);

            GetComponent<Animator>().SetTrigger("Explode");

            ShowBurningMan();
        }

        private void ShowBurningMan()
        {
            // The screen is fetched from ScreenManager rather than from the WorldMapScreen
            // property. If no screen is found, no figure is spawned.
            var worldMapScreen = ScreenManager.Instance.GetScreen<WorldMapScreen>();
            if (worldMapScreen == null)
            {
                return;
            }

            var burningManPrefab = Resources.Load<BurningMan>("Prefabs/BurningMan");

            var parent = worldMapScreen.Backgrounds;
            Instantiate(burningManPrefab, transform.position, Quaternion.identity, parent);
        }
    }
}
