/// <summary>
/// Holds one achievement's enum type, display name, description and local unlock state, plus a
/// NeedSync flag and an optional stat with the value it must reach.
/// </summary>
public class Achievement
{
    /// <summary>
    /// Uses SteamStat.None and -1 to mean the achievement has no stat threshold.
    /// </summary>
    public Achievement(AchievementType achievement, string name, string desc) : this(achievement, SteamStat.None, -1, name, desc)
    {
    }

    public Achievement(AchievementType achievement, SteamStat stat, int requiredValue, string name, string desc)
    {
        Type = achievement;
        Name = name;
        Description = desc;
        IsAchieved = false;
        Stat = stat;
        RequiredValue = requiredValue;
    }

    public AchievementType Type { get; private set; }

    public SteamStat Stat { get; private set; }

    public int RequiredValue { get; private set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public bool IsAchieved { get; set; }

    public bool NeedSync { get; set; }

    /// <summary>
    /// Gives the API name from the enum's numeric value, e.g. a type with value 7 becomes
    /// "Achieve_7".
    /// </summary>
    public static implicit operator string(Achievement achievement)
    {
        return string.Format("Achieve_{0}", (uint)achievement.Type);
    }
}
