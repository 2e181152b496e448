/*
 * Holds the cursor's cell, which marks the top-left of the 2x2 block to rotate, and passes
 * flash-frame requests on to its flashing image.
 */
using Microsoft.Xna.Framework.Graphics;

namespace MaWorld_csver
{
    /// <summary>
    /// 回転する2x2ブロックの左上を指すカーソル
    /// </summary>
    class CCursor : CPosition
    {
        private CCursorImage Image;

        public CCursor(CPosition PosInitial, CCursorImage Image) : base(PosInitial)
        {
            this.Image = Image;
        }

        public int FlashStateLength
        {
            get { return Image.FlashStateLength; }
        }

        public Texture2D Texture(int i)
        {
            return Image.Texture(i);
        }
    }
}
