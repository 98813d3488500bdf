namespace AlvoRo
{
    /// <summary>
    /// Stored as a byte; the settings button steps through the values in this order.
    /// </summary>
    public enum Lang : byte
    {
        English,
        Russian,
        Chinese
    }
}
