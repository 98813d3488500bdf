/*
 * A map section whose background and node buttons are mirrored horizontally for right-to-left
 * sections. Init must run first, since both node setters read WorldMapSection for the direction.
 * Each setter reparents a button onto its slot and records it, and that record is what the
 * IsFirstNodeFree and IsSecondNodeFree checks read. Decorations are chosen from the section index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class WorldMapSectionPanel : MonoBehaviour
    {
        [SerializeField] private WorldMapSectionType _worldMapSectionType;
        [SerializeField] private Image _background;

        [SerializeField] private Transform _firstNodeParent;
        [SerializeField] private Transform _secondNodeParent;
        [SerializeField] private Transform _farmRaidNodeParent;

        [SerializeField] GameObject _firstDecoration, _secondDecoration;
        private AbstractWorldMapNodeButton _firstNode, _secondNode;

        public WorldMapSection WorldMapSection { get; private set; }
        public Transform FarmRaidNodeSlot => _farmRaidNodeParent;
        public WorldMapSectionType WorldMapSectionType => _worldMapSectionType;

        public bool IsFirstNodeFree => _firstNode == null;
        public bool IsSecondNodeFree => _secondNode == null;

        public void Init(WorldMapSection worldMapSection)
        {
            WorldMapSection = worldMapSection;
            int direction = WorldMapSection.DirectionOfImage == WorldMapDirection.LeftToRight ? 1 : -1;
            // An x scale of -1 flips the background for right-to-left sections.
            _background.transform.localScale = new Vector3(direction, 1f, 1f);
            UpdateDecor(worldMapSection.SectionIndex);
        }

        public void SetFirstNode(AbstractWorldMapNodeButton abstractWorldMapNodeButton)
        {
            // worldPositionStays false keeps the prefab's local layout, which is then centred on
            // the slot and flipped to match the background.
            abstractWorldMapNodeButton.transform.SetParent(_firstNodeParent, false);
            abstractWorldMapNodeButton.transform.localPosition = new Vector3(0f, 0f, 0f);
            _firstNode = abstractWorldMapNodeButton;

            int direction = WorldMapSection.DirectionOfImage == WorldMapDirection.LeftToRight ? 1 : -1;
            abstractWorldMapNodeButton.transform.localScale = new Vector3(direction, 1f, 1f);
        }

        public Transform FirstNodeParent => _firstNodeParent;

        public void SetSecondNode(AbstractWorldMapNodeButton abstractWorldMapNodeButton)
        {
            abstractWorldMapNodeButton.transform.SetParent(_secondNodeParent, false);
            abstractWorldMapNodeButton.transform.localPosition = new Vector3(0f, 0f, 0f);
            _secondNode = abstractWorldMapNodeButton;

            int direction = WorldMapSection.DirectionOfImage == WorldMapDirection.LeftToRight ? 1 : -1;
            abstractWorldMapNodeButton.transform.localScale = new Vector3(direction, 1f, 1f);
        }

        public Transform SecondNodeParent => _secondNodeParent;

        /// <summary>
        /// This is not part of the free-slot tracking; it is only stored for callers.
        /// </summary>
        public AbstractWorldMapNodeButton FarmNode { get; set; }

        /// <summary>
        /// A multiple of 7 shows only the right decoration; otherwise a multiple of 3 shows only
        /// the left one; else neither. Index 0 or 21 gives right only, 9 gives left only.
        /// </summary>
        void UpdateDecor(int index)
        {
            bool leftDecor = false;
            bool rightDecor = false;
            bool leftFirst = index % 3 == 0;
            bool rightFirst = index % 7 == 0;
            if (rightFirst)
            {
                rightDecor = true;
            }
            else if (leftFirst)
            {
                leftDecor = true;
            }

            _firstDecoration.SetActive(leftDecor);
            _secondDecoration.SetActive(rightDecor);
            var leftDecoration = _firstDecoration.GetComponent<Decoration>();
            if (leftDecoration != null)
            {
                // Both decorations are initialised even when hidden; index 5 gives ids "010" and
                // "011", and the flag is true for indices up to 15.
                leftDecoration.Init((index * 2).ToString("D3"), index <= 15);
            }

            var rightDecoration = _secondDecoration.GetComponent<Decoration>();
            if (rightDecoration != null)
            {
                rightDecoration.Init((index * 2 + 1).ToString("D3"),
                    index <= 15);
            }
        }
    }
}
