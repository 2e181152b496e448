/*
 * Loads a character's textures into a grid indexed by direction and frame, and picks the texture
 * for a given direction and frame. The grid has one row when the image is not directional and one
 * column when it is not animated.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MaWorld_csver
{
    /// <summary>
    /// キャラクターの画像。assetName_向き_コマ の名前で読み込む
    /// </summary>
    public class CCharacterImage
    {
        private Texture2D[,] textures;
        private bool IsDirectional;

        /// <param name="IsDirectional">向きごとに画像を持つ</param>
        /// <param name="IsAnimated">コマ送りする</param>
        /// <param name="FrameLength">コマ数</param>
        public CCharacterImage(bool IsDirectional, bool IsAnimated, int FrameLength, ContentManager Content, string assetName)
        {
            this.IsDirectional = IsDirectional;
            textures = new Texture2D[IsDirectional ? 4 : 1, IsAnimated ? FrameLength : 1];
            for (int d = 0; d < textures.GetLength(0); d++)
            {
                for (int f = 0; f < textures.GetLength(1); f++)
                {
                    string name = assetName;
                    if (IsDirectional)
                    {
                        // This adds the Direction member's name, so a directional, animated asset
                        // named IMAGE\CHARACTER loads names like IMAGE\CHARACTER_Right_0.
                        name += "_" + (Direction)d;
                    }
                    if (IsAnimated)
                    {
                        name += "_" + f;
                    }
                    textures[d, f] = Content.Load<Texture2D>(name);
                }
            }
        }

        public Texture2D Texture(Direction direction, int frame)
        {
            // Frames wrap: with 4 frames, frame 5 uses texture 1. An image with one column ignores
            // the frame, and one with one row ignores the direction.
            return textures[IsDirectional ? (int)direction : 0, frame % textures.GetLength(1)];
        }
    }
}
