namespace AlvoRo
{
    /// <summary>
    /// Later members take priority when several are applied; None is no cursor of its own.
    /// </summary>
    public enum CursorMode
    {
        None,
        Normal,
        Take,
        Attack,
        Unavailable,
        Loading
    }
}
