/*
 * Shows the credit image and, on Enter or a left click, fades the screen to black and switches to
 * the Title scene. Input is ignored for a short wait after arrival, and the wait and flags reset
 * once the switch is made.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MaWorld_csver
{
    /// <summary>
    /// クレジット画面。Enterか左クリックでタイトルに戻る
    /// </summary>
    class CreditScene : GameScene
    {
// アセットのカレント
        private const string PATH = "IMAGE\\CREDIT\\";
// コンテンツ
        // 画像
        Texture2D Credit;
        //effect用トリガー
        private Texture2D animBase;
        // SE
        CSoundEffect Enter;
// コンテンツ終わり(見やすく)
// メインのやつ
        /// <summary>
        /// Becomes true after 8 updates. Until then, mouse and Enter input are ignored.
        /// </summary>
        bool IsEntered;

        /// <summary>
        /// Counts updates up to 8. The input check runs before this count, so the first press
        /// accepted is on the tenth update.
        /// </summary>
        int startCount = 0;

        /// <summary>
        /// Alpha of the black overlay, from 0 to 1 while fading.
        /// </summary>
        float effectCount = 0;
        /// <summary>
        /// Name of the scene to go to; empty means no fade is running.
        /// </summary>
        string moveScene = "";

        public CreditScene(Game game, GraphicsDeviceManager graphics, SpriteBatch spriteBatch, SceneManager owner) : base(game, graphics, spriteBatch, owner)
        {
            param = new Parameter();
        }

        public override void LoadContent()
        {
            Credit = content.Load<Texture2D>(PATH + "CREDIT");
            Enter = new CSoundEffect(content, "CURSOR_ROTATE");
            animBase = content.Load<Texture2D>("IMAGE\\anim_base");
            startCount = 0;
        }

        public override void Update(GameTime gametime)
        {
            CKeyState.Update();
            CMouseState.Update();

            if ((CKeyState.Enter || CMouseState.LeftButtonPressed) && IsEntered)
            {
                moveScene = "Title";
                Enter.Resume();
            }

            //カウントチェック
            if (startCount >= 8)
            {
                IsEntered = true;
            }
            else
            {
                startCount++;
            }

            if (moveScene != "")
            {
                // At 0.03 per update, the value passes 1.0 on the 34th update.
                effectCount += 0.03f;
                if (effectCount >= 1.0f)
                {
                    effectCount = 0f;
                    // Hands control to the named scene through the owner.
                    owner.CurrentState = moveScene;
                    moveScene = "";
                    // The next visit waits 8 updates again.
                    startCount = 0;
                    IsEntered = false;
                }
            }
        }

        public override void Draw()
        {
            Enter.Play();

            spriteBatch.Begin();
            spriteBatch.Draw(Credit, new Vector2(0, 0), Color.White);
            // Stretched over the back buffer and tinted black with effectCount as alpha, so the
            // credit image darkens as the fade goes on.
            spriteBatch.Draw(animBase, new Rectangle(0, 0, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight), new Color(0, 0, 0, effectCount));
            spriteBatch.End();
        }
    }
}
