/*
 * A floor cell that counts down once per Update and sets its map cell to 0 when the count reaches
 * -1. saveFloorData and Undo keep one snapshot of its place and count for undoing a user turn.
 */
namespace MaWorld_csver
{
    /// <summary>
    /// 踏まれた壊れる床。キャラクターターンごとにCountが減り、-1で穴になる
    /// </summary>
    class CBreakableFloor : CPosition, IDelayedGimic
    {
        public int Count { get; private set; }
        // Undo用
        private bool IsSaved = false;
        private int savedPosition;
        private int savedCount;

        public CBreakableFloor(CPosition pos) : base(pos)
        {
            Count = 1;
        }

        public void Update(CMap map)
        {
            // Starting from 1, the second Update makes the hole; later Updates take the count
            // below -1 and do not write to the map again.
            Count--;
            if (Count == -1)
            {
                map.MapCurrent[x, y] = 0;
            }
        }

        public void saveFloorData()
        {
            IsSaved = true;
            // The position is kept as the int that CPosition converts to, and Undo converts it
            // back.
            savedPosition = this;
            savedCount = Count;
        }

        /// <summary>
        /// saveFloorDataの時点に戻す。その後に作られた床ならtrue
        /// </summary>
        public bool Undo()
        {
            if (!IsSaved)
            {
                return true;
            }
            x = ((CPosition)savedPosition).x;
            y = ((CPosition)savedPosition).y;
            Count = savedCount;
            return false;
        }
    }
}
