/*
 * A tile position packed into one int, with x in bits 4 to 7 and y in bits 0 to 3, so (3,5) is
 * stored as 0x35 = 53. It converts implicitly to and from that int, and it maps between grid cells
 * and screen pixels using 48-pixel chips offset by (160,60).
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MaWorld_csver
{
    public class CPosition
    {
        public static readonly int MAP_CHIP_WIDTH = 48;
        public static readonly int MAP_CHIP_HEIGHT = 48;
        public static readonly int MAP_OFFSET_X = 160;
        public static readonly int MAP_OFFSET_Y = 60;

        // リファクタリング時注意
        private int pos;

        public CPosition()
        {
            pos = 0;
        }

        public CPosition(int position)
        {
            pos = position;
        }

        public CPosition(int x, int y)
        {
            pos = x * 16 + y;
        }

        public int x
        {
            get
            {
                return (pos & 0xF0) >> 4;
            }
            set
            {
                pos = (value << 4) | (pos & 0x0F);
            }
        }

        public int y
        {
            get
            {
                return (pos & 0x0F);
            }
            set
            {
                // Only the low four bits of the value are kept, so setting y to 17 stores 1.
                pos = (pos & 0xF0) | (value & 0x0F);
            }
        }

        /// <summary>
        /// マップ上の座標から、画面での横位置を返す
        /// </summary>
        public int ScrX
        {
            get
            {
                // For x = 2 this gives 2*48 + 160 = 256.
                return x * MAP_CHIP_WIDTH + MAP_OFFSET_X;
            }
        }
        /// <summary>
        /// マップ上での座標から、画面での縦位置を返す
        /// </summary>
        public int ScrY
        {
            get
            {
                return y * MAP_CHIP_HEIGHT + MAP_OFFSET_Y;
            }
        }

        public static CPosition ConvertScrToMap(int ScrX, int ScrY)
        {
            // Integer division truncates toward zero, so ScrX 256 to 303 all give column 2, and
            // pixels up to 47 left of the offset still give column 0.
            return new CPosition((ScrX - MAP_OFFSET_X) / MAP_CHIP_WIDTH, (ScrY - MAP_OFFSET_Y) / MAP_CHIP_HEIGHT);
        }

        public static CPosition ConvertScrToCursorPos(int ScrX,int ScrY)
        {
            // Half a chip is subtracted first, so ScrX 280 gives (280-160-24)/48 = 2, and each
            // column's range starts at the middle of a chip.
            return new CPosition((ScrX - MAP_OFFSET_X - MAP_CHIP_WIDTH / 2) / MAP_CHIP_WIDTH, (ScrY - MAP_OFFSET_Y - MAP_CHIP_HEIGHT / 2) / MAP_CHIP_HEIGHT);
        }

        public static CPosition operator +(CPosition a, CPosition b)
        {
            // The components are not clamped: y 10 plus y 8 gives 18, which adds 16 to the packed
            // value and reads back as x one higher and y 2.
            return new CPosition(a.x+b.x,a.y+b.y);
        }
        public static implicit operator CPosition(int value)
        {
            return new CPosition(value);
        }

        public static implicit operator int(CPosition value)
        {
            return value.pos;
        }
    }
}
