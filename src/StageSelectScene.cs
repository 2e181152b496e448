/*
 * Runs the stage select screen: each update moves a highlight among one button per StageID with
 * the arrow keys or the mouse, and Enter or a click picks a stage. Picking starts a fade to black
 * that Update advances and Draw renders over the screen. When the fade is full, the scene switches
 * to Main and hands it the picked stage under the key "stage". Update flags sounds and Draw plays
 * them, so a sound is heard in the next Draw after its flag.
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
    /// ステージ選択画面。選んだステージをMainに渡す
    /// </summary>
    class StageSelectScene : GameScene
    {
// アセットのカレント
        private const string PATH = "IMAGE\\SELECT\\";
// コンテンツ
        // 画像
        Texture2D BackGround;
        //effect用トリガー
        private Texture2D animBase;
        // ステージごとのボタン(StageID順)
        CButton[] Stages = new CButton[System.Enum.GetValues(typeof(StageID)).Length];
        // SE
        CSoundEffect Move, Enter;
// コンテンツ終わり(見やすく)
// メインのやつ
        int selected = (int)StageID.Forest;
        /// <summary>
        /// The stage chosen by Enter or a click; Main is handed this when the fade completes.
        /// </summary>
        int chosen = (int)StageID.Forest;
        /// <summary>
        /// Becomes true after 8 updates. Until then, mouse and Enter input are ignored.
        /// </summary>
        bool IsEntered;

        /// <summary>
        /// Counts updates since the scene was entered, up to 8, and drives IsEntered.
        /// </summary>
        int startCount = 0;

        /// <summary>
        /// Reused for every hand-over; SetParameter copies it, so changing it later does not reach
        /// Main.
        /// </summary>
        Dictionary<string, int> temp = new Dictionary<string, int>();
        /// <summary>
        /// Fade progress from 0 to 1, used as the overlay alpha in Draw.
        /// </summary>
        float effectCount = 0;
        /// <summary>
        /// Target scene name while a fade is running; empty means no fade.
        /// </summary>
        string moveScene = "";

        public StageSelectScene(Game game, GraphicsDeviceManager graphics, SpriteBatch spriteBatch, SceneManager owner) : base(game, graphics, spriteBatch, owner)
        {
            param = new Parameter();
        }

        public override void LoadContent()
        {
            BackGround = content.Load<Texture2D>(PATH + "BACKGROUND");
            for (int i = 0; i < Stages.Length; i++)
            {
                // e.g. IMAGE\SELECT\Forest_ON and IMAGE\SELECT\Forest_OFF
                Stages[i] = new CButton(new CButtonTexture(content, PATH + (StageID)i), new Vector2(200, 150 + 120 * i));
            }
            Move = new CSoundEffect(content, "CURSOR_MOVE");
            Enter = new CSoundEffect(content, "CURSOR_ROTATE");
            animBase = content.Load<Texture2D>("IMAGE\\anim_base");
            // Resetting here makes each load wait the 8 updates again before Enter and clicks
            // count.
            startCount = 0;

            // The button highlight must match selected, or the first key press would unselect the
            // wrong button.
            Stages[selected].Select();
        }

        /// <summary>
        /// GetParameter empties the parameter, so a hand-over is seen only on the first update
        /// after it arrives.
        /// </summary>
        public override void Update(GameTime gametime)
        {
            // Title and Main hand "isSelect" on arrival, so the selection starts again at Forest.
            Dictionary<string, int> p = param.GetParameter();
            if (p != null && p.ContainsKey("isSelect"))
            {
                Stages[selected].UnSelect();
                selected = (int)StageID.Forest;
                Stages[selected].Select();
            }

            #region キーボード操作
            CKeyState.Update();

            // Up and Down wrap around at either end.
            if (CKeyState.Up || CKeyState.Down)
            {
                Stages[selected].UnSelect();
                // Up adds Length - 1, which modulo Length is one step back; with 3 stages, Up from
                // 0 gives (0 + 2) % 3 = 2.
                selected = (selected + (CKeyState.Down ? 1 : Stages.Length - 1)) % Stages.Length;
                Stages[selected].Select();
                Move.Resume();
            }
            #endregion
            #region マウス操作
            CMouseState.Update();

            // As in Title, the button under the mouse overrides a keyboard selection every update.
            if (IsEntered)
            {
                for (int i = 0; i < Stages.Length; i++)
                {
                    if (Stages[i].IsOnMouse)
                    {
                        if (i != selected)
                        {
                            Stages[selected].UnSelect();
                            selected = i;
                            Stages[selected].Select();
                            Move.Resume();
                        }

                        // Pressing sets chosen to the hovered button, which may differ from the
                        // keyboard selection made earlier.
                        if (CMouseState.LeftButtonPressed)
                        {
                            chosen = i;
                            moveScene = "Main";
                            Enter.Resume();
                        }
                    }
                }
            }
            #endregion
            #region Enter操作
            if (CKeyState.Enter && IsEntered)
            {
                chosen = selected;
                moveScene = "Main";
                Enter.Resume();
            }
            #endregion
            //カウントチェック
            if (startCount >= 8)
            {
                // This check runs after the input checks, so Enter and clicks first act on the
                // update after this one.
                IsEntered = true;
            }
            else
            {
                startCount++;
            }

            if (moveScene != "")
            {
                // At 0.03 per update, effectCount reaches 1.0 after about 34 updates.
                effectCount += 0.03f;
                if (effectCount >= 1.0f)
                {
                    effectCount = 0f;
                    owner.CurrentState = moveScene;
                    moveScene = "";
                    // Both are reset so that returning to this scene needs the 8 updates again.
                    startCount = 0;
                    IsEntered = false;

                    // CurrentState is already switched, so currentScene here is Main.
                    temp["stage"] = chosen;
                    owner.currentScene.parameter.SetParameter(temp);
                }
            }
        }

        public override void Draw()
        {
            // Sounds flagged during Update play here, once per flag.
            Move.Play();
            Enter.Play();

            spriteBatch.Begin();
            spriteBatch.Draw(BackGround, new Vector2(0, 0), Color.White);
            foreach (CButton stage in Stages)
            {
                stage.Draw(spriteBatch);
            }
            // A black overlay whose alpha is effectCount darkens the whole back buffer as the fade
            // goes on; at 0 it is invisible.
            spriteBatch.Draw(animBase, new Rectangle(0, 0, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight), new Color(0, 0, 0, effectCount));
            spriteBatch.End();
        }
    }
}
