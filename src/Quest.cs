using Newtonsoft.Json;

namespace AlvoRo
{
    /// <summary>
    /// One goal: MaxProgress events of Type, for TargetType (a MonsterType or AmmoType, -1 for
    /// any). Reward is in credits, -1 for a gold box.
    /// </summary>
    public class Quest
    {
        [JsonProperty] public QuestType Type { get; private set; }

        [JsonProperty] public int TargetType { get; private set; } = -1;

        [JsonProperty] public int MaxProgress { get; private set; }

        [JsonProperty] public int CurrentProgress { get; set; }

        [JsonProperty] public int Reward { get; private set; }

        [JsonIgnore] public bool IsCompleted => CurrentProgress >= MaxProgress;

        public bool Matches(QuestType type, int target) => Type == type && !IsCompleted && (TargetType == -1 || TargetType == target);

        public Quest Copy() => (Quest)MemberwiseClone();
    }
}
