/*
 * Data classes for world-map biomes, transitions between sections, reward and storyline locations,
 * reward cards and dialogue phrases. Each keeps its values in private fields marked for both Unity
 * serialization and Json.NET. Read-only properties marked JsonIgnore expose those fields, so JSON
 * reads and writes the fields alone. List properties hand out copies, so callers cannot change the
 * stored lists. PhraseSettings also builds the localization key for the speaking character's title
 * from the speaker on the side the talk bubble points to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

namespace AlvoRo
{
    [Serializable]
    public class BiomeSettings
    {
        [JsonProperty("Type")]
        [SerializeField] private WorldMapSectionType _type;

        [JsonIgnore]
        public WorldMapSectionType Type
        {
            get
            {
                return _type;
            }
        }

        [JsonProperty("AtStorylineStartIndex")]
        [SerializeField] private int _atStorylineStartIndex;

        [JsonIgnore]
        public int AtStorylineStartIndex
        {
            get
            {
                return _atStorylineStartIndex;
            }
        }

        [JsonProperty("AtStorylineEndIndex")]
        [SerializeField] private int _atStorylineEndIndex = 10;

        [JsonIgnore]
        public int AtStorylineEndIndex
        {
            get
            {
                return _atStorylineEndIndex;
            }
        }

        [JsonProperty("Transitions")]
        [SerializeField] private List<SectionalTransition> _transitions;

        [JsonIgnore]
        public List<SectionalTransition> Transitions
        {
            get
            {
                // ToList copies the list, and a null field makes this throw ArgumentNullException.
                return _transitions.ToList();
            }
        }
    }

    [Serializable]
    public class SectionalTransition
    {
        [JsonProperty("DirectionOfImage")]
        [SerializeField] private DirectionOfImage _directionOfImage;
        [JsonProperty("NextSectionType")]
        [SerializeField] private WorldMapSectionType _nextSectionType = WorldMapSectionType.Vulcanic;
        [JsonProperty("SectionType")]
        [SerializeField] private WorldMapSectionType _sectionType = WorldMapSectionType.DesertAndVulcanic;

        [JsonIgnore]
        public DirectionOfImage DirectionOfImage
        {
            get
            {
                return _directionOfImage;
            }
        }

        [JsonIgnore]
        public WorldMapSectionType NextSectionType
        {
            get
            {
                return _nextSectionType;
            }
        }

        [JsonIgnore]
        public WorldMapSectionType SectionType
        {
            get
            {
                return _sectionType;
            }
        }
    }

    [Serializable]
    public class RewardLocationSettings : WorldMapLocationSettings
    {
        [JsonProperty("Cards")]
        [SerializeField] private List<CardRewardSettings> _cards;

        [JsonIgnore]
        public List<CardRewardSettings> Cards
        {
            get
            {
                // Returns a copy, so callers cannot change the stored card list.
                return _cards.ToList();
            }
        }
    }

    [Serializable]
    public class CardRewardSettings
    {
        [JsonProperty("Id")]
        [SerializeField] private string _id;

        [JsonIgnore]
        public string Id
        {
            get
            {
                return _id;
            }
        }

        [JsonProperty("CardType")]
        [SerializeField] private CardType _cardType;

        [JsonIgnore]
        public CardType CardType
        {
            get
            {
                return _cardType;
            }
        }
    }

    [Serializable]
    public class StorylineLocationSettings : WorldMapLocationSettings
    {
        [JsonProperty("Phrases", Order = 1)]
        [SerializeField] private List<PhraseSettings> _phrases;

        [JsonIgnore]
        public List<PhraseSettings> Phrases
        {
            get
            {
                return _phrases.ToList();
            }
        }
    }

    [Serializable]
    public class PhraseSettings
    {
        [JsonProperty("LeftImageId")]
        [SerializeField] private string _leftImageId;
        [JsonProperty("RightImageId")]
        [SerializeField] private string _rightImageId;
        [JsonProperty("PhraseLocalizationId")]
        [SerializeField] private string _phraseLocalizationId;
        [JsonProperty("DirectionOfTalkBubble")]
        [SerializeField] private DirectionOfImage _directionOfTalkBubble;

        [JsonIgnore]
        public DirectionOfImage DirectionOfTalkBubble
        {
            get
            {
                return _directionOfTalkBubble;
            }
        }

        [JsonIgnore]
        public string TitleLocalizationId
        {
            get
            {
                // A Left bubble takes the left speaker; any other direction takes the right one.
                return DirectionOfTalkBubble == DirectionOfImage.Left ? GetTitle(_leftImageId) : GetTitle(RightImageId);
            }
        }

        [JsonIgnore]
        public string PhrasesLocalizationId
        {
            get
            {
                return _phraseLocalizationId;
            }
        }

        [JsonIgnore]
        public string LeftImageId
        {
            get
            {
                return _leftImageId;
            }
        }

        [JsonIgnore]
        public string RightImageId
        {
            get
            {
                return _rightImageId;
            }
        }

        private string GetTitle(string speaker)
        {
            // An empty id gives an empty key, and base and monster pass through unchanged. Any
            // other id is prefixed, so trooper becomes class.trooper. A null id falls to default
            // and gives "class.".
            switch (speaker)
            {
                case "":
                    return string.Empty;
                case "base":
                    return "base";
                case "monster":
                    return "monster";
                default:
                    return "class." + speaker;
            }
        }
    }
}
