namespace Puddle.Physics
{
    /// <summary>
    /// What a killing zone does to the fluid; each kind but Unknown plays the cue "Kill" + its name
    /// </summary>
    public enum KillingType
    {
        Unknown,
        Fire,
        Acid
    }
}
