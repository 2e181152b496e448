using Microsoft.Xna.Framework.Input;

namespace MaWorld_csver
{
	/// <summary>
	/// Tracks one key across frames in a caller-held int: 0 is up, 1 is pressed on this call, and 2
	/// is still held. Any nonzero prior value counts as down, so it must run once per frame.
	/// </summary>
	static class CCheckIO
	{
        /// <summary>
        /// 引数のキーの状態をチェックします
        /// </summary>
        /// <param name="KeyState">状態を格納する変数</param>
        /// <param name="val">キー入力</param>
        public static void CheckKeyState(ref int KeyState, Keys val)
        {
            if (KeyState == 0)
            {
                KeyState = Keyboard.GetState().IsKeyDown(val) ? 1 : 0;
            }
            else
            {
                KeyState = Keyboard.GetState().IsKeyDown(val) ? 2 : 0;
            }
        }
	}
}
