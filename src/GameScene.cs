/*
 * Base for the scenes a SceneManager switches between. It keeps the game, graphics, sprite batch,
 * owner and the game's ContentManager for the derived scenes, and gives empty defaults for
 * loading, update and draw, so a scene overrides only what it needs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MaWorld_csver
{
    /// <summary>
    /// SceneManagerに登録するシーンの基底クラス
    /// </summary>
    public abstract class GameScene
    {
        protected Game game;
        protected GraphicsDeviceManager graphics;
        protected SpriteBatch spriteBatch;
        protected SceneManager owner;
        protected ContentManager content;
        /// <summary>
        /// Each scene creates its own Parameter in its constructor.
        /// </summary>
        protected Parameter param;

        public GameScene(Game game, GraphicsDeviceManager graphics, SpriteBatch spriteBatch, SceneManager owner)
        {
            this.game = game;
            this.graphics = graphics;
            this.spriteBatch = spriteBatch;
            this.owner = owner;
            // Every scene shares the game's single ContentManager.
            content = game.Content;
        }

        /// <summary>
        /// シーン間で値を受け渡す窓口
        /// </summary>
        public Parameter parameter
        {
            get { return param; }
        }

        public virtual void LoadContent() { }
        public virtual void unLoadContent() { }
        public virtual void Update(GameTime gameTime) { }
        public virtual void Draw() { }
    }
}
