using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MaWorld_csver
{
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        SceneManager sceneManager;

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            // TitleScene sizes its full-screen fade from these preferred dimensions.
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 600;
            Content.RootDirectory = "Content";
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // This is created before base.Initialize, which calls LoadContent, and LoadContent
            // registers the scenes.
            sceneManager = new SceneManager();
            IsMouseVisible = true;
            this.Window.Title = "MaWorld";

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // These names are the keys that scenes switch on, e.g. "Credit", "Tutorial" and
            // "StageSelect" from TitleScene. Registering a duplicate throws.
            sceneManager.AddScene(new TitleScene(this, graphics, spriteBatch, sceneManager), "Title");
            sceneManager.AddScene(new CreditScene(this, graphics, spriteBatch, sceneManager), "Credit");
            sceneManager.AddScene(new TutorialScene(this, graphics, spriteBatch, sceneManager), "Tutorial");
            sceneManager.AddScene(new StageSelectScene(this,graphics,spriteBatch,sceneManager),"StageSelect");
            sceneManager.AddScene(new MainScene(this, graphics, spriteBatch, sceneManager), "Main");

            // This must be set before the first Update, because a null state makes the dictionary
            // lookup throw.
            sceneManager.CurrentState = "Title";
            // Every registered scene loads its content now, not only the current one.
            sceneManager.LoadContent();
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            sceneManager.UnloadContent();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // While the window is inactive, scene updates stop but Draw still runs, so the scene
            // freezes on screen.
            if (IsActive)
            {
                sceneManager.Update(gameTime);
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);
            sceneManager.Draw();

            base.Draw(gameTime);
        }
    }
}
