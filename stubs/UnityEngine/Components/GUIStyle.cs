// Stand-in for UnityEngine.GUIStyle and GUIStyleState (plain headless engine replacement): the
// immediate-mode GUI never draws here (OnGUI is never called); a style only keeps its settings.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyle() { }

        public string name { get; set; } = "";
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
    }
}
