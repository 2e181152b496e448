/*
 * Loads count textures named assetName_0 up to assetName_(count-1) and serves them by index.
 * FlashStateLength is that count.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MaWorld_csver
{
    /// <summary>
    /// 点滅するカーソルの画像。assetName_番号 の名前で読み込む
    /// </summary>
    class CCursorImage
    {
        private Texture2D[] textures;

        public CCursorImage(int count, ContentManager Content, string assetName)
        {
            textures = new Texture2D[count];
            for (int i = 0; i < count; i++)
            {
                textures[i] = Content.Load<Texture2D>(assetName + "_" + i);
            }
        }

        public int FlashStateLength
        {
            get { return textures.Length; }
        }

        public Texture2D Texture(int i)
        {
            // An index outside 0..count-1 throws.
            return textures[i];
        }
    }
}
