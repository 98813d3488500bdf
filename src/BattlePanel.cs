/*
 * Drives one panel on the battle board that can show a living monster, a corpse or an item, and
 * raises events when it is clicked or finishes being removed. Each content Init first calls
 * PrepareForNextUse, which returns the panel to a neutral state, so one instance can be reused for
 * different content. A click on the panel raises OnPanelPressed with its Id and mouse button
 * unless a removal is running, while the content button raises OnContentIconPressed. Remove runs a
 * white flash and a vertical collapse in a coroutine, then raises OnCompleteRemoving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AlvoRo
{
    public class BattlePanel : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// The events start with empty handlers, so they can be invoked without a null check even
        /// when nothing has subscribed.
        /// </summary>
        public event Action<int, PointerEventData.InputButton> OnPanelPressed = (a, b) => { };
        public event Action<int, BattlePanel> OnContentIconPressed = (a, b) => { };
        public event Action<BattlePanel> OnCompleteRemoving = a => { };

        public Image contentIcon;

        [SerializeField]
        private Image background;
        [SerializeField]
        private Image whitefade;
        [SerializeField]
        private TextMeshProUGUI caption;
        [SerializeField]
        private Image bar;
        [SerializeField]
        private NymericBar nymericBar;
        [SerializeField]
        private SpriteHolder monsterSpHolder;
        [SerializeField]
        private SpriteHolder corpseSpHolder;
        [SerializeField]
        private SpriteHolder panelsSpHolder;
        [SerializeField]
        private Button contentButton;
        [SerializeField]
        private HealthBar _healthBar;
        [SerializeField]
        private RectTransform _abilitiesParent;
        [SerializeField]
        private AbilityIcon _abilityIconPrefab;
        [SerializeField]
        private AttackIcon _attackIcon;
        [SerializeField]
        private CursorHandler _cursorHandler;
        [SerializeField]
        private Animator _freezeAnimator;
        [SerializeField]
        private RectTransform _fxRoot;
        [SerializeField]
        private ParticleSystem _smokeParticles;
        [SerializeField]
        private ParticleSystem _sparkParticles;

        /// <summary>
        /// Built once in Start as a paused sequence with auto-kill off, so LongPressFeedback can
        /// replay it any number of times; it is killed only in OnDestroy.
        /// </summary>
        private Sequence _whiteBlickSequence;
        /// <summary>
        /// Holds whichever removal tween is running; each tween's OnKill sets it back to null,
        /// which also happens when the tween completes and DOTween auto-kills it.
        /// </summary>
        private Tweener _blickTweener;
        private Tweener _moveTweener;
        /// <summary>
        /// Set while ProcessRemove runs so clicks are ignored, and cleared again by
        /// PrepareForNextUse.
        /// </summary>
        private bool _isRemoving;
        private readonly List<AbilityIcon> _abilityIcons = new List<AbilityIcon>();

        public int Id { get; private set; }
        /// <summary>
        /// Reports MonsterType.None both for panels without an avatar and for panels whose avatar
        /// is no longer alive.
        /// </summary>
        public MonsterType MonsterType => MonsterAvatar != null && MonsterAvatar.IsAlive ? MonsterAvatar.MonsterType : MonsterType.None;
        public MonsterAvatar MonsterAvatar { get; private set; }

        private void Start()
        {
            contentButton.onClick.AddListener(OnContentButtonClicked);

            // Two yoyo loops of 0.08 s fade the white overlay up to opaque and back, a 0.16 s
            // flash starting from the alpha 0 that PrepareForNextUse sets.
            _whiteBlickSequence = DOTween.Sequence().Pause().SetAutoKill(false);
            _whiteBlickSequence.Append(whitefade.DOColor(new Color(1, 1, 1, 1), 0.08f).SetLoops(2, LoopType.Yoyo));
        }

        private void OnDestroy()
        {
            _whiteBlickSequence.SafeKill();
        }

        private void OnContentButtonClicked()
        {
            OnContentIconPressed.Invoke(Id, this);
        }

        public void Init(int id)
        {
            Id = id;

            PrepareForNextUse();
        }

        /// <summary>
        /// Uses the avatar's Id, so click events from a monster panel report that Id. The
        /// lower-case monster type name is the key for both the unit sprite and the localized
        /// caption.
        /// </summary>
        public void Init(MonsterAvatar monsterAvatar)
        {
            Init(monsterAvatar.Id);

            _healthBar.SetModel(monsterAvatar);
            MonsterAvatar = monsterAvatar;
            var monster = Monsters.Instance[monsterAvatar.MonsterType];
            var key = monster.Type.ToString().ToLower();

            bar.gameObject.SetActive(true);

            contentIcon.sprite = monsterSpHolder.GetSprite("unit_" + key);
            contentIcon.transform.localPosition = new Vector3(contentIcon.transform.localPosition.x, 0);
            contentIcon.SetNativeSize();

            caption.text = LocalizationManager.Instance.Get("monster." + key);

            ClearAbilities();

            _attackIcon.Clear();
            _attackIcon.Init(monsterAvatar);

            // One icon is created per ability under _abilitiesParent, which is shown again because
            // RemoveAbilities may have hidden it on an earlier use.
            foreach (var ability in monsterAvatar.Abilities)
            {
                var abilityIcon = Instantiate(_abilityIconPrefab, _abilitiesParent, false);
                abilityIcon.Init(ability);

                _abilityIcons.Add(abilityIcon);
            }
            _abilitiesParent.gameObject.SetActive(true);

            // The first matching trait wins, in the order poison, freeze, resurrect, double shell,
            // minion spawner; a monster that is both poisonous and can freeze gets the poison
            // background.
            string spriteName;
            if (monster.HasPoisonousAttacks)
            {
                spriteName = "battlepanel_poisonmonster";
            }
            else if (monster.CanFreezeWeapon)
            {
                spriteName = "battlepanel_freezemonster";
            }
            else if (monster.CanRessurectAllies)
            {
                spriteName = "battlepanel_ressurectmonster";
            }
            else if (monster.IsDoubleShell)
            {
                spriteName = "battlepanel_doubleshellmonster";
            }
            else if (monster.CanSpawnMinions)
            {
                spriteName = "battlepanel_minionspawnermonster";
            }
            else
            {
                spriteName = "battlepanel_monster";
            }

            background.sprite = panelsSpHolder.GetSprite(spriteName);
            _cursorHandler.Mode = CursorMode.Attack;
            // Only monster panels re-enable the content button, since PrepareForNextUse disables
            // it for every kind of content.
            contentButton.enabled = true;
        }

        public void InitCorpse()
        {
            PrepareForNextUse();

            background.sprite = panelsSpHolder.GetSprite("battlepanel_corpse");

            // Random.Range with integers excludes the upper bound, so this picks one of corpse1 to
            // corpse7.
            contentIcon.sprite = corpseSpHolder.GetSprite("corpse" + UnityEngine.Random.Range(1, 8));
            contentIcon.transform.localPosition = new Vector3(contentIcon.transform.localPosition.x, 3f);
            contentIcon.SetNativeSize();

            caption.text = LocalizationManager.Instance.Get("item.corpse");

            _cursorHandler.Mode = CursorMode.Take;
        }

        public void Init(ItemType itemType)
        {
            PrepareForNextUse();

            var item = Items.Instance[itemType];
            var key = itemType.ToString().ToLower();

            // Item panels hide the content button entirely, so it cannot be clicked to raise
            // OnContentIconPressed.
            contentButton.gameObject.SetActive(false);

            contentIcon.sprite = Sprites.GetSprite("item_" + key);
            contentIcon.transform.localPosition = new Vector3(contentIcon.transform.localPosition.x, 0);
            contentIcon.SetNativeSize();


            // Only ammo, medkits and credits set a background and show the numeric bar; for other
            // kinds the bar stays hidden from PrepareForNextUse. A medkit of value 25 shows "+25"
            // in a green tint.
            if (item.Kind == ItemKind.Ammo)
            {
                background.sprite = panelsSpHolder.GetSprite("battlepanel_ammo");
                nymericBar.gameObject.SetActive(true);
                nymericBar.Init("icon_ammo_" + item.GetAmmoType().ToString().ToLower(), item.Value.ToString(), new Color(1, 1, 1, 1));
            }
            else if (item.Kind == ItemKind.Medkit)
            {
                background.sprite = panelsSpHolder.GetSprite("battlepanel_medkit");
                nymericBar.gameObject.SetActive(true);
                nymericBar.Init("icon_health", $"+{item.Value}", new Color(0.72f, 0.97f, 0.09f, 1));
            }
            else if (item.Kind == ItemKind.Credits)
            {
                background.sprite = panelsSpHolder.GetSprite("battlepanel_credits");
                nymericBar.gameObject.SetActive(true);
                nymericBar.Init("icon_credits", item.Value.ToString(), new Color(1, 1, 1, 1));
            }

            caption.text = LocalizationManager.Instance.Get("item." + key);

            _cursorHandler.Mode = CursorMode.Take;
        }

        /// <summary>
        /// Killing the previous tween first keeps moves from stacking; the new 0.8 s tween starts
        /// from wherever the panel is now, so an interrupted move carries on toward the new target.
        /// </summary>
        public void Move(float y)
        {
            if (_moveTweener != null)
            {
                _moveTweener.Kill();
            }

            _moveTweener = transform.DOLocalMoveY(y, 0.8f).OnKill(() =>
            {
                _moveTweener = null;
            });
        }

        /// <summary>
        /// Only hides the icons; they stay in _abilityIcons until the next reset clears them.
        /// </summary>
        public void RemoveAbilities()
        {
            _abilitiesParent.gameObject.SetActive(false);
        }

        public void SetFreeze(bool active)
        {
            _freezeAnimator.SetBool("IsFrozen", active);
        }

        /// <summary>
        /// First throws InvalidOperationException if the monster Init created no icon for that
        /// ability.
        /// </summary>
        public void BlickAbility(AbilityType ability)
        {
            _abilityIcons.First(x => x.AbilityType == ability).Blick();
        }

        /// <summary>
        /// Passes the pressed mouse button along with the panel Id; ignored while a removal is
        /// running.
        /// </summary>
        public void OnPointerClick(PointerEventData e)
        {
            if (_isRemoving)
            {
                return;
            }

            OnPanelPressed(Id, e.button);
        }

        public void LongPressFeedback()
        {
            _whiteBlickSequence.Restart();
        }

        public void Remove()
        {
            StartCoroutine(ProcessRemove());
        }

        /// <summary>
        /// Pausing the long-press sequence keeps it from competing with the removal flash on
        /// whitefade. The flash goes from transparent to opaque white in 0.08 s, then the panel
        /// collapses vertically in 0.13 s, about 0.21 s in all, and stays opaque and flat until
        /// PrepareForNextUse restores it.
        /// </summary>
        private IEnumerator ProcessRemove()
        {
            _isRemoving = true;

            if (_blickTweener != null)
            {
                _blickTweener.Kill();
            }

            _whiteBlickSequence.Pause();

            whitefade.color = new Color(1, 1, 1, 0);
            _blickTweener = whitefade.DOColor(new Color(1, 1, 1, 1), 0.08f).OnKill(() =>
            {
                _blickTweener = null;
            });
            yield return _blickTweener.WaitForCompletion();

            // Scale is set to 1 first so the collapse always runs over the full height.
            transform.localScale = new Vector3(1, 1, 1);
            _blickTweener = transform.DOScaleY(0, 0.13f).OnKill(() =>
            {
                _blickTweener = null;
            });
            yield return _blickTweener.WaitForCompletion();

            OnCompleteRemoving(this);
        }

        /// <summary>
        /// Neutral state shared by every Init path: content button disabled, attack icon and
        /// ability icons cleared, removal tween stopped, freeze off, both bars hidden, full scale,
        /// transparent flash and clicks allowed again.
        /// </summary>
        private void PrepareForNextUse()
        {
            contentButton.enabled = false;
            _attackIcon.Clear();
            _blickTweener.SafeKill();
            SetFreeze(false);

            contentButton.gameObject.SetActive(true);

            bar.gameObject.SetActive(false);
            nymericBar.gameObject.SetActive(false);

            transform.localScale = new Vector3(1, 1, 1);

            whitefade.color = new Color(1, 1, 1, 0);

            _isRemoving = false;

            ClearAbilities();
        }

        /// <summary>
        /// Calls Deinit on each icon from the previous content before emptying the list for the
        /// next fill.
        /// </summary>
        private void ClearAbilities()
        {
            foreach (var ability in _abilityIcons)
            {
                ability.Deinit();
            }

            _abilityIcons.Clear();
        }

        /// <summary>
        /// Each effect is a fresh copy under _fxRoot, destroyed after 2 s here and 3 s for sparks,
        /// so overlapping calls each get their own particles.
        /// </summary>
        public void PlayMorphAnimation()
        {
            var particle = Instantiate(_smokeParticles, _fxRoot);
            particle.Play();
            Destroy(particle.gameObject, 2);
        }

        public void PlaySparksAnimation()
        {
            var particle = Instantiate(_sparkParticles, _fxRoot);
            particle.Play();
            Destroy(particle.gameObject, 3);
        }
    }
}
