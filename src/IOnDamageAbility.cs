namespace AlvoRo
{
    /// <summary>
    /// An ability that changes the hits its monster takes; a preview must leave the ability as it is.
    /// </summary>
    public interface IOnDamageAbility
    {
        void ProcessDamage(ref IncomingDamage damage, bool isPreview);
    }
}
