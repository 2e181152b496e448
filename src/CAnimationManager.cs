/*
 * Holds an animation's length in frames, set once by the constructor and read-only after that.
 */
namespace MaWorld_csver
{
    /// <summary>
    /// アニメーションの長さ(フレーム数)
    /// </summary>
    public class CAnimationManager
    {
        public int Length { get; private set; }

        public CAnimationManager(int length)
        {
            Length = length;
        }
    }
}
