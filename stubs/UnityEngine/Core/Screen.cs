// Stand-in for UnityEngine.Screen and Cursor (plain headless engine replacement): a fixed
// 1920x1080 screen; the cursor only records what it was set to.
namespace UnityEngine
{
    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        /// <summary>The texture last set (null is the system cursor).</summary>
        public static Texture2D Current { get; private set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => Current = texture;
    }
}
