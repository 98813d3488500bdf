/*
 * Builds and runs the campaign map. It creates section backgrounds, one node button per location,
 * a farm raid button per section and track segments between nodes, then keeps only a window around
 * the current raid active. Init drives each visit by work mode: starting a raid, completing a
 * story raid (particles, mercenary walk, optional scroll, advancing CurrentRaidId) or completing a
 * farm raid. Init calls made before Start are queued and replayed once Start has built the map.
 * The _animated and NodesLocked flags gate closing and the Enter key. Destroyed nodes are saved as
 * a JSON list of flags in node order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace AlvoRo
{
    public class WorldMapScreen : CommonScreen
    {
        /// <summary>
        /// Shifted horizontally in whole sector widths: once at start by SetBackgroundPosition,
        /// then relatively by ProcessScrollingAnimate.
        /// </summary>
        [SerializeField]
        private RectTransform _movingLayer;
        
        /// <summary>
        /// Holds the section panels. Its layout group arranges them once in CreateBackgrounds and
        /// is then turned off.
        /// </summary>
        [SerializeField]
        private RectTransform _backgroundsParent;
        
        [SerializeField]
        private RectTransform _farmButtonsParent;
        
        /// <summary>
        /// Local space used to place the mercenary icon during walks; Backgrounds returns this
        /// parent.
        /// </summary>
        [SerializeField]
        private RectTransform _locatedAtTheMapObjectsParent;
        
        /// <summary>
        /// Node buttons are moved here after being placed into section slots. Slot x positions are
        /// compared in its local space.
        /// </summary>
        [SerializeField]
        private RectTransform _nodesParent;
        
        [SerializeField]
        private RectTransform _trackPointsParent;
        
        [SerializeField]
        private WorldMapMercenaryIcon _mercenaryIcon;
        
        [SerializeField]
        private ParticleSystem _raidParticleSystem;
        
        /// <summary>
        /// White overlay that fades out when the screen opens and fades in before it closes.
        /// </summary>
        [SerializeField]
        private Image _loadingFade;
        
        /// <summary>
        /// Its listener is added only after the opening fade and removed at the start of Close, so
        /// a second close cannot start.
        /// </summary>
        [SerializeField]
        private Button _closeButton;
        
        [SerializeField]
        private RectTransform _heartParent;
        
        [SerializeField]
        private RectTransform _waveParent;
        
        [SerializeField]
        private Wave _wavePrefab;
        
        /// <summary>
        /// Created only by SetupWave inside the wave range. ProcessMoveToNextRaid calls Disappear
        /// on it at WaveNode2.
        /// </summary>
        private Wave _wave;

        private const Ease Easing = Ease.Linear;

        /// <summary>
        /// Set by Init and read by UpdateMercPosition during Start to choose where the icon starts.
        /// </summary>
        private WorkMode _workMode;

        /// <summary>
        /// True while a coroutine animation runs. It blocks Close and Enter, and FirstTime waits
        /// for it to clear.
        /// </summary>
        private bool _animated;

        private bool _started;

        /// <summary>
        /// Kept in location order, so index i matches Locations[i] and the i-th saved destroyed
        /// flag.
        /// </summary>
        private readonly List<AbstractWorldMapNodeButton> _nodes = new List<AbstractWorldMapNodeButton>();
        
        private readonly List<WorldMapSectionPanel> _backgrounds = new List<WorldMapSectionPanel>();
        
        /// <summary>
        /// Keyed by the raid id of each segment's start node, so one node starts at most one
        /// segment.
        /// </summary>
        private readonly Dictionary<int, GameObject> _nodesTrackPoints = new Dictionary<int, GameObject>();

        /// <summary>
        /// Holds only the latest Init call made before Start; an earlier queued call is
        /// overwritten.
        /// </summary>
        private Action _queuedAction;

        public RectTransform Backgrounds => _locatedAtTheMapObjectsParent;
        
        /// <summary>
        /// Set while a menu, raid start or move is in progress, and checked together with
        /// _animated.
        /// </summary>
        public bool NodesLocked { get; private set; }

        /// <summary>
        /// The order matters. Backgrounds come before nodes because nodes are placed into section
        /// slots, and nodes come before track points because segments are measured between node
        /// positions.
        /// </summary>
        private void Start()
        {
            // Until the wave introduction has finished, any saved wave damage is reset on every
            // visit.
            if (!Singleton<PlayerProgressManager>.Instance.WaveIntroFinished)
            {
                SaveManager.Instance.ResetWaveDamage();
            }
            
            // The fade coroutine runs alongside the rest of Start, which builds the map in this
            // same frame.
            StartCoroutine(ProcessShowFade());
                        
            SingletonSettings<HeartController>.Instance.AddHeartPanel(_heartParent);

            CreateBackgrounds();
            
            CreateNodes();

            CreateTrackPoints();

            UpdateBackgrounds();

            UpdateNodes();

            UpdateTrackPoints();

            UpdateMercPosition();
            
            SetBackgroundPosition();
                       
            // This must be set before the queued action runs, or the replayed Init would queue
            // itself again.
            _started = true;
            
            if (_queuedAction != null)
            {
                _queuedAction();
                _queuedAction = null;
            }
            
            CheckWave();
        }

        private void CheckWave()
        {
            var currentRaidId = Singleton<PlayerProgressManager>.Instance.CurrentRaidId;
            
            // At the first wave node the wave appears only after its introduction has both started
            // and finished. Otherwise the introduction is driven by the dialog flow through
            // IntroduceWave.
            if (currentRaidId == WorldMapSettings.WaveNode1)
            {
                if (Singleton<PlayerProgressManager>.Instance.WaveIntroStarted 
                    && Singleton<PlayerProgressManager>.Instance.WaveIntroFinished)
                {
                    SetupWave();
                }
            }
            else
            {
                SetupWave();
            }
        }

        /// <summary>
        /// The introduction flag goes to Wave.Init along with OnIntroductionCompleted as its
        /// callback. Outside the range nothing is created and _wave keeps its previous value.
        /// </summary>
        private void SetupWave(bool introduction = false)
        {
            var currentRaidId = Singleton<PlayerProgressManager>.Instance.CurrentRaidId;
            
            // The wave exists only from the first wave node up to the one before the second.
            if (currentRaidId >= WorldMapSettings.WaveNode1 && currentRaidId < WorldMapSettings.WaveNode2)
            {
                _wave = Instantiate(_wavePrefab, _waveParent);
                _wave.Init(introduction, OnIntroductionCompleted);
            }
        }
        
        /// <summary>
        /// Holds both flags until the wave calls OnIntroductionCompleted.
        /// </summary>
        private void IntroduceWave()
        {
            _animated = true;
            NodesLocked = true;
            SetupWave(true);
        }

        /// <summary>
        /// Clears the flags, but StartCurrentRaid sets NodesLocked again at once.
        /// </summary>
        private void OnIntroductionCompleted()
        {
            _animated = false;
            NodesLocked = false;
            StartCurrentRaid();
        }
        
        /// <summary>
        /// Callback from the wave's Disappear. It re-enters the start-raid mode with the current
        /// mercenary.
        /// </summary>
        private void OnWaveDisappear()
        {
            _animated = false;
            NodesLocked = false;
            Init(WorkMode.StartRaid, SingletonSettings<Mercenaries>.Instance.CurrentMercenary);
        }
        
        /// <summary>
        /// Each section holds two nodes, so raidId / 2 is the current section. Up to WaveNode1 the
        /// step is 0. For example, raid 20 past WaveNode1 and not past WaveNode2 gives 20 / 2 - 3 =
        /// 7, which is then clamped to 0..StopMovingSectionIndex. The offset is added to the
        /// layer's current x, so it assumes a single call from the scene position.
        /// </summary>
        private void SetBackgroundPosition()
        {
            var raidId = Singleton<PlayerProgressManager>.Instance.CurrentRaidId;

            int step = raidId / 2;
            
            if (raidId > WorldMapSettings.WaveNode1)
            {
                if (raidId <= WorldMapSettings.WaveNode2)
                {
                    step -= 3;
                }
                
                step = Mathf.Clamp(step, 0, WorldMapSettings.StopMovingSectionIndex);
            }
            else
            {
                step = 0;
            }
            
            var stepSize = GetSectorWidth();
            var position = -stepSize * step;
            var pos = _movingLayer.localPosition;
            pos.x += position;
            _movingLayer.localPosition = pos;
        }

        /// <summary>
        /// Returns how many sectors to scroll after completing the current raid. It is 0 before
        /// WaveNode1; inside the wave range it is 1 for odd ids and 0 for even ones; it is 4 at
        /// WaveNode2; after that it is 1 for odd ids below StopNodeIndex. For example, completing
        /// raid 7 leads to raid 8 in section 4, one section right of section 3, so the view scrolls
        /// one sector.
        /// </summary>
        private int CanMoveView()
        {
            int raidId = Singleton<PlayerProgressManager>.Instance.CurrentRaidId;
            if (raidId < WorldMapSettings.WaveNode2)
            {
                if (raidId >= WorldMapSettings.WaveNode1)
                {
                    return raidId % 2;
                }
                
                return 0;
            }
            if (raidId == WorldMapSettings.WaveNode2)
            {
                return 4;
            }
            
            var canMove = raidId % 2 == 1 && raidId < WorldMapSettings.StopNodeIndex;
            
            return canMove ? 1 : 0;
        }

        /// <summary>
        /// Before Start this only records the mode and queues itself. Otherwise it hides the
        /// previous section's farm button, refreshes the visible windows, shows the current farm
        /// button and then runs the mode-specific step. instantFarmButton is passed to Show.
        /// </summary>
        public void Init(WorkMode mode, Mercenary merc, bool instantFarmButton = true)
        {
            if (!_started)
            {
                // The mode is kept at once, so Start places the icon for it.
                _workMode = mode;
                _queuedAction = () => Init(mode, merc, instantFarmButton);
                return;
            }

            _workMode = mode;
            
            if (mode == WorkMode.StartRaid)
            {
                var farmButton = GetPrevFarmRaidButton();

                if (farmButton != null)
                {
                    farmButton.Hide(false);
                }
            }

            _mercenaryIcon.SetImage(merc);

            UpdateBackgrounds();

            UpdateNodes();
            
            UpdateTrackPoints();
            
            if (mode == WorkMode.StartRaid)
            {
                var farmButton = GetCurrentFarmRaidButton();

                if (farmButton != null)
                {
                    farmButton.Show(instantFarmButton);
                }
            }
            
            switch (_workMode)
            {
                
                case WorkMode.StartRaid:
                    NodesLocked = false;
                    // On the first visit only, FirstTime waits for idle and then returns to the
                    // main menu.
                    if (!PlayerProfile.MainMenuSnown)
                    {
                        PlayerProfile.MainMenuSnown = true;
                        StartCoroutine(FirstTime());
                    }
                    break;
                case WorkMode.CompleteRaid:
                    NodesLocked = true;
                    StartCoroutine(ProcessMoveToNextRaid());
                    break;
                case WorkMode.CompleteFarmRaid:
                    NodesLocked = true;
                    // The farm raid counter is raised by FarmWinUp before the completion animation
                    // starts.
                    Singleton<PlayerProgressManager>.Instance.CurrentFarmRaidId += SingletonSettings<GlobalParamsManager>.Instance.FarmWinUp;
                    StartCoroutine(ProcessCompleteFarmRaid());
                    break;
            }
        }

        /// <summary>
        /// Opens the reward menu for the location whose LocationIndex equals the current node's
        /// raid id. OnRewardingEnded unsubscribes and continues with the move to the next raid.
        /// </summary>
        public void StartRewarding()
        {
            NodesLocked = true;
            MenuManager.Instance.OpenMenu<WorldMapRewardMenu>();
            var rewardMenu = MenuManager.Instance.GetOpenedMenu<WorldMapRewardMenu>();
            var raidButton = GetCurrentRaidButton();
            var loc = Singleton<WorldMapManager>.Instance.Locations.FirstOrDefault(x => x.LocationIndex == raidButton.RaidId);
            rewardMenu.Init(loc.RewardLocationSettings, loc.LocationIndex);
            
            rewardMenu.RewardingIsEnded += OnRewardingEnded;
        }
        
        /// <summary>
        /// Same pattern as StartRewarding, matching the storyline settings by Id against the
        /// current node's raid id.
        /// </summary>
        public void StartDialog()
        {
            NodesLocked = true;
            MenuManager.Instance.OpenMenu<DialogMenu>();
            var dialog = MenuManager.Instance.GetOpenedMenu<DialogMenu>();
            var raidButton = GetCurrentRaidButton();
            var loc = SingletonSettings<WorldMapSettings>.Instance.StorylineLocations.FirstOrDefault(x => x.Id == raidButton.RaidId);
            dialog.SetStorylineLocationSettings(loc);
            
            dialog.DialogEnded +=  OnDialogEnded;
        }

        public void StartCurrentRaid()
        {
            NodesLocked = true;
            StartCoroutine(ProcessStartCurrent());
        }

        public void StartFarmRaid()
        {
            NodesLocked = true;
            StartCoroutine(ProcessStartFarmRaid());
        }

        /// <summary>
        /// Unsubscribes before closing the menu, so reopening it later does not call this handler
        /// twice.
        /// </summary>
        private void OnRewardingEnded()
        {
            var rewardMenu = MenuManager.Instance.GetOpenedMenu<WorldMapRewardMenu>();
            rewardMenu.RewardingIsEnded -= OnRewardingEnded;
            MenuManager.Instance.CloseMenu<WorldMapRewardMenu>();
            StartCoroutine(ProcessMoveToNextRaid());
        }

        private void OnDialogEnded()
        {
            var dialog = MenuManager.Instance.GetOpenedMenu<DialogMenu>();
            dialog.DialogEnded -= OnDialogEnded;
            MenuManager.Instance.CloseMenu<DialogMenu>();

            // The first dialog at the first wave node plays the wave introduction before the raid.
            // Every other dialog goes straight into the raid.
            if (Singleton<PlayerProgressManager>.Instance.CurrentRaidId == WorldMapSettings.WaveNode1 && !Singleton<PlayerProgressManager>.Instance.WaveIntroFinished)
            {
                IntroduceWave();
            }
            else
            {
                StartCurrentRaid();
            }
        }

        /// <summary>
        /// The session is built from non-farm raid data before the loading screen plays. It starts
        /// after half a second, and then the map screen is deactivated.
        /// </summary>
        private IEnumerator ProcessStartCurrent()
        {
            _animated = true;
            GameManager.Instance.InitSession(RaidData.Generate(false));

            LoadingScreen.Instance.Play();
            yield return new WaitForSeconds(0.5f);
            GameManager.Instance.StartSession();
            
            ScreenManager.DeactivateScreen<WorldMapScreen>();
            _animated = false;
        }
        
        /// <summary>
        /// Shows the current section's farm button, walks the icon to it in world space and then
        /// starts the farm session the same way as ProcessStartCurrent.
        /// </summary>
        private IEnumerator ProcessStartFarmRaid()
        {
            _animated = true;
            GameManager.Instance.InitSession(RaidData.Generate(true));
            AbstractWorldMapNodeButton farmRaidButton = GetCurrentFarmRaidButton();
            farmRaidButton.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.75f);
            yield return _mercenaryIcon.transform.DOMove(farmRaidButton.transform.position, 1.0f).SetEase(Easing).WaitForCompletion();
            LoadingScreen.Instance.Play();
            yield return new WaitForSeconds(0.5f);
            GameManager.Instance.StartSession();
            _animated = false;
            ScreenManager.DeactivateScreen<WorldMapScreen>();
        }
        
        /// <summary>
        /// The close listener is attached only after the fade, so Close cannot run while the screen
        /// is still fading in.
        /// </summary>
        private IEnumerator ProcessShowFade()
        {
            _animated = true;
            _loadingFade.gameObject.SetActive(true);
            _loadingFade.color = new Color(1,1,1,1);
            yield return _loadingFade.DOFade(0, 0.5f).WaitForCompletion();
            _loadingFade.gameObject.SetActive(false);
            _closeButton.onClick.AddListener(Close);
            _animated = false;
        }
        
        /// <summary>
        /// _animated is left true because the screen is deactivated at the end.
        /// </summary>
        private IEnumerator CloseCoroutine()
        {            
            _animated = true;
            _loadingFade.gameObject.SetActive(true);
            _loadingFade.color = new Color(1,1,1,0);
            yield return _loadingFade.DOFade(1, 0.5f).WaitForCompletion();
            MenuManager.Instance.OpenMenu<MainMenu>();
            ScreenManager.Instance.DeactivateScreen<WorldMapScreen>();
        }

        /// <summary>
        /// Each segment is pivoted at its start point, with its first child stretched to the
        /// distance and the whole segment rotated toward the end. For example, a start at (0,0) and
        /// an end at (100,100) give a length of about 141.4 and an angle of 45 degrees. A
        /// zero-length segment keeps its default rotation. Positions are converted through
        /// Camera.main, so they depend on the layout at the moment of the call.
        /// </summary>
        private void CreateTrackPoints()
        {
            // Each track segment joins a node to the next one in the list, so the last node never
            // starts a segment. Segments are skipped at a destroyed node on either end, for nodes
            // that already have one, and from the last node on.
            for (int i = 0; i < _nodes.Count - 1; i++)
            {
                var startNode = _nodes[i];

                if (startNode.IsDestructed || _nodes[i + 1].IsDestructed)
                {
                    continue;
                }
                
                if (_nodesTrackPoints.ContainsKey(startNode.RaidId) || startNode.RaidId >= WorldMapSettings.LastNodeIndex)
                {
                    continue;
                }
                
                var endNode = _nodes[i + 1];
                RectTransform newTrackPoint = WorldMapFactory.Instance.CreateTrackPoints();
                newTrackPoint.SetParent(_trackPointsParent, false);
                
                var startPoint = GetLocalPointForRect(_trackPointsParent, startNode.transform.position);
                var endPoint = GetLocalPointForRect(_trackPointsParent, endNode.transform.position);

                var dist = (endPoint - startPoint).magnitude;
                newTrackPoint.localPosition = startPoint;
                newTrackPoint.GetChild(0).GetComponent<RectTransform>().sizeDelta =
                    new Vector2(dist, newTrackPoint.rect.height);

                var dir = (endPoint - startPoint).normalized;
                if (dir != Vector2.zero)
                {
                    var angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
                    newTrackPoint.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
                }

                _nodesTrackPoints.Add(startNode.RaidId, newTrackPoint.gameObject);
            }
        }
        
        private void CreateBackgrounds()
        {
            foreach (var section in Singleton<WorldMapManager>.Instance.Sections)
            {
                var bg = WorldMapFactory.Instance.CreateSectionPanel(section);
                bg.transform.SetParent(_backgroundsParent, false);
                _backgrounds.Add(bg);
                bg.name = "#" + bg.WorldMapSection.SectionIndex + " Panel";
            }

            // Forces the layout now so panel positions are final before the farm slots are read
            // below. The group is then disabled so the layout no longer moves the panels.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_backgroundsParent.GetComponent<RectTransform>());
            var layout = _backgroundsParent.GetComponent<HorizontalOrVerticalLayoutGroup>();
            layout.enabled = false;
            foreach (var bg in _backgrounds)
            {
                // End sections get no farm button, so their FarmNode is never set here.
                if (bg.WorldMapSectionType == WorldMapSectionType.End)
                {
                    continue;
                }

                WorldMapFarmRaidButton farmRaidNode = WorldMapFactory.Instance.CreateFarmRaidButton();
                farmRaidNode.name = "#" + bg.WorldMapSection.SectionIndex + " FarmNode";
                farmRaidNode.SetWorldMapScreen(this);
                farmRaidNode.transform.SetParent(_farmButtonsParent, false);
                farmRaidNode.transform.position = bg.FarmRaidNodeSlot.position;
                // Farm buttons start hidden; Init shows the one for the current section.
                farmRaidNode.gameObject.SetActive(false);
                bg.FarmNode = farmRaidNode;
            }
        }

        /// <summary>
        /// Keeps sections within 5 of the current section active. For example, raid 30 is in
        /// section 15, so sections 10 to 20 are shown.
        /// </summary>
        private void UpdateBackgrounds()
        {
            var idxMin = Singleton<PlayerProgressManager>.Instance.CurrentRaidId / 2 - 5;
            var idxMax = Singleton<PlayerProgressManager>.Instance.CurrentRaidId / 2 + 5;

            for (int i = 0; i < _backgrounds.Count; i++)
            {
                var activeStatus = i >= idxMin && i <= idxMax;
                _backgrounds[i].gameObject.SetActive(activeStatus);
            }
        }

        /// <summary>
        /// Saved flags that are missing, empty or not valid JSON fall back to all false, one per
        /// location. ElementAtOrDefault gives false for positions past a shorter list. A node
        /// becomes a storyline button if CheckStoryline passes, otherwise a reward button if the
        /// location is a reward, otherwise a raid button.
        /// </summary>
        private void CreateNodes()
        {
            List<bool> destructedNodes = null;

            var nodes = Singleton<PlayerProgressManager>.Instance.DestructedNodes;

            if (!string.IsNullOrEmpty(nodes))
            {
                try
                {
                    destructedNodes = JsonConvert.DeserializeObject<List<bool>>(nodes);
                }
                catch
                {
                    destructedNodes = null;
                }
            }

            if (destructedNodes == null)
            {
                destructedNodes = Enumerable.Repeat(false, Singleton<WorldMapManager>.Instance.Locations.Count).ToList();
            }

            List<AbstractWorldMapNodeButton> orderedNodes = new List<AbstractWorldMapNodeButton>();

            for (int i = 0; i < Singleton<WorldMapManager>.Instance.Locations.Count; i++)
            {
                var loc = Singleton<WorldMapManager>.Instance.Locations[i];
                AbstractWorldMapNodeButton newNode = null;
                if (CheckStoryline(loc))
                {
                    newNode = WorldMapFactory.Instance.CreateStorylineButton();
                }
                else if(loc.IsReward)
                {
                    newNode = WorldMapFactory.Instance.CreateRewardButton();
                }
                
                if(newNode == null)
                {
                    newNode = WorldMapFactory.Instance.CreateRaidButton();
                }
                newNode.SetWorldMapScreen(this);
                _nodes.Add(newNode);

                // The scan always starts at the first section, so sections fill in order. It
                // throws if there are more locations than free slots across all sections.
                var section = _backgrounds.FirstOrDefault(x => x.IsFirstNodeFree || x.IsSecondNodeFree);

                if (section == null)
                {
                    throw new Exception("Free section was not found");
                }
                
                var firstSlotPos = GetLocalPointForRect(_nodesParent, section.FirstNodeParent.position);
                var secondSlotPos = GetLocalPointForRect(_nodesParent, section.SecondNodeParent.position);
                // Whichever free slot lies further left in _nodesParent space is filled first, so
                // nodes advance left to right within a section.
                if (firstSlotPos.x < secondSlotPos.x)
                {
                    if (section.IsFirstNodeFree)
                    {
                        section.SetFirstNode(newNode);
                    }
                    else if (section.IsSecondNodeFree)
                    {
                        section.SetSecondNode(newNode);
                    }
                }
                else
                {
                    if (section.IsSecondNodeFree)
                    {
                        section.SetSecondNode(newNode);
                    }
                    else if (section.IsFirstNodeFree)
                    {
                        section.SetFirstNode(newNode);
                    }
                }

                // Lookups and names use LocationIndex as the raid id, not the list position i.
                int raidId = loc.LocationIndex;

                newNode.Init(raidId, destructedNodes.ElementAtOrDefault(i));
                newNode.name = "#" + raidId + " RaidNode";
                orderedNodes.Add(newNode);
            }

            // Reparenting keeps world positions. Moving each node to the first sibling leaves the
            // last location first, so it is drawn first and earlier locations render on top.
            foreach (var node in orderedNodes)
            {
                node.transform.SetParent(_nodesParent, true);
                node.transform.SetAsFirstSibling();
            }
        }

        private void UpdateNodes()
        {
            var idxMin = Singleton<PlayerProgressManager>.Instance.CurrentRaidId - 10;
            var idxMax = Singleton<PlayerProgressManager>.Instance.CurrentRaidId + 10;
            var raidId = Singleton<PlayerProgressManager>.Instance.CurrentRaidId;
            for (int i = 0; i < _nodes.Count; i++)
            {
                // Every node gets the current raid id, including nodes that are hidden below.
                _nodes[i].SetActualRaidId(raidId);
                // The window is measured in node list positions but compared against raid ids. For
                // example, raid 30 keeps the nodes at positions 20 to 40 active. Nodes past the
                // last node and destroyed nodes always stay hidden.
                var status = i >= idxMin && i <= idxMax;
                status &= _nodes[i].RaidId <= WorldMapSettings.LastNodeIndex;
                _nodes[i].gameObject.SetActive(status && !_nodes[i].IsDestructed);
            }
        }

        /// <summary>
        /// Keys are start-node raid ids, so a segment is shown when its start node is within 10
        /// raids of the current one.
        /// </summary>
        private void UpdateTrackPoints()
        {
            var idxMin = Singleton<PlayerProgressManager>.Instance.CurrentRaidId - 10;
            var idxMax = Singleton<PlayerProgressManager>.Instance.CurrentRaidId + 10;
            foreach (var kvp in _nodesTrackPoints)
            {
                var status = kvp.Key >= idxMin && kvp.Key <= idxMax;
                kvp.Value.SetActive(status);
            }
        }

        /// <summary>
        /// A location gets a storyline button only when it is a storyline, has settings, and no
        /// phrase shows a hidden mercenary on either side. Otherwise CreateNodes falls back to a
        /// reward or raid button.
        /// </summary>
        private bool CheckStoryline(WorldMapLocation location)
        {
            if (location.IsStoryline)
            {
                var storyLine = location.StorylineLocationSettings;

                if (storyLine != null)
                {
                    var hiddenMercs = SingletonSettings<Mercenaries>.Instance.GetHiddenMercenaries();

                    foreach (var phrase in storyLine.Phrases)
                    {
                        if (hiddenMercs.Contains(phrase.LeftImageId))
                        {
                            return false;
                        }

                        if (hiddenMercs.Contains(phrase.RightImageId))
                        {
                            return false;
                        }
                    }
                    
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Places the icon on the current raid node for StartRaid and CompleteRaid, or on the
        /// current section's farm button for CompleteFarmRaid. Any other mode leaves it at the
        /// world origin.
        /// </summary>
        private void UpdateMercPosition()
        {
            Vector3 position = Vector3.zero;

            switch (_workMode)
            {
                case WorkMode.StartRaid:
                case WorkMode.CompleteRaid:
                    position = GetCurrentRaidButton().transform.position;
                    break;
                case WorkMode.CompleteFarmRaid:
                    position = GetCurrentFarmRaidButton().transform.position;
                    break;
            }
            
            _mercenaryIcon.transform.position = position;
        }

        /// <summary>
        /// CurrentRaidId is raised only after the walk, so GetNextRaidButton during the walk refers
        /// to the current raid plus one.
        /// </summary>
        private IEnumerator ProcessMoveToNextRaid()
        {
            _animated = true;
            AbstractWorldMapNodeButton currentNode = GetCurrentRaidButton();
            SoundManager.Instance.LevelComplete();
            ShowParticles(currentNode.transform.position);
            currentNode.MakePassed();
            yield return new WaitForSeconds(0.75f);
            var move = CanMoveView();
            
            if (move > 0)
            {
                // The mercenary's walk is started without waiting so it runs alongside the scroll;
                // only the scroll is awaited, so both tweens play together and the next step
                // begins when the 1.05 second scroll finishes.
                StartCoroutine(ProcessMoveMercToNextRaid());
                yield return StartCoroutine(ProcessScrollingAnimate(move));
            }
            else
            {
                yield return StartCoroutine(ProcessMoveMercToNextRaid());
            }

            // From the last node on the game is completed instead of advancing to the next raid.
            if (Singleton<PlayerProgressManager>.Instance.CurrentRaidId >= WorldMapSettings.LastNodeIndex)
            {
                GameManager.Instance.CompleteGame(true);
                Close();
            }
            else
            {
                // Advancing here and then calling Init makes every window and the farm buttons
                // follow the new raid.
                Singleton<PlayerProgressManager>.Instance.CurrentRaidId++;

                // Reaching the second wave node hands control to the wave's disappear animation,
                // which calls Init itself. Here _wave must already have been created by SetupWave.
                if (Singleton<PlayerProgressManager>.Instance.CurrentRaidId == WorldMapSettings.WaveNode2)
                {
                    _animated = false;
                    NodesLocked = false;
                    _wave.Disappear(OnWaveDisappear);
                }
                else
                {
                    Init(WorkMode.StartRaid, SingletonSettings<Mercenaries>.Instance.CurrentMercenary);
                    _animated = false;
                }

                // Same first-visit step as in Init. The flag is set first, so only one FirstTime
                // runs.
                if (!PlayerProfile.MainMenuSnown)
                {
                    PlayerProfile.MainMenuSnown = true;
                    StartCoroutine(FirstTime());
                }
            }
        }
        
        /// <summary>
        /// Relative move to the left. For example, a sector width of 800 and 4 sectors moves the
        /// layer 3200 units.
        /// </summary>
        private IEnumerator ProcessScrollingAnimate(int sectors)
        {
            float moveX = -GetSectorWidth() * sectors;
            yield return _movingLayer.DOLocalMoveX(moveX, 1.05f).SetEase(Easing).SetRelative(true).WaitForCompletion();
        }

        private void ShowParticles(Vector3 position)
        {
            _raidParticleSystem.transform.position = position;
            _raidParticleSystem.Clear();
            _raidParticleSystem.Play();
        }
        
        /// <summary>
        /// Assumes every section panel is as wide as the first. First throws if there are no
        /// sections.
        /// </summary>
        private float GetSectorWidth()
        {
            return _backgrounds.First().GetComponent<RectTransform>().rect.width;
        }

        /// <summary>
        /// The target node shows as locked during the walk and becomes actual when the walk ends.
        /// Killing tweens on the icon first stops any running move so the two do not compete. It
        /// throws if no node has the next raid id.
        /// </summary>
        private IEnumerator ProcessMoveMercToNextRaid()
        {
            AbstractWorldMapNodeButton raidNode = GetNextRaidButton();
            if (raidNode == null)
            {
                throw new Exception("Last passed location was not found");
            }
            raidNode.MakeLocked();
            Vector2 localPoint = GetLocalPointForRect(_locatedAtTheMapObjectsParent, raidNode.transform.position);
            DOTween.Kill(_mercenaryIcon.transform);
            yield return _mercenaryIcon.transform.DOLocalMove(localPoint, 1.0f).SetEase(Easing).WaitForCompletion();
            raidNode.MakeActual();
        }

        /// <summary>
        /// Converts a world position to screen space with Camera.main, then into the given rect's
        /// local space. Slot comparisons and icon targets use this conversion.
        /// </summary>
        private Vector2 GetLocalPointForRect(RectTransform rectTransform, Vector3 worldPos)
        {
            Vector2 localPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, worldPos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, localPoint, Camera.main, out Vector2 point);

            return point;
        }

        /// <summary>
        /// The farm button is marked passed and the icon walks back to the current raid node. Then
        /// the button is locked and hidden, and start-raid mode is re-entered with a non-instant
        /// farm button show. The farm counter was already raised in Init.
        /// </summary>
        private IEnumerator ProcessCompleteFarmRaid()
        {
            _animated = true;
            AbstractWorldMapNodeButton farmRaidButton = GetCurrentFarmRaidButton();
            SoundManager.Instance.LevelComplete();
            farmRaidButton.MakePassed();
            ShowParticles(farmRaidButton.transform.position);
            yield return new WaitForSeconds(0.75f);
            yield return _mercenaryIcon.transform.DOMove(GetCurrentRaidButton().transform.position, 1.0f).SetEase(Easing).WaitForCompletion();
            farmRaidButton.MakeLocked();
            farmRaidButton.Hide(false);
            Init(WorkMode.StartRaid, SingletonSettings<Mercenaries>.Instance.CurrentMercenary, false);
            _animated = false;
        }
        
        /// <summary>
        /// Sections below index 10 have no farm raid. For example, raid 19 is in section 9 and gets
        /// null, while raid 20 is in section 10 and gets its button. Indexes past the end also give
        /// null.
        /// </summary>
        private AbstractWorldMapNodeButton GetCurrentFarmRaidButton()
        {
            int sectionIndex = Singleton<PlayerProgressManager>.Instance.CurrentRaidId / 2;

            if (sectionIndex < 10)
            {
                return null;
            }
            var section = _backgrounds.ElementAtOrDefault(sectionIndex);
            return section == null ? null : section.FarmNode;
        }
        
        /// <summary>
        /// For raid 0 or 1 the index is -1, and ElementAtOrDefault returns null.
        /// </summary>
        private AbstractWorldMapNodeButton GetPrevFarmRaidButton()
        {
            int sectionIndex = Singleton<PlayerProgressManager>.Instance.CurrentRaidId / 2;
            
            var section = _backgrounds.ElementAtOrDefault(sectionIndex - 1);
            return section == null ? null : section.FarmNode;
        }
        
        /// <summary>
        /// Find returns null when no node carries the current raid id.
        /// </summary>
        private AbstractWorldMapNodeButton GetCurrentRaidButton()
        {
            return _nodes.Find(b => b.RaidId == Singleton<PlayerProgressManager>.Instance.CurrentRaidId);
        }

        private AbstractWorldMapNodeButton GetNextRaidButton()
        {
            return _nodes.Find(b => b.RaidId == Singleton<PlayerProgressManager>.Instance.CurrentRaidId+1);
        }

        private void Close()
        {
            Close(false);
        }
        
        /// <summary>
        /// force skips the _animated and NodesLocked check, which is how FirstTime closes while
        /// holding both flags.
        /// </summary>
        private void Close(bool force)
        {
            if (!force)
            {
                if (_animated || NodesLocked)
                {
                    return;
                }
            }
            
            _closeButton.onClick.RemoveListener(Close);
            StartCoroutine(CloseCoroutine());
        }

        /// <summary>
        /// Waits until nothing is locked or animating, then holds both flags so no input interrupts
        /// the one-second pause before the forced close.
        /// </summary>
        private IEnumerator FirstTime()
        {
            yield return new WaitWhile(() => NodesLocked || _animated);
            NodesLocked = true;
            _animated = true;
            yield return new WaitForSeconds(1);
            Close(true);
        }

        /// <summary>
        /// Acts as a click on the current node, passing null as the pointer event data.
        /// </summary>
        public override void OnEnterPressed()
        {
            if (_animated || NodesLocked)
            {
                return;
            }
            AbstractWorldMapNodeButton currentNode = GetCurrentRaidButton();
            currentNode.OnPointerClick(null);
        }

        public override void OnEscapePressed()
        {
            Close();
        }

        /// <summary>
        /// Removes the segment that starts at this node and the one ending at it, which is keyed by
        /// the previous raid id. It then saves the destroyed flags in _nodes order, the order
        /// CreateNodes reads them back by index.
        /// </summary>
        public void OnNodeDestructed(int raidId)
        {
            if (_nodesTrackPoints.ContainsKey(raidId))
            {
                Destroy(_nodesTrackPoints[raidId]);
                _nodesTrackPoints.Remove(raidId);
            }
            
            raidId--;
            if (_nodesTrackPoints.ContainsKey(raidId))
            {
                Destroy(_nodesTrackPoints[raidId]);
                _nodesTrackPoints.Remove(raidId);
            }
            
            var nodesString = JsonConvert.SerializeObject(_nodes.Select(x => x.IsDestructed).ToList());

            Singleton<PlayerProgressManager>.Instance.DestructedNodes = nodesString;
        }
    }
}
