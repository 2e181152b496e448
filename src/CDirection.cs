/*
 * An immutable direction wrapper that converts implicitly to and from the Direction enum, so
 * either can be passed where the other is expected. Turn returns a turned copy.
 */
namespace MaWorld_csver
{
    /// <summary>
    /// 向きのオブジェクト。変更されないので共有してよい
    /// </summary>
    public class CDirection
    {
        private readonly Direction dire;

        public CDirection(Direction direction)
        {
            dire = direction;
        }

        /// <summary>
        /// マップファイルから読んだ値
        /// </summary>
        public CDirection(int direction)
        {
            dire = (Direction)direction;
        }

        /// <summary>
        /// quarter回、右手に90度傾けた向き。4で一周する
        /// </summary>
        public CDirection Turn(int quarter)
        {
            // With a non-negative quarter the result stays 0..3; value 3 turned by 2 gives 5 % 4 =
            // 1.
            return new CDirection(((int)dire + quarter) % 4);
        }

        public static implicit operator Direction(CDirection value)
        {
            return value.dire;
        }

        public static implicit operator CDirection(Direction value)
        {
            return new CDirection(value);
        }
    }
}
