/*
 * Keeps this frame's and the previous frame's mouse state, so a button counts as pressed only on
 * the update where it went from released to pressed.
 */
using Microsoft.Xna.Framework.Input;

namespace MaWorld_csver
{
    /// <summary>
    /// マウスの状態。各ボタンは押された瞬間のUpdateでだけtrueになる
    /// </summary>
    static class CMouseState
    {
        private static MouseState current, previous;

        public static void Update()
        {
            // Update must run once per frame: a second call in the same frame copies current into
            // previous and hides the press.
            previous = current;
            current = Mouse.GetState();
        }

        public static int X { get { return current.X; } }
        public static int Y { get { return current.Y; } }

        public static bool LeftButtonPressed
        {
            get { return current.LeftButton == ButtonState.Pressed && previous.LeftButton == ButtonState.Released; }
        }

        public static bool RightButtonPressed
        {
            get { return current.RightButton == ButtonState.Pressed && previous.RightButton == ButtonState.Released; }
        }

        public static bool MiddleButtonPressed
        {
            get { return current.MiddleButton == ButtonState.Pressed && previous.MiddleButton == ButtonState.Released; }
        }
    }
}
