/*
 * Names the player and enemy sub-modes with fixed values zero and one.
 */
namespace MaWorld_csver
{
    /// <summary>
    /// CharacterTurnのサブモード
    /// </summary>
    public enum SubGameMode
    {
        MovePlayer = 0,
        MoveEnemy = 1
    }
}
