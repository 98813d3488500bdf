namespace AlvoRo
{
    /// <summary>
    /// One of a mercenary's perks at its level; an upgrade is paid in credits.
    /// </summary>
    public class Perk
    {
        private readonly PerkSettings _settings;
        private readonly Mercenary _owner;

        public Perk(PerkSettings settings, Mercenary owner, int level)
        {
            _settings = settings;
            _owner = owner;
            Level = level;
        }

        public PerkType Type => _settings.Type;

        public int Level { get; private set; }

        public bool IsMaxLevel => Level >= _settings.Costs.Count;

        /// <summary>
        /// The price of the next level.
        /// </summary>
        public int UpgradeCost => IsMaxLevel ? 0 : _settings.Costs[Level];

        /// <summary>
        /// Health and damage points for those perks, the repeat chance in percent for the skill.
        /// </summary>
        public int CurrentValue => _settings.Values[Level];

        public bool IsAvailableForSale => _owner.IsUnlocked && !IsMaxLevel && Singleton<Credits>.Instance.Value >= UpgradeCost;

        public void Upgrade()
        {
            if (!IsAvailableForSale)
            {
                return;
            }

            Singleton<Credits>.Instance.Value -= UpgradeCost;
            Level++;
            SingletonSettings<Mercenaries>.Instance.RaisePerkUpgraded(this);
        }
    }
}
