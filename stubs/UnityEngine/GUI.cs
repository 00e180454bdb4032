// Stand-in for Unity's engine (not rebuilt here): the immediate-mode GUI of OnGUI, which the player never calls since it draws nothing.
namespace UnityEngine
{
    public static class GUI
    {
        /// <summary>
        /// Draws nothing in this stub; Unity draws a box, only from OnGUI.
        /// </summary>
        public static void Box(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text)
        {
        }
    }
}
