namespace MaWorld_csver
{
    /// <summary>
    /// 向き　ex. Direction + 1 で右手に90度傾ける
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// Order is clockwise, so Down + 1 leaves the range and must wrap modulo 4.
        /// </summary>
        Left,
        Up,
        Right,
        Down
    }
}
