using System;

namespace MaWorld_csver
{
    /// <summary>
    /// 汎用の関数
    /// </summary>
    static class utility
    {
        /// <summary>
        /// min &lt;= value &lt;= max のときtrue
        /// </summary>
        public static bool IsIndexInRange(int min, int max, int value)
        {
            return min <= value && value <= max;
        }

        /// <summary>
        /// Writes the message to standard error. A fatal error ends the program with an exception
        /// that carries the message.
        /// </summary>
        public static void ShowError(string message, bool fatal)
        {
            Console.Error.WriteLine(message);
            if (fatal)
            {
                throw new Exception(message);
            }
        }
    }
}
