namespace AlvoRo
{
    /// <summary>
    /// A hit on a monster while its abilities process it: Value starts as a factor of 1 and is
    /// multiplied by the attacker's damage last.
    /// </summary>
    public struct IncomingDamage
    {
        public float Value;
        public bool IsMiss;
        public bool IsCrit;
        public AmmoType Type;
    }
}
