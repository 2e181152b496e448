/*
 * A two-state image button: it draws its ON or OFF texture at a fixed origin depending on a
 * selection flag, and it tests the live mouse position against a rectangle built from that origin
 * and the texture's base size. The flag changes only through Select and UnSelect, never through
 * the hit test, so the owning scene decides how hover and clicks affect selection.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MaWorld_csver
{
    public class CButton
    {
        private CButtonTexture Texture;
        private Vector2 Origin;
        public bool IsSelected{get;private set;}

        public CButton(CButtonTexture texture, Vector2 origin)
        {
            Texture = texture;
            Origin = origin;
            IsSelected = false;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(IsSelected ? Texture.ON : Texture.OFF, Origin, Color.White);
        }

        public void Draw(SpriteBatch spriteBatch,Color color)
        {
            spriteBatch.Draw(IsSelected ? Texture.ON : Texture.OFF, Origin,color);
        }

        /// <summary>
        /// These overloads ignore the stored Origin and selection state, because the IsSelected
        /// parameter hides the property; the caller picks both the position and which texture
        /// shows.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch,Vector2 point,bool IsSelected)
        {
            spriteBatch.Draw(IsSelected ? Texture.ON : Texture.OFF, point, Color.White);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 point, bool IsSelected, Color color)
        {
            spriteBatch.Draw(IsSelected ? Texture.ON : Texture.OFF, point, color);
        }

        public void Select()
        {
            IsSelected = true;
        }

        public void UnSelect()
        {
            IsSelected = false;
        }

        public Rectangle buttonRectInfo
        {
            get
            {
                return new Rectangle((int)Origin.X, (int)Origin.Y, Texture.baseWidth, Texture.baseHeight);
            }
        }

        public bool IsOnMouse
        {
            get
            {
                // ボタンのRectangle
                if (buttonRectInfo.Left < Mouse.GetState().X)
                {
                    // The bounds are strict, so a pointer exactly on the left or top edge counts
                    // as outside. With origin (200,345) and a width of 100, X must be 201 to 299.
                    if (Mouse.GetState().X < buttonRectInfo.Right)
                    {
                        if (buttonRectInfo.Top < Mouse.GetState().Y)
                        {
                            if (Mouse.GetState().Y < buttonRectInfo.Bottom)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }
    }
}
