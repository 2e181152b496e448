/*
 * Lists the commands, with nune as zero and two rotation commands.
 */
namespace MaWorld_csver
{
    /// <summary>
    /// コマンド
    /// </summary>
    public enum Command
    {
        nune,
        RotateRight,
        RotateLeft,
    }
}
