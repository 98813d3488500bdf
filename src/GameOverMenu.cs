/*
 * Plays the defeat screen after a raid. Start reads the raid data, plays the game-over sound, runs
 * the show sequence and lowers the farm level after a failed farm raid. Closing is ignored while
 * IsAnimationActive is set, so it can begin only after the stats and the continue button have been
 * shown.
 */
#region

using System.Collections;
using DG.Tweening;
using UnityEngine;

#endregion


namespace AlvoRo
{
    public class GameOverMenu: CommonEndRaidMenu
    {
        private RaidData _raidData;

        void Start ()
        {
            _raidData = GameManager.Instance.GetRaidData();
            
            continueButton.onClick.AddListener( OnCloseButtonClick );
            
            SoundManager.Instance.GameOver();
            StartCoroutine( ProcessShowMenu() );
            
            // The farm id is scaled by the FarmFailDown percent and floored at FarmMinLevel. At 20
            // with 50 percent it becomes 10; at 6 it becomes 3 and is raised to a minimum of, say,
            // 5.
            if ( _raidData.IsFarm ) {
                Singleton<PlayerProgressManager>.Instance.CurrentFarmRaidId = Mathf.Max(
                    SingletonSettings<GlobalParamsManager>.Instance.FarmMinLevel,
                    (int) ( Singleton<PlayerProgressManager>.Instance.CurrentFarmRaidId * (SingletonSettings<GlobalParamsManager>.Instance.FarmFailDown / 100f ) ) );
            }
        }

        public override void OnCloseButtonClick()
        {
            if ( !IsAnimationActive )
            {
                StartCoroutine( ProcessHideMenu() );
            }
        }

        private IEnumerator ProcessShowMenu()
        {
            IsAnimationActive                     = true;
            raidStatsGroup.Init();
            HideContinueButton();
            title.transform.localScale            = new Vector3( 0, 0, 1 );
            yield return ProcessShowFade();
            content.gameObject.SetActive( true );
            yield return ProcessHideFade();
            title.transform.localScale     = new Vector3( 0, 0, 1 );
            var titleShow = title.transform.DOScale( new Vector3( 1f, 1f, 1f ), 0.25f );
            yield return titleShow.WaitForCompletion();
            yield return StartCoroutine( raidStatsGroup.ShowPanels( _raidData ) );
            yield return ProcessShowContinueButton();
            IsAnimationActive = false;
        }

        /// <summary>
        /// Covers the screen with the fade first. It then ends the session as failed, closes this
        /// menu and opens the world map to start a new raid with the same mercenary.
        /// </summary>
        private IEnumerator ProcessHideMenu()
        {
            IsAnimationActive = true;
            yield return ProcessShowFade();
            GameManager.Instance.EndSession( false );
            MenuManager.Instance.CloseMenu<GameOverMenu>();
            var worldMapScreen = ScreenManager.Instance.ActivateScreen<WorldMapScreen>();
            worldMapScreen.Init( WorkMode.StartRaid, _raidData.CurrentMerc, true );
            IsAnimationActive = false;
        }
    }
}
