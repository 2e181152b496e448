/*
 * Runs the puzzle through a CGameManager. It loads the stage whose number StageSelect passes in,
 * then updates and draws the manager, and loads the next StageID map each time a goal is reached.
 * After the last stage it fades to black and switches to StageSelect.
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
    /// ゲーム本編。StageSelectから渡されたステージから始め、クリアごとに次のステージへ進む
    /// </summary>
    class MainScene : GameScene
    {
// コンテンツ
        //effect用トリガー
        private Texture2D animBase;
// コンテンツ終わり(見やすく)
// メインのやつ
        CGameManager gameManager;
        /// <summary>
        /// Index into StageID; the member's name plus .mwm is the map file.
        /// </summary>
        int stage;

        /// <summary>
        /// Reused for the values sent to the next scene; Parameter copies it on each send.
        /// </summary>
        Dictionary<string, int> temp = new Dictionary<string, int>();
        float effectCount = 0;
        string moveScene = "";

        public MainScene(Game game, GraphicsDeviceManager graphics, SpriteBatch spriteBatch, SceneManager owner) : base(game, graphics, spriteBatch, owner)
        {
            param = new Parameter();
        }

        public override void LoadContent()
        {
            // The Content folder beside the program, with a trailing backslash.
            gameManager = new CGameManager(System.AppDomain.CurrentDomain.BaseDirectory + "Content\\", content);
            animBase = content.Load<Texture2D>("IMAGE\\anim_base");
        }

        public override void Update(GameTime gametime)
        {
            // StageSelect hands "stage" on arrival.
            Dictionary<string, int> p = param.GetParameter();
            // GetParameter empties itself, so the map loads only on the update when the stage
            // number arrives.
            if (p != null && p.ContainsKey("stage"))
            {
                stage = p["stage"];
                gameManager.LoadMap(content, ((StageID)stage).ToString() + ".mwm");
            }

            // The manager is not updated during the fade.
            if (moveScene != "")
            {
                effectCount += 0.03f;
                if (effectCount >= 1.0f)
                {
                    effectCount = 0f;
                    owner.CurrentState = moveScene;
                    moveScene = "";

                    temp["isSelect"] = 0;
                    // Passes isSelect = 0 to the scene the owner now reports as current.
                    owner.currentScene.parameter.SetParameter(temp);
                }
                // The goal check below is skipped too, so moveScene is set only once.
                return;
            }

            gameManager.Update();

            if (gameManager.IsGoalFlg)
            {
                // Compares against the number of StageID members, so with 5 members stage 4 is the
                // last.
                if (stage + 1 < System.Enum.GetValues(typeof(StageID)).Length)
                {
                    stage++;
                    gameManager.LoadMap(content, ((StageID)stage).ToString() + ".mwm");
                }
                else
                {
                    // 最後のステージをクリアしたらステージ選択へ
                    moveScene = "StageSelect";
                }
            }
        }

        public override void Draw()
        {
            spriteBatch.Begin();
            gameManager.Draw(spriteBatch);
            // A black overlay over the whole back buffer, its alpha rising with effectCount during
            // the fade.
            spriteBatch.Draw(animBase, new Rectangle(0, 0, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight), new Color(0, 0, 0, effectCount));
            spriteBatch.End();
        }
    }
}
