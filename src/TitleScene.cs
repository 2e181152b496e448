/*
 * Runs the title menu with three buttons. Up or Down swaps between Start and Tutorial, Left or
 * Right jumps to Staff and back, and IsStartSelected remembers which of the first two to return
 * to. Mouse hover selects a button, and a click or Enter picks a target scene. A pick only sets
 * moveScene and starts a fade that darkens an overlay over about 34 updates, after which the
 * owner's CurrentState is switched.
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
    class TitleScene : GameScene
    {
// アセットのカレント
        private const string PATH = "IMAGE\\TITLE\\";
// コンテンツ
        // 画像
        Texture2D BackGround;
        Texture2D Title;
        //effect用トリガー
        private Texture2D animBase;
        // テキスト
        CButton Start, Tutorial, Staff;
        // BGM
        Song BGM;
        // SE
        CSoundEffect Move, Enter, Failed;
// コンテンツ終わり(見やすく)
// メインのやつ
        // 始め
        bool IsStartSelected;
        bool IsEntered;

        int startCount = 0;

        //draw用
        Vector2 titlePos = new Vector2(100, 50);

        /// <summary>
        /// Parameters handed to the stage select scene. The dictionary is reused across switches,
        /// so its key is updated rather than added a second time.
        /// </summary>
        Dictionary<string, int> temp = new Dictionary<string, int>();
        Color effectColor = new Color(0, 0, 0, 0);
        float effectCount = 0;
        string moveScene = "";

        public TitleScene(Game game, GraphicsDeviceManager graphics, SpriteBatch spriteBatch, SceneManager owner) : base(game, graphics, spriteBatch, owner)
        {
            param = new Parameter();
        }

        public override void LoadContent()
        {
            BackGround = content.Load<Texture2D>(PATH + "BACKGROUND");
            Title = content.Load<Texture2D>(PATH + "TITLE");
            Start = new CButton(new CButtonTexture(content, PATH + "START"), new Vector2(200, 345));
            Tutorial = new CButton(new CButtonTexture(content, PATH + "TUTORIAL"), new Vector2(200, 465));
            Staff = new CButton(new CButtonTexture(content, PATH + "STAFF"), new Vector2(0,400));
            BGM = content.Load<Song>("BGM\\TITLE");
            Move = new CSoundEffect(content, "CURSOR_MOVE");
            Enter = new CSoundEffect(content, "CURSOR_ROTATE");
            Failed = new CSoundEffect(content, "MOVE_UNABLE");
            animBase = content.Load<Texture2D>("IMAGE\\anim_base");
            startCount = 0;

            MediaPlayer.IsRepeating = true;
            // Start is preselected, and IsStartSelected is set to match so that leaving Staff
            // returns to it.
            Start.Select();
            IsStartSelected = true;
        }

        public override void unLoadContent()
        {
            base.unLoadContent();
        }

        public override void Update(GameTime gametime)
        {
            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
               game.Exit();

            // The title song starts whenever the player is not playing, which covers the first
            // update and any stop; IsRepeating keeps it looping after that.
            if (MediaPlayer.State != MediaState.Playing && BGM != null && !BGM.IsDisposed)
            {
                MediaPlayer.Play(BGM);
            }

            #region キーボード操作
            CKeyState.Update();

            // Keyboard navigation works from the first update, unlike mouse and Enter input. Each
            // branch returns at once, so on a frame with a navigation key the mouse, Enter,
            // counter and fade steps are all skipped.
            if (CKeyState.Down || CKeyState.Up)
            {
                if (Start.IsSelected)
                {
                    Start.UnSelect();
                    Tutorial.Select();
                    Move.Resume();
                    IsStartSelected = false;
                    return;
                }

                if(Tutorial.IsSelected)
                {
                    Tutorial.UnSelect();
                    Start.Select();
                    Move.Resume();
                    IsStartSelected = true;
                    return;
                }
            }


            if (CKeyState.Left || CKeyState.Right)
            {
                if (Start.IsSelected || Tutorial.IsSelected)
                {
                    Start.UnSelect();
                    Tutorial.UnSelect();
                    Staff.Select();
                    Move.Resume();
                    return;
                }

                if (Staff.IsSelected)
                {
                    Staff.UnSelect();

                    if(IsStartSelected)
                        Start.Select();
                    else
                        Tutorial.Select();
                    Move.Resume();
                    return;
                }
            }
            #endregion
            #region マウス操作
            CMouseState.Update();

            // Mouse and Enter input are ignored until IsEntered is set, so nothing can be picked
            // during the first updates of the scene.
            if (IsEntered)
            {
                // Hover selects the button and requests the move sound only when the selection
                // actually changes. Moving over no button keeps the current selection.
                if (Start.IsOnMouse)
                {
                    if (!Start.IsSelected)
                        Move.Resume();
                    Start.Select();
                    Tutorial.UnSelect();
                    Staff.UnSelect();
                    IsStartSelected = true;
                }

                if (Tutorial.IsOnMouse)
                {
                    if(!Tutorial.IsSelected)
                        Move.Resume();
                    Start.UnSelect();
                    Tutorial.Select();
                    Staff.UnSelect();
                    IsStartSelected = false;
                }

                if(Staff.IsOnMouse)
                {
                    if (!Staff.IsSelected)
                        Move.Resume();
                    Start.UnSelect();
                    Tutorial.UnSelect();
                    Staff.Select();
                }

                // The checks run in the order Staff, Tutorial, Start, so the last true one wins. A
                // click during a fade replaces the target without restarting effectCount.
                if (CMouseState.LeftButtonPressed)
                {
                    if (Staff.IsOnMouse)
                    {
                        moveScene = "Credit";
                        Enter.Resume();
                        // Calling Play right after Resume sounds the confirm effect in this update
                        // instead of waiting for Draw.
                        Enter.Play();
                    }

                    if (Tutorial.IsOnMouse)
                    {
                        moveScene = "Tutorial";
                        Enter.Resume();
                        Enter.Play();
                    }

                    if (Start.IsOnMouse)
                    {
                        moveScene = "StageSelect";
                        Enter.Resume();
                        Enter.Play();
                    }
                }
            }
            #endregion
            #region Enter操作
            if (CKeyState.Enter && IsEntered)
            {
                if (Staff.IsSelected)
                {
                    moveScene = "Credit";
                    Enter.Resume();
                    Enter.Play();
                }

                if (Tutorial.IsSelected)
                {
                    moveScene = "Tutorial";
                    Enter.Resume();
                    Enter.Play();
                }

                if (Start.IsSelected)
                {
                    moveScene = "StageSelect";
                    Enter.Resume();
                    Enter.Play();
                }
            }
            #endregion
            //カウントチェック
            if (startCount >= 8)
            {
                // The counter advances only after input is handled, so IsEntered is set on the
                // ninth update that reaches this point, and input is accepted from the next one.
                IsEntered = true;
            }
            else
            {
                startCount++;
            }

            if (moveScene != "")
            {
                // At 0.03 per update, effectCount passes 1.0 after about 34 updates. It is then
                // reset, so this scene shows no overlay when it is entered again.
                effectCount += 0.03f;
                if (effectCount >= 1.0f)
                {
                    effectCount=0f;
                    string tempState = moveScene;
                    // CurrentState is switched before currentScene is read below, so the
                    // parameters go to the stage select scene rather than to this one.
                    owner.CurrentState = tempState;
                    moveScene = "";

                    if (tempState == "StageSelect")
                    {
                        if (!temp.ContainsKey("isSelect")) temp.Add("isSelect",0);
                        else temp["isSelect"] = 0;
                        owner.currentScene.parameter.SetParameter(temp);
                    }
                    
                }
            }
        }

        public override void Draw()
        {
            // Each Play sounds only if Update requested it with Resume, so calling all three every
            // frame plays each at most once per request.
            Move.Play();
            Enter.Play();
            Failed.Play();

            spriteBatch.Begin();
            spriteBatch.Draw(BackGround, new Vector2(0, 0),Color.White);
            spriteBatch.Draw(Title, titlePos, Color.White);
            Start.Draw(spriteBatch);
            Tutorial.Draw(spriteBatch);
            Staff.Draw(spriteBatch);
            //play画像描写
            spriteBatch.Draw(animBase, new Rectangle(0, 0, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight), new Color(0,0,0,effectCount));
            spriteBatch.End();
        }
    }
}
