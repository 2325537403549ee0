namespace Easter
{
    // Screen size the game is laid out for.
    public static class XGraphics
    {
        public static int mnScreenWidth = 1280;
        public static int mnScreenHeight = 720;
    }
}
