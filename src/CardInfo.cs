using Newtonsoft.Json;

namespace AlvoRo
{
    /// <summary>
    /// One reward card: Id names what it gives (a mercenary, location, monster, item or weapon, or
    /// the credit amount), Type says which.
    /// </summary>
    public class CardInfo
    {
        public CardInfo()
        {
        }

        public CardInfo(string id, int value, CardType type, CardRarity rarity)
        {
            Id = id;
            Value = value;
            Type = type;
            Rarity = rarity;
        }

        [JsonProperty] public string Id { get; private set; }

        /// <summary>
        /// The chance weight among cards of the same rarity.
        /// </summary>
        [JsonProperty] public int Value { get; private set; } = 100;

        [JsonProperty] public CardType Type { get; private set; }

        [JsonProperty] public CardRarity Rarity { get; private set; }
    }
}
