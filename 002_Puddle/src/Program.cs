namespace Puddle
{
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            using (PuddleGame game = new PuddleGame())
            {
                game.Run();
            }
        }
    }
}
