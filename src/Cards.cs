using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace AlvoRo
{
    public class Cards : SingletonSettings<Cards>
    {
        [JsonProperty("Cards")] private List<CardInfo> _cards = new List<CardInfo>();

        public CardInfo GetCardInfo(string id, CardType type) => _cards.First(x => x.Id == id && x.Type == type);

        /// <summary>
        /// A weighted pick among the cards of that rarity, leaving out mercenaries that can't be obtained.
        /// </summary>
        public CardInfo GetRandomCard(CardRarity rarity) => DropManager<CardInfo>.GenerateDrop(_cards.Where(x => x.Rarity == rarity
            && (x.Type != CardType.Mercenary || SingletonSettings<Mercenaries>.Instance.CanBeObtained(SingletonSettings<Mercenaries>.Instance[x.Id].Type))).ToList(), x => x.Value);
    }
}
