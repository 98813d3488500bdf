namespace AlvoRo
{
    /// <summary>
    /// The game's credits, opened from the settings; it closes like any menu.
    /// </summary>
    public class CreditsMenu : CommonMenu
    {
    }
}
