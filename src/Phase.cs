/*
 * Base for the phases a PhaseManager runs. Each phase keeps its owner for subclasses to use, and
 * every lifecycle method is an empty virtual, so a subclass overrides only the steps it needs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MaWorld_csver
{
    abstract class Phase
    {
        protected PhaseManager owner;

        public Phase(PhaseManager Owner)
        {
            owner = Owner;
        }

        public virtual void LoadContent(ContentManager content){}
        public virtual void UnloadContent() {}

        public virtual void Update(GameTime gameTime) {}
        public virtual void Draw(SpriteBatch spriteBatch, GameTime gameTime) {}
    }
}
