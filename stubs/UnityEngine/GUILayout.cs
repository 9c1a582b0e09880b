// Stand-in for the Unity engine's immediate-mode GUILayout, as far as the Facebook base class draws
// its status: there is no screen, so nothing is drawn.
namespace UnityEngine
{
    public static class GUILayout
    {
        public static void Label(string text)
        {
        }

        public static void Label(Texture image)
        {
        }
    }
}
