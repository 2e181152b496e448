/*
 * Loads a button's two textures from assetName with _ON and _OFF suffixes. baseWidth and
 * baseHeight report the OFF texture's size, so layout uses that image's size for both.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MaWorld_csver
{
    /// <summary>
    /// ボタンの選択時(ON)と非選択時(OFF)の画像
    /// </summary>
    public class CButtonTexture
    {
        public Texture2D ON { get; private set; }
        public Texture2D OFF { get; private set; }

        public CButtonTexture(ContentManager content, string assetName)
        {
            ON = content.Load<Texture2D>(assetName + "_ON");
            OFF = content.Load<Texture2D>(assetName + "_OFF");
        }

        public int baseWidth
        {
            get { return OFF.Width; }
        }

        public int baseHeight
        {
            get { return OFF.Height; }
        }
    }
}
