/*
 * Runs the victory screen in two stages, first the raid stats and then a three-slot reward roll,
 * tracked by MenuState. Start registers the sector quest event and the raid achievement, wires the
 * slots and begins the stats sequence. Continue moves from stats to rewards, and later hides the
 * menu. The reward stage generates one item per slot, spins and rolls the slots and lets one slot
 * be picked once; the granted item is then drawn at random from all generated items.
 * IsAnimationActive blocks input during every sequence.
 */
#region


using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


#endregion


namespace AlvoRo
{
    public class LevelCompleteMenu: CommonEndRaidMenu
    {
        /// <summary>
        /// ShowStats lasts until the reward sequence starts; only after that does continue close
        /// the menu.
        /// </summary>
        private enum MenuState
        {
            ShowStats,
            ShowReward,
        }

        [SerializeField]
        private Image                     shine;

        [SerializeField]
        private Graphic                   spinCaption;

        [SerializeField]
        private GameObject                rewardSlotsGroup;

        [SerializeField]
        private List<LevelCompleteSlot>   rewardSlots;

        [SerializeField]
        private int                       analyticsTutorialLevel;

        [SerializeField]
        private WeaponIcon _weaponIcon;
        
        private MenuState                 _currentState;
        private int                       _goldboxChance;
        private ItemType                  _finalItem;
        /// <summary>
        /// Refilled with one entry per slot at each reward roll; the final item is drawn from it.
        /// </summary>
        private List<ItemType>            _generatedItems;
        /// <summary>
        /// Cleared by its own OnKill callback, so it is null once killed.
        /// </summary>
        private Tweener 				  _shineTweener;
        private RaidData                  _raidData;

        public void SetGoldboxChance( int goldbox )
        {
            // Percent chance per slot of the special reward; a roll below it, from 0 to 99, gives
            // the special item.
            _goldboxChance = goldbox;
        }
        
        void Start()
        {
            _raidData = GameManager.Instance.GetRaidData();
            _generatedItems = new List<ItemType>();

            continueButton.onClick.AddListener( OnContinueButtonClicked );

            foreach ( var slot in rewardSlots )
            {
                // Slots stay unclickable until the reward roll finishes.
                slot.Button.interactable = false;
                slot.OnSlotClicked += OnRewardSlotClicked;
            }

            SingletonSettings<Quests>.Instance.RegisterEvent( QuestType.PassSector, 1 );
            SteamAchievements.Instance.RegisterRaidComplete();

            _currentState = MenuState.ShowStats;
            StartCoroutine( ProcessShowMenu() );
        }

        private void OnContinueButtonClicked()
        {
            if ( IsAnimationActive )
            {
                return;
            }

            // In the stats stage continue opens the rewards; after that it hides the menu.
            StartCoroutine( _currentState == MenuState.ShowStats
                ? ProcessShowRewards()
                : ProcessHideMenu() );
        }

        /// <summary>
        /// Close only advances from stats to rewards; in the reward stage it does nothing.
        /// </summary>
        public override void OnCloseButtonClick()
        {
            if ( _currentState == MenuState.ShowStats && !IsAnimationActive )
            {
                StartCoroutine( ProcessShowRewards() );
            }
        }

        private IEnumerator ProcessShowMenu()
        {
            IsAnimationActive = true;
            title.transform.localScale   = new Vector3( 0, 0, 1 );
            HideContinueButton();
            raidStatsGroup.Init();
            rewardSlotsGroup.gameObject.SetActive( false );
            yield return ProcessShowFade();
            SoundManager.Instance.LevelComplete();
            shine.color = new Color( 1f, 1f, 1f, 0f );
            // The shine fades in over 0.9 seconds while turning 180 degrees every 3.8 seconds. It
            // restarts endlessly until ProcessHideMenu kills it.
            shine.DOFade( 1f, 0.9f );
            shine.transform.localRotation = new Quaternion( 0f, 0f, 0f, 0f );
            _shineTweener = shine.transform
                                 .DOLocalRotate( new Vector3( 0f, 0f, 180f ), 3.8f, RotateMode.Fast )
                                 .SetEase( Ease.Linear )
                                 .SetLoops( -1, LoopType.Restart )
                                 .OnKill( () =>
                                 {
                                     _shineTweener = null;
                                 } );
            yield return ProcessHideFade();
            var titleShow = title.transform.DOScale( new Vector3( 1f, 1f, 1f ), 0.25f );
            yield return titleShow.WaitForCompletion();
            yield return StartCoroutine( raidStatsGroup.ShowPanels( _raidData ) );
            yield return ProcessShowContinueButton();
            IsAnimationActive = false;
        }

        private IEnumerator ProcessShowRewards()
        {
            IsAnimationActive = true;
            yield return ProcessShowFade();
            HideContinueButton();
            raidStatsGroup.Init();
            rewardSlotsGroup.gameObject.SetActive( true );
            spinCaption.color = new Color( 1f, 1f, 1f, 0 );

            // After this the next continue press hides the menu, and close stops acting.
            _currentState = MenuState.ShowReward;

            ProcessHideFade();
            yield return StartCoroutine( ProcessAnimateReward() );

            IsAnimationActive = false;
        }

        /// <summary>
        /// Marks all slots busy, generates and spins one item per slot, and rolls the slots one
        /// after another. It then bumps the outer slots, shows the caption and unlocks the slot
        /// buttons.
        /// </summary>
        private IEnumerator ProcessAnimateReward()
        {
            _generatedItems.Clear();

            foreach ( var slot in rewardSlots )
            {
                slot.IsAnimationActive = true;
            }

            for ( int i = 0; i < rewardSlots.Count; i++ )
            {
                ItemType type;
                // Random.Range with ints excludes 100, so the roll runs from 0 to 99. With a
                // chance of 25, rolls 0 to 24 give the special item and the rest a random loot
                // item.
                if ( Random.Range( 0, 100 ) >= _goldboxChance )
                {
                    type = SingletonSettings<Items>.Instance.GetRandomLootItem().Type;
                }
                else
                {
                    // In a farm raid the special item is the configured farm reward instead of a
                    // gold box.
                    type = _raidData.IsFarm
                            ? SingletonSettings<GlobalParamsManager>.Instance.FarmWinRewardItemId
                            : ItemType.Goldbox;
                }
                _generatedItems.Add( type );
                
                string[] excludes = null;
                // Farm raids pass these ids to the slot's icon spin as exclusions.
                if ( _raidData.IsFarm ) {
                    excludes = new[]{ "item_goldbox", "item_antidote_small", "item_antidote_medium" };
                }
                
                // Spin delays grow by 0.6 seconds per slot, giving 0.6, 1.2 and 1.8 for three
                // slots, which the 1.8-second wait below covers.
                StartCoroutine( rewardSlots[ i ].ProcessRotateIcons( ( i + 1 ) * 0.6f, type, excludes ) );
            }

            SoundManager.Instance.SlotRotate( 1.8f );
            yield return new WaitForSeconds( 1.8f );

            foreach ( var slot in rewardSlots )
            {
                // Slots roll in list order, each finishing before the next starts.
                yield return StartCoroutine( slot.ProcessRollSlot() );
            }

            // Uses slots 0 and 2, so the list needs at least three slots. They meet at x 0, then
            // return to -38 and 38.
            var leftSlotTweener = rewardSlots[ 0 ].transform.DOLocalMoveX( 0, .15f );
            var rightSlotTweener = rewardSlots[ 2 ].transform.DOLocalMoveX( 0, .15f );
            yield return leftSlotTweener.WaitForCompletion();
            yield return rightSlotTweener.WaitForCompletion();
            yield return new WaitForSeconds( 0.1f );
            leftSlotTweener = rewardSlots[ 0 ].transform.DOLocalMoveX( -38, .15f );
            rightSlotTweener = rewardSlots[ 2 ].transform.DOLocalMoveX( 38, .15f );
            yield return leftSlotTweener.WaitForCompletion();
            yield return rightSlotTweener.WaitForCompletion();
            
            var fadeTweener = spinCaption.DOFade( 1, .1f );
            yield return fadeTweener.WaitForCompletion();
            
            foreach ( var slot in rewardSlots )
            {
                slot.IsAnimationActive = false;
            }

            foreach ( var slot in rewardSlots )
            {
                slot.Button.interactable = true;
            }
        }

        private void OnRewardSlotClicked( LevelCompleteSlot clickedSlot )
        {
            if ( IsAnimationActive )
            {
                return;
            }

            // Disables and unsubscribes every slot, so only the first accepted click picks a
            // reward.
            foreach ( var slot in rewardSlots )
            {
                slot.Button.interactable =  false;
                slot.OnSlotClicked       -= OnRewardSlotClicked;
            }

            StartCoroutine( ProcessShowSelectedReward( clickedSlot ) );
        }

        private IEnumerator ProcessShowSelectedReward( LevelCompleteSlot clickedSlot )
        {
            IsAnimationActive = true;
            // The item is taken at random from all generated items, not from the clicked slot's
            // own entry.
            _finalItem        = _generatedItems.GetRandomElement();

            foreach ( var slot in rewardSlots )
            {
                slot.IsAnimationActive = true;
            }

            // Hides every slot except the clicked one before the reward is revealed in it.
            foreach ( var slot in rewardSlots )
            {
                if ( slot != clickedSlot )
                {
                    slot.HideSlot();
                }
            }

            yield return StartCoroutine( clickedSlot.ProcessSelectReward( _finalItem ) );

            // Ammo items add their value to the global ammo of that type and fly to the weapon
            // icon for the current mercenary. Credits spawn flying coins and add the value after
            // 0.2 seconds. A gold box adds one to the count. No other kind changes anything in
            // this method.
            var ammoType = _finalItem.GetAmmoType();
            if ( ammoType != AmmoType.None )
            {
                var weapon =  Singleton<GlobalInventory>.Instance.GetWeaponSettingsForAmmo( _raidData.CurrentMerc, ammoType );
                var item   = SingletonSettings<Items>.Instance[ _finalItem ];
                Singleton<GlobalInventory>.Instance.AddAmmo( item.GetAmmoType(), item.Value );
                yield return StartCoroutine( _weaponIcon.AnimateAmmo( weapon, clickedSlot.IconTransform, item.Value, false ) );
            }
            else if ( IngameItem.GetItemKind( _finalItem ) == ItemKind.Credits )
            {
                var item = SingletonSettings<Items>.Instance[ _finalItem ];
                FlyingObjsManager.Instance.SpawnCredits( clickedSlot.IconTransform.position, 3 );
                yield return new WaitForSeconds( 0.2f );
                Singleton<Credits>.Instance.Value += item.Value;
            }
            else if ( _finalItem == ItemType.Goldbox )
            {
                Singleton<GlobalInventory>.Instance.GoldBoxes++;
                
            }
            yield return ProcessShowContinueButton();
            IsAnimationActive = false;
        }

        /// <summary>
        /// Fades out, ends the session as won, stops the shine and opens the world map in the farm
        /// or normal completion mode, then closes this menu.
        /// </summary>
        private IEnumerator ProcessHideMenu()
        {
            IsAnimationActive = true;
            yield return ProcessShowFade();
            GameManager.Instance.EndSession( true );
            content.gameObject.SetActive( false );
            _shineTweener.SafeKill();
            var worldMapScreen = ScreenManager.Instance.ActivateScreen<WorldMapScreen>();
            worldMapScreen.Init( _raidData.IsFarm ? WorkMode.CompleteFarmRaid : WorkMode.CompleteRaid, _raidData.CurrentMerc, true );
            MenuManager.Instance.CloseMenu<LevelCompleteMenu>();
            IsAnimationActive = false;
        }
    }
}
