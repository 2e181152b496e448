/*
 * Tracks nine keys so that a press counts only once. Update passes each key's counter to
 * CCheckIO.CheckKeyState, and a property is true only while that counter equals 1. Update must
 * therefore run once per frame, before the properties are read.
 */
using Microsoft.Xna.Framework.Input;

namespace MaWorld_csver
{
    /// <summary>
    /// キーボードの状態。各キーは押された瞬間のUpdateでだけtrueになる
    /// </summary>
    static class CKeyState
    {
        private static int up, down, left, right, enter, x, z, c, f1;

        public static void Update()
        {
            CCheckIO.CheckKeyState(ref up, Keys.Up);
            CCheckIO.CheckKeyState(ref down, Keys.Down);
            CCheckIO.CheckKeyState(ref left, Keys.Left);
            CCheckIO.CheckKeyState(ref right, Keys.Right);
            CCheckIO.CheckKeyState(ref enter, Keys.Enter);
            CCheckIO.CheckKeyState(ref x, Keys.X);
            CCheckIO.CheckKeyState(ref z, Keys.Z);
            CCheckIO.CheckKeyState(ref c, Keys.C);
            CCheckIO.CheckKeyState(ref f1, Keys.F1);
        }

        /// <summary>
        /// Reading leaves the counter unchanged, so several reads in one frame agree.
        /// </summary>
        public static bool Up { get { return up == 1; } }
        public static bool Down { get { return down == 1; } }
        public static bool Left { get { return left == 1; } }
        public static bool Right { get { return right == 1; } }
        public static bool Enter { get { return enter == 1; } }
        public static bool X { get { return x == 1; } }
        public static bool Z { get { return z == 1; } }
        public static bool C { get { return c == 1; } }
        public static bool F1 { get { return f1 == 1; } }
    }
}
