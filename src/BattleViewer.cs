/*
 * Shows a running battle as a vertical stack of pooled panels, one for each monster, corpse or
 * item id, and turns battle events into sounds, particles, flying text and panel changes. Init
 * subscribes to the battle, the avatar, the mercenary and the merc icon, and PrepareForNextUse
 * must later be called on the same battle to undo this and destroy the panels. A new panel appears
 * above the stack and slides to a slot set by its index in _panels. A removed panel leaves the
 * list at once, but it only returns to the pool, and the rest only restack, when it reports
 * removal complete. Show and Hide fade the canvas group and raise a midpoint event halfway through
 * the fade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using TMPro;

// ReSharper disable RedundantCast
// ReSharper disable RedundantDelegateCreation

namespace AlvoRo {
    public class BattleViewer : CommonScreen {
        /// <summary>
        /// Both the spacing between slots and the height added above the topmost panel when a new
        /// one spawns.
        /// </summary>
        private const float PanelHeight = 33f;

        [SerializeField] private WeaponPanel weaponPanel;
        [SerializeField] private Image levelBackground;

        [SerializeField] private IngameMercIcon mercIcon;

        [SerializeField] private SpriteHolder levelSpHolder;
        [SerializeField] private ObjectPool battlePanelObjectPool;
        [SerializeField] private Transform panelsParent;
        /// <summary>
        /// Base of the spawn height: a new panel starts at least PanelHeight above this value.
        /// </summary>
        [SerializeField] private float upperPanelY;
        /// <summary>
        /// Bottom of the stack: slot i rests at lowerPanelY + 33 * i + 16.5, so slot 0 is centred
        /// half a panel above it.
        /// </summary>
        [SerializeField] private float lowerPanelY;

        [SerializeField] private HealthBar _heroHealthBar;
        [SerializeField] private PerkBar _perkBar;

        [SerializeField] private TextMeshProUGUI nymericHeroHealth;

        [SerializeField] private Image bloodFade;
        [SerializeField] private CanvasGroup _canvasGroup;

        /// <summary>
        /// Each event starts with an empty handler, so raising it never needs a null check.
        /// </summary>
        public event Action<int, PointerEventData.InputButton> OnPanelPressed = (a, b) => { };
        public event Action Showed = () => { };
        public event Action Hid = () => { };
        public event Action MiddleShowed = () => { };
        public event Action MiddleHid = () => { };

        /// <summary>
        /// Assigned in Awake, so it refers to the most recently awakened viewer.
        /// </summary>
        public static BattleViewer Instance { get; private set; }

        private RaidData _raidData;
        private Battle _battle;

        /// <summary>
        /// List order is slot order; every lookup by id goes through this list, and it is null
        /// until Init runs.
        /// </summary>
        private List<BattlePanel> _panels;
        private Mercenary _mercenary;

        private void Awake() {
            Instance = this;
        }

        /// <summary>
        /// Must run before the battle raises any event, since every handler reads _panels and
        /// _raidData. The mercenary is kept in a field so PrepareForNextUse unsubscribes from the
        /// same object.
        /// </summary>
        public void Init(Battle battle) {
            _raidData = battle.RaidData;
            _battle = battle;
            _mercenary = _raidData.CurrentMerc;

            levelBackground.sprite = levelSpHolder.GetSprite("sector" + _raidData.CurrentLocation.Id);
            _panels = new List<BattlePanel>();

            _battle.OnMonsterAdded += OnMonsterAdded;
            _battle.OnMonsterRemoved += OnMonsterRemoved;
            _battle.OnMonsterTurnedIntoCorpse += OnMonsterTurnedIntoCorpse;
            _battle.OnCorpseRemoved += OnCorpseRemoved;
            _battle.OnItemAdded += OnItemAdded;
            _battle.OnItemGainedAndRemoved += OnItemGainedAndRemoved;
            _battle.OnPlayerCritAttacked += OnPlayerCritAttacked;
            _battle.OnPlayerMissed += OnPlayerMissed;
            _battle.OnMonsterHealed += OnMonsterHealed;
            _battle.OnMonsterStoleLife += OnMonsterStoleLife;
            _battle.OnMonsterUseAbility += OnMonsterUsedAbility;
            _battle.OnMonsterRessurected += OnMonsterRessurected;
            _battle.OnMonsterMutatedToSecondShell += OnMonsterMutatedToDoubleShell;
            _battle.OnPlayerEmptyAttacked += OnPlayerEmptyAttacked;
            _battle.OnPlayerAttacked += OnPlayerAttacked;
            _battle.OnFreezePlayerWeapon += OnFreezePlayerWeapon;
            _battle.OnAllAbilitiesRemoved += OnMonsterAllAbilitiesRemoved;
            _battle.OnMonsterFreezed += OnMonsterFreezed;
            _battle.OnItemTurnToMoney += OnItemTurnToMoney;
            _battle.OnMonsterTurnToMoney += OnMonsterTurnToMoney;
            _battle.OnMonsterAttacked += OnMonsterAttacked;

            mercIcon.Init(battle);
            mercIcon.PerkClicked += OnPerkClicked;
            
            weaponPanel.Init(battle);
            _heroHealthBar.SetModel(_raidData.CurrentAvatar);
            _perkBar.SetModel(_battle);
            // Draws the current health once before subscribing, so the label and blood overlay are
            // correct before the first change.
            OnCurrentHealthChanged(_battle.RaidData.CurrentAvatar.CurrentHealth, _battle.RaidData.CurrentAvatar.MaxHealth);
            _battle.RaidData.CurrentAvatar.CurrentHealthChanged += OnCurrentHealthChanged;
            
            _mercenary.ActiveWeaponChanged += _battle.UpdateWhiteBars;
            _mercenary.ActiveWeaponChanged += CheckTutorial;
        }

        /// <summary>
        /// Mirror of Init; the panels still in the list are destroyed outright here, not returned
        /// to the pool.
        /// </summary>
        public void PrepareForNextUse() {
            _battle.OnMonsterAdded -= OnMonsterAdded;
            _battle.OnMonsterRemoved -= OnMonsterRemoved;
            _battle.OnMonsterTurnedIntoCorpse -= OnMonsterTurnedIntoCorpse;
            _battle.OnCorpseRemoved -= OnCorpseRemoved;
            _battle.OnItemAdded -= OnItemAdded;
            _battle.OnItemGainedAndRemoved -= OnItemGainedAndRemoved;
            _battle.OnPlayerCritAttacked -= OnPlayerCritAttacked;
            _battle.OnPlayerMissed -= OnPlayerMissed;
            _battle.OnMonsterHealed -= OnMonsterHealed;
            _battle.OnMonsterStoleLife -= OnMonsterStoleLife;
            _battle.OnMonsterUseAbility -= OnMonsterUsedAbility;
            _battle.OnMonsterRessurected -= OnMonsterRessurected;
            _battle.OnMonsterMutatedToSecondShell -= OnMonsterMutatedToDoubleShell;
            _battle.OnPlayerEmptyAttacked -= OnPlayerEmptyAttacked;
            _battle.OnPlayerAttacked -= OnPlayerAttacked;
            _battle.OnFreezePlayerWeapon -= OnFreezePlayerWeapon;
            _battle.OnAllAbilitiesRemoved -= OnMonsterAllAbilitiesRemoved;
            _battle.OnMonsterFreezed -= OnMonsterFreezed;
            _battle.OnItemTurnToMoney -= OnItemTurnToMoney;
            _battle.OnMonsterTurnToMoney -= OnMonsterTurnToMoney;
            _battle.OnMonsterAttacked -= OnMonsterAttacked;

            foreach (var panel in _panels) {
                Destroy(panel.gameObject);
            }

            _panels.Clear();
            
            _battle.RaidData.CurrentAvatar.CurrentHealthChanged -= OnCurrentHealthChanged;
            
            _mercenary.ActiveWeaponChanged -= _battle.UpdateWhiteBars;
            _mercenary.ActiveWeaponChanged -= CheckTutorial;
            mercIcon.PerkClicked -= OnPerkClicked;
        }

        private void OnPerkClicked() {
            _battle.UsePerk();
        }

        private void OnItemTurnToMoney(int id, ItemType item) {
            DoPanelTurnToItem(id, item);
        }

        private void OnMonsterTurnToMoney(int id, ItemType item) {
            DoPanelTurnToItem(id, item);
        }

        /// <summary>
        /// Reuses the existing panel in place, keeping its id and slot, and re-inits it as the
        /// item. First throws InvalidOperationException if no panel has this id, as do the other id
        /// lookups here.
        /// </summary>
        private void DoPanelTurnToItem(int panelId, ItemType item) {
            var currentPanel = _panels.First(p => p.Id == panelId);
            currentPanel.Init(item);
            currentPanel.LongPressFeedback();
        }

        private void OnMonsterAttacked(int id, int damage, bool isCrit, bool isMiss) {
            var currentPanel = _panels.First(p => p.Id == id);
            FlyingObjsManager.Instance.SpawnText(currentPanel.contentIcon.transform.position, damage, isCrit, isMiss);
        }

        /// <summary>
        /// Unlike the corpse case below, the panel leaves the stack instead of being kept.
        /// </summary>
        private void OnMonsterRemoved(int id) {
            var panel = _panels.First(p => p.Id == id);
            SoundManager.Instance.MonsterDead(Monster.GetFamily(panel.MonsterType));
            RemovePanel(id);
        }

        private void OnMonsterTurnedIntoCorpse(int id) {
            var panel = _panels.First(p => p.Id == id);
            SoundManager.Instance.MonsterDead(Monster.GetFamily(panel.MonsterType));
            panel.InitCorpse();
        }

        private void OnCorpseRemoved(int id) {
            var panel = _panels.First(p => p.Id == id);
            ParticleManager.Instance.SpawnBloodParticles(panel.contentIcon.transform, false);
            SoundManager.Instance.SearchItem();
            RemovePanel(id);
        }

        private void OnMonsterAdded(int id, MonsterAvatar monster) {
            var panel = InitPanel(id);
            panel.Init(monster);
        }

        private void OnItemAdded(int id, ItemType itemType) {
            var panel = InitPanel(id);
            panel.Init(itemType);
        }

        /// <summary>
        /// Ammo that matches the current weapon's ammo type flies to the current-ammo display;
        /// anything else uses the generic flying spawn. The ammo counter is refreshed before the
        /// panel is removed.
        /// </summary>
        private void OnItemGainedAndRemoved(int id, ItemType itemType) {
            var panel = _panels.First(p => p.Id == id);
            var ingameItem = Items.Instance[itemType];
            Vector3 startPos = panel.contentIcon.transform.position;

            if (itemType.GetAmmoType() == _raidData.CurrentAvatar.CurrentWeapon.AmmoType) {
                FlyingObjsManager.Instance.SpawnCurrentAmmo(ingameItem, startPos);
            } else { FlyingObjsManager.Instance.Spawn(ingameItem, startPos); }

            weaponPanel.UpdateAmmo();
            SoundManager.Instance.ButtonClick();
            RemovePanel(id);
        }

        /// <summary>
        /// Ratio is float division. The overlay stays invisible while ratio is above 0.2, then
        /// jumps to alpha 0.8 - ratio: 20/100 gives 0.6, 10/100 gives 0.7, and 0 health gives 0.8.
        /// </summary>
        private void OnCurrentHealthChanged(int currentHealth, int maxHealth) {
            nymericHeroHealth.text = currentHealth.ToString();
            var ratio = (float) currentHealth / maxHealth;
            bloodFade.color = new Color(1f, 1f, 1f, ratio > 0.2f ? 0f : 0.8f - ratio);
        }

        private void OnPlayerCritAttacked(int id, int damage) {
            SoundManager.Instance.CritAttack();
            FxLabelManager.Instance.ShowCrit();
        }

        private void OnPlayerAttacked(WeaponType weaponType) {
            SoundManager.Instance.WeaponAttack(weaponType);
        }

        private void OnPlayerMissed(int id) {
            SoundManager.Instance.MissAttack();
            FxLabelManager.Instance.ShowMiss();
        }

        private void OnPlayerEmptyAttacked() {
            SoundManager.Instance.EmptyAttack();
        }

        private void OnMonsterHealed(int id) {
            var panel = _panels.First(p => p.Id == id);
            ParticleManager.Instance.SpawnHealParticles(panel.contentIcon.rectTransform);
        }

        private void OnMonsterStoleLife(int id) {
            var panel = _panels.First(p => p.Id == id);
            ParticleManager.Instance.SpawnHealParticles(panel.contentIcon.rectTransform);
        }

        private void OnMonsterUsedAbility(int id, AbilityType ability) {
            var panel = _panels.First(p => p.Id == id);
            panel.BlickAbility(ability);
        }

        private void OnMonsterRessurected(int id) {
            var panel = _panels.First(p => p.Id == id);
            panel.Init(panel.MonsterAvatar);
            panel.LongPressFeedback();
        }

        private void OnMonsterMutatedToDoubleShell(MonsterAvatar avatar) {
            var panel = _panels.First(p => p.Id == avatar.Id);
            panel.Init(avatar);
            panel.PlayMorphAnimation();
            panel.LongPressFeedback();
        }

        private void OnFreezePlayerWeapon() {
            weaponPanel.UpdateFreezeState();
        }

        private void OnMonsterAllAbilitiesRemoved(int id) {
            var panel = _panels.First(p => p.Id == id);
            panel.RemoveAbilities();
            panel.PlaySparksAnimation();
            panel.LongPressFeedback();
        }

        private void OnMonsterFreezed(int id, bool isFreezed) {
            var panel = _panels.First(p => p.Id == id);
            panel.SetFreeze(isFreezed);
            panel.LongPressFeedback();
        }

        /// <summary>
        /// Single route to the public event, shared by mouse presses on panels and the Space
        /// shortcut in Update.
        /// </summary>
        private void PanelPressed(int id, PointerEventData.InputButton button) {
            OnPanelPressed(id, button);
        }

        /// <summary>
        /// Panels whose MonsterType is None open no info menu. Otherwise the menu is filled with
        /// the monster's data and the raid's level number.
        /// </summary>
        private void ContentIconPressed(int id, BattlePanel panel) {
            if (panel.MonsterType == MonsterType.None) {
                return;
            }

            var monsterInfoMenu = MenuManager.Instance.OpenMenu<MonsterInfoMenu>();
            monsterInfoMenu.Monster = Monsters.Instance[panel.MonsterType];
            monsterInfoMenu.LevelNumber = _raidData.LevelNumber;
        }

        /// <summary>
        /// The panel is added to _panels before MovePanel because GetFinalPos uses IndexOf. Without
        /// this step the index would be -1 and the target would fall half a panel below
        /// lowerPanelY. Example: the third panel gets index 2 and rests at lowerPanelY + 82.5.
        /// </summary>
        private BattlePanel InitPanel(int id) {
            BattlePanel panel = SpawnPanel();
            _panels.Add(panel);

            panel.Init(id);
            SubscribeToPanel(panel);
            MovePanel(panel);
            return panel;
        }

        /// <summary>
        /// Runs before the new panel is added, so the last list entry is the current top of the
        /// stack. Its live y, possibly mid-move, plus 33 is compared with upperPanelY + 33, and the
        /// higher value wins, so the panel enters from above everything.
        /// </summary>
        private BattlePanel SpawnPanel() {
            BattlePanel panel = battlePanelObjectPool.Get().GetComponent<BattlePanel>();
            float maxY = upperPanelY + PanelHeight;

            if (_panels.Count > 0) {
                maxY = Mathf.Max(maxY, _panels[_panels.Count - 1].transform.localPosition.y + PanelHeight);
            }

            // Passing false keeps the local position values rather than the world position while
            // reparenting.
            panel.transform.SetParent(panelsParent, false);
            panel.transform.localPosition = new Vector3(0f, maxY, 0f);
            return panel;
        }

        private void SubscribeToPanel(BattlePanel panel) {
            panel.OnPanelPressed += PanelPressed;
            panel.OnContentIconPressed += ContentIconPressed;
            panel.OnCompleteRemoving += PanelCompleteRemoving;
        }

        private void MovePanel(BattlePanel panel) {
            panel.Move(GetFinalPos(panel).y);
        }

        private Vector3 GetFinalPos(BattlePanel panel) {
            return new Vector3(0f,
                lowerPanelY + (PanelHeight * _panels.IndexOf(panel) + PanelHeight / 2), 0f);
        }

        /// <summary>
        /// Press handlers are detached now, but OnCompleteRemoving stays attached until completion.
        /// Dropping the panel from the list at once means later spawns and slots ignore it,
        /// although the others only slide down when PanelCompleteRemoving fires.
        /// </summary>
        private void RemovePanel(int id) {
            var panel = _panels.First(p => p.Id == id);
            panel.OnPanelPressed -= PanelPressed;
            panel.OnContentIconPressed -= ContentIconPressed;
            _panels.RemoveAt(_panels.IndexOf(panel));
            panel.Remove();
        }

        /// <summary>
        /// Returns the panel to the pool and sends every remaining panel to the slot for its new
        /// index, closing the gap.
        /// </summary>
        private void PanelCompleteRemoving(BattlePanel panel) {
            panel.OnCompleteRemoving -= PanelCompleteRemoving;
            battlePanelObjectPool.ReturnObject(panel.gameObject);

            foreach (BattlePanel existPanel in _panels) {
                MovePanel(existPanel);
            }
        }

        /// <summary>
        /// Starts transparent so the screen does not show before Show fades it in.
        /// </summary>
        private void OnEnable() {
            _canvasGroup.alpha = 0f;
        }

        /// <summary>
        /// Linear 0.75 s fade in; Duration(true) is the full tween length, so MiddleShowed fires at
        /// 0.375 s. Showed.Invoke and MiddleShowed are bound to the handlers present at this call,
        /// so subscribers added later are not called.
        /// </summary>
        public void Show() {
            _canvasGroup.alpha = 0f;
            var tweener = _canvasGroup.DOFade(1f, 0.75f).SetEase(Ease.Linear).OnComplete(Showed.Invoke);
            mercIcon.Show();
            
            float delayInSeconds = tweener.Duration(true) / 2f;
            StartCoroutine(DelayedCall(delayInSeconds, MiddleShowed));
        }

        /// <summary>
        /// 0.5 s fade out with MiddleHid at 0.25 s. The merc icon is hidden at the same time.
        /// </summary>
        public void Hide() {
            var tweener = _canvasGroup.DOFade(0f, 0.5f).SetEase(Ease.Linear).OnComplete(OnHideComplete);
            mercIcon.Hide();
            
            float delayInSeconds = tweener.Duration(true) / 2f;
            StartCoroutine(DelayedCall(delayInSeconds, MiddleHid));
        }

        /// <summary>
        /// Hid subscribers run before the viewer's GameObject is destroyed.
        /// </summary>
        private void OnHideComplete() {
            Hid();
            Destroy(gameObject);
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so a changed time scale stretches or shortens the
        /// delay.
        /// </summary>
        private IEnumerator DelayedCall(float delay, Action callback) {
            yield return new WaitForSeconds(delay);
            callback();
        }

        /// <summary>
        /// At most one shortcut acts per frame, checked in the order Tab, F1, Space, and each does
        /// nothing during a tutorial. Space picks the first panel with a monster, else the first
        /// panel of any kind. It presses left when the active weapon is the main weapon and right
        /// otherwise, the same as a mouse click.
        /// </summary>
        private void Update() {
            if (Input.GetKeyDown(KeyCode.Tab)) {
                if (TutorialManager.Instance.InTutorial) { return; }
                _raidData.CurrentAvatar.ReloadCurrentWeapon();
                
                return;
            }

            if (Input.GetKeyDown(KeyCode.F1)) {
                if (TutorialManager.Instance.InTutorial) { return; }
                OnPerkClicked();
                return;
            }

            if (Input.GetKeyDown(KeyCode.Space)) {
                if (TutorialManager.Instance.InTutorial) { return; }
                var panel = _panels.FirstOrDefault(x => x.MonsterType != MonsterType.None);

                if (panel == null) {
                    panel = _panels.FirstOrDefault();
                }

                if (panel != null) {
                    var button = _raidData.CurrentMerc.ActiveWeapon == _raidData.CurrentMerc.MainWeapon
                        ? PointerEventData.InputButton.Left
                        : PointerEventData.InputButton.Right;
                    PanelPressed(panel.Id, button);
                }
            }
        }


        /// <summary>
        /// Runs on every active-weapon change, and only while the avatar is alive. While
        /// tutorial_4.1 can be shown, it appears only if the current weapon is not an axe and a
        /// live monster is axe-only, and it points at the weapon panel. Only when 4.1 cannot be
        /// shown and has been passed is tutorial_4.2 considered, pointing at that monster's panel.
        /// </summary>
        public void CheckTutorial() {
            if (_raidData.CurrentAvatar.IsAlive) {
                if (TutorialManager.CanShowTutorial("tutorial_4.1")) {
                    if (!_raidData.CurrentAvatar.CurrentWeapon.Type.IsAxe()) {
                        var monster = _panels.Where(x => x.MonsterAvatar != null && x.MonsterAvatar.IsAlive).FirstOrDefault(x => x.MonsterAvatar.IsAlive && x.MonsterAvatar.OnlyAxe());
                        if (monster != null) TutorialManager.Instance.ShowTutorial("tutorial_4.1", weaponPanel.GetComponent<RectTransform>());
                    }
                } else if (TutorialManager.CanShowTutorial("tutorial_4.2") && TutorialManager.IsTutorialPassed("tutorial_4.1")) {
                    var monster = _panels.Where(x => x.MonsterAvatar != null && x.MonsterAvatar.IsAlive).FirstOrDefault(x => x.MonsterAvatar.IsAlive && x.MonsterAvatar.OnlyAxe());
                    if (monster != null) TutorialManager.Instance.ShowTutorial("tutorial_4.2", monster.GetComponent<RectTransform>());
                }
            }
        }
    }
}
