/*
 * A map character that steps one cell at a time the way it faces, turns by quarter turns, and
 * slides its drawn image across MOVE_FRAMES frames per step. Direction values index STEP_X and
 * STEP_Y, so Direction must run Left, Up, Right, Down as 0..3. SaveUserTurnData and Undo keep one
 * snapshot of position, direction and death for undoing a user turn.
 */
using Microsoft.Xna.Framework.Graphics;

namespace MaWorld_csver
{
    /// <summary>
    /// マップ上を歩くキャラクター
    /// </summary>
    public class CCharacter : CDirectionalPosition
    {
        /// <summary>
        /// 1マス進むアニメーションのフレーム数
        /// </summary>
        private static readonly int MOVE_FRAMES = 30;
        // Left, Up, Right, Down の1歩
        private static readonly int[] STEP_X = { -1, 0, 1, 0 };
        private static readonly int[] STEP_Y = { 0, -1, 0, 1 };

        private CCharacterImage Image;
        // Undo用
        private int savedPosition;
        private CDirection savedDirection;
        private bool savedIsDead;

        public bool IsDead { get; set; }
        public bool IsMoved { get; set; }
        public CharacterAnimationType AnimType { get; set; }
        public float MoveValueX { get; private set; }
        public float MoveValueY { get; private set; }

        public CCharacter(CPosition PosInitial, CDirection DireInitial, CCharacterImage Image)
            : base(PosInitial, DireInitial)
        {
            this.Image = Image;
        }

        public Direction DirectionCurrent
        {
            get { return direction; }
        }

        /// <summary>
        /// 向いている方向に1歩進んだ場所。盤の外では座標が0..9を外れる
        /// </summary>
        public CPosition MovedPos
        {
            // Works on a copy, so the character itself does not move; at (9, 4) facing Right it
            // gives (10, 4).
            get
            {
                CPosition pos = new CPosition(this);
                pos.x += STEP_X[(int)DirectionCurrent];
                pos.y += STEP_Y[(int)DirectionCurrent];
                return pos;
            }
        }

        public void Move()
        {
            Move(STEP_X[(int)DirectionCurrent], STEP_Y[(int)DirectionCurrent]);
        }

        public void Move(int dx, int dy)
        {
            x += dx;
            y += dy;
            // Every Move sets IsMoved; nothing in this class clears it.
            IsMoved = true;
        }

        public void Move(int dx, int dy, Direction direction)
        {
            Move(dx, dy);
            this.direction = direction;
        }

        public void TurnRight()
        {
            // Turn(1) goes one step along Left, Up, Right, Down, so facing Down gives Left.
            direction = direction.Turn(1);
        }

        public void TurnLeft()
        {
            // Three right quarter turns make one left turn.
            direction = direction.Turn(3);
        }

        public void TurnBack()
        {
            direction = direction.Turn(2);
        }

        public void SaveUserTurnData()
        {
            // Stored as CPosition's int conversion; Undo converts it back.
            savedPosition = this;
            savedDirection = direction;
            savedIsDead = IsDead;
        }

        /// <summary>
        /// SaveUserTurnDataの時点に戻す。まだ保存していなければ何もしない
        /// </summary>
        public void Undo()
        {
            // savedDirection stays null until the first SaveUserTurnData, so null marks that
            // nothing is saved.
            if (savedDirection == null)
            {
                return;
            }
            x = ((CPosition)savedPosition).x;
            y = ((CPosition)savedPosition).y;
            direction = savedDirection;
            IsDead = savedIsDead;
        }

        /// <summary>
        /// 1フレーム分、向いている方向へ画像をずらす
        /// </summary>
        public void MoveAnimation()
        {
            // Each call adds 1/30 of a chip. After 30 calls the image has moved one whole chip,
            // and ResetMoveValue must zero it before the next step.
            MoveValueX += STEP_X[(int)DirectionCurrent] * (float)MAP_CHIP_WIDTH / MOVE_FRAMES;
            MoveValueY += STEP_Y[(int)DirectionCurrent] * (float)MAP_CHIP_HEIGHT / MOVE_FRAMES;
        }

        public void ResetMoveValue()
        {
            MoveValueX = 0;
            MoveValueY = 0;
        }

        public Texture2D image(int frame)
        {
            // Needs an image; on a character built with a null image this throws.
            return Image.Texture(DirectionCurrent, frame);
        }
    }
}
