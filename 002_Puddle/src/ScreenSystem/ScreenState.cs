namespace Puddle.ScreenSystem
{
    /// <summary>
    /// Where a screen is in its life on the screen stack
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden
    }
}
