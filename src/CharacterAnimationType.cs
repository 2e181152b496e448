/*
 * Names the animation states of a character, with None as the default value zero.
 */
namespace MaWorld_csver
{
    /// <summary>
    ///  キャラクターのアニメーション
    /// </summary>
    public enum CharacterAnimationType
    {
        None,
        Work,
        Hit,
        Jump
    }
}
