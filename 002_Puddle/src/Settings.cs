namespace Puddle
{
    /// <summary>
    /// Game settings, read from Content/Settings.xml
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Name of the level played first (a file in Content/Levels)
        /// </summary>
        public string FirstLevel { get; set; }
    }
}
