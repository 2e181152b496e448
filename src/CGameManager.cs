/*
 * Runs one puzzle stage as a frame-driven state machine: Update moves through InitStage, UserTurn,
 * CharacterTurn and then Goal or GameOver, and Draw renders the layers for the current state. In
 * UserTurn the player rotates the 2×2 block under the cursor. A successful rotation saves undo
 * data, shifts and turns the characters and breakable floors inside the block, and starts
 * CharacterTurn. CharacterTurn steps the player and then each enemy, one step per 30 counted
 * frames, applies tile effects, and chooses game over, goal or another user turn. Sounds, cursor
 * and player are static and shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Diagnostics;

namespace MaWorld_csver
{
    public class CGameManager
    {
        private static readonly int ROTATION_ANIMETION_LENGTH = 30;
        private static readonly String ImageDir = "IMAGE\\";
        /// <summary>
        /// player, cursor and SoundEffect are static and are filled only while player is null, so
        /// the first instance creates them and later instances reuse them.
        /// </summary>
        private static CCharacter player;
        private static CCursor cursor;
        private static Dictionary<string, CSoundEffect> SoundEffect;
        /// <summary>
        /// Top-level mode that Update and Draw switch on; it is public, so callers can read or set
        /// it.
        /// </summary>
        public GameMode state;
        /// <summary>
        /// Within CharacterTurn, selects whether the player or the enemy at index MoveEnemy is
        /// being stepped.
        /// </summary>
        private SubGameMode subState;
        private CCharacter loadPlayer;
        private CEnemy[] loadEnemy;
        private string MapName;
        private int[,] loadMapData;
        /// <summary>
        /// Set when the whole player-and-enemy step sequence finishes, and in InitStage;
        /// AfterMoveGimmick consumes it so that tile effects run once per step.
        /// </summary>
        private bool IsCharacterMoved;
        /// <summary>
        /// Index into Enemys of the enemy currently being stepped.
        /// </summary>
        private int MoveEnemy;
        /// <summary>
        /// Counts frames modulo 60, so it stays in 0..59; it paces sprite frames, cursor flashing
        /// and the moment FinishCharacterTurn acts.
        /// </summary>
        private int FrameCount;
        /// <summary>
        /// Breakable floors waiting to act; each one is updated once per completed step and removed
        /// when its Count drops below -1.
        /// </summary>
        private List<IDelayedGimic> DelayedGimic = new List<IDelayedGimic>();
        /// <summary>
        /// Set when a rotation moved a character; ShowCharacter clears it instead of drawing the
        /// next living character.
        /// </summary>
        private bool IsCharacterRotated = false;
        private bool IsGoal = false;
        private bool IsGameOver = false;
        /// <summary>
        /// Keeps InitStage from reloading MapName; both LoadMap overloads set it, and GoalCheck and
        /// GameOverCheck clear it to force a reload.
        /// </summary>
        private bool IsLoaded = false;
        /// <summary>
        /// Allows one undo per rotation: UserUndo sets it, and every CharacterTurn frame clears it.
        /// </summary>
        private bool IsUndone = false;
        private CButton restartButton;
        private CButton nextStageButton;
        private Texture2D gameClearGraphic;
        private Texture2D gameOverGraphic;
        private Texture2D inputWordGraphic;
        private CAnimationManager MapRotationAnime;
        private static string BaseDir;
        private static ContentManager Content;
        private bool DebugMode = false;
        private CMap map;
        private CStageData stage;
        private Song BGM;
        /// <summary>
        /// Frames counted while MoveFlg is set; MoveCharacter resolves a step once it reaches 30
        /// and then resets it to 0.
        /// </summary>
        private int MoveCount;
        /// <summary>
        /// True from a successful rotation until the last character has stepped;
        /// FinishCharacterTurn does nothing while it is set.
        /// </summary>
        private bool MoveFlg;
        private List<CCharacter> Grave = new List<CCharacter>();
        /// <summary>
        /// Set by the LoadMap overload that takes map data; it keeps InitStage from loading a map
        /// by name.
        /// </summary>
        bool testPlay = false;
        /// <summary>
        /// Holds up to four enemies and is rebuilt by each LoadMap; array order is the order in
        /// which they step.
        /// </summary>
        private CCharacter[] Enemys;
        /// <summary>
        /// Loads the shared resources on first use, then the result graphics and buttons, and
        /// starts in InitStage so that the first Update loads MapName. Both buttons sit at (200,
        /// 200), but Draw shows the restart button only in GameOver and the next button only in
        /// Goal.
        /// </summary>
        public CGameManager(string BaseDir, string MapName, ContentManager Content)
        {
            CGameManager.Content = Content;
            if (player == null)
            {
                Initialize(BaseDir);
            }
            FrameCount = 0;
            gameOverGraphic = Content.Load<Texture2D>(@"IMAGE\Main\game_over");
            gameClearGraphic = Content.Load<Texture2D>(@"IMAGE\Main\stage_clear");

            CButtonTexture restartButtonTexture = new CButtonTexture(Content, "IMAGE\\MAIN\\restart");
            CButtonTexture nextButtonTexture = new CButtonTexture(Content, "IMAGE\\MAIN\\nextstage");
            restartButton = new CButton(restartButtonTexture, new Vector2(200, 200));
            nextStageButton = new CButton(nextButtonTexture, new Vector2(200, 200));

            inputWordGraphic = Content.Load<Texture2D>(@"IMAGE\Main\inputWord");

            this.MapName = MapName;
            state = GameMode.InitStage;
            MapRotationAnime = new CAnimationManager(ROTATION_ANIMETION_LENGTH);
        }
        /// <summary>
        /// Does the same setup as the constructor above but leaves MapName unset. A LoadMap call
        /// before the first Update sets IsLoaded, so InitStage then skips loading by name.
        /// </summary>
        public CGameManager(string BaseDir, ContentManager content)
        {
            CGameManager.Content = content;
            if (player == null)
            {
                Initialize(BaseDir);
            }
            FrameCount = 0;
            gameOverGraphic = Content.Load<Texture2D>(@"IMAGE\Main\game_over");
            gameClearGraphic = Content.Load<Texture2D>(@"IMAGE\Main\stage_clear");

            CButtonTexture restartButtonTexture = new CButtonTexture(Content, "IMAGE\\MAIN\\restart");
            CButtonTexture nextButtonTexture = new CButtonTexture(Content, "IMAGE\\MAIN\\nextstage");
            restartButton = new CButton(restartButtonTexture, new Vector2(200, 200));
            nextStageButton = new CButton(nextButtonTexture, new Vector2(200, 200));

            inputWordGraphic = Content.Load<Texture2D>(@"IMAGE\Main\inputWord");

            state = GameMode.InitStage;
            MapRotationAnime = new CAnimationManager(ROTATION_ANIMETION_LENGTH);
        }

        /// <summary>
        /// Builds the map from the named file, points the stage data at the map's stage, and places
        /// the player at the map's start cell and facing.
        /// </summary>
        public void LoadMap(ContentManager Content, string mapName)
        {
            // Stopping the music here lets Update start whichever BGM is loaded after this call.
            MediaPlayer.Stop();
            // The song is reloaded only when the map differs from the one loaded before, so
            // restarting the same map keeps the loaded BGM.
            bool isNewMap = map == null || mapName != map.MapName;
            map = new CMap(Content, BaseDir, mapName);
            if (isNewMap)
            {
                MapName = mapName;
                BGM = Content.Load<Song>("Stage\\" + map.StageName + "\\BGM");
            }
            SetStage(map.StageName);
            player.direction = map.InitialCharacterDirection;
            player.x = map.InitialCharacterPosition.x;
            player.y = map.InitialCharacterPosition.y;

            // Counts leading enemy slots: the first index i with no enemy sets the length to i,
            // and four filled slots give length 4. For example, slots 0 and 1 filled and slot 2
            // empty gives two enemies, and anything after a gap is ignored.
            Enemys = new CEnemy[0];
            for (int i = 0; i < 4; i++)
            {
                EnemyData? p = map.GetEnemy(i);
                if (p == null)
                {
                    Enemys = new CEnemy[i];
                    break;
                }
                if (i == 3)
                {
                    Enemys = new CEnemy[4];
                }
            }
            for (int i = 0; i < Enemys.Length; i++)
            {
                // Each enemy takes its position, facing and ID from the map data, and its image
                // from the stage's ENEMY asset.
                Enemys[i] = new CEnemy(map.GetEnemy(i).Value, new CCharacterImage(true, false, 1, Content, "STAGE\\" + map.StageName + "\\ENEMY"));
            }

            // Resets per-attempt state: result flags, sub-state, pending breakable floors, and the
            // player's undo point at the start position.
            IsGoal = false;
            IsGameOver = false;
            subState = SubGameMode.MovePlayer;
            MoveEnemy = 0;
            IsLoaded = true;
            player.IsDead = false;
            player.IsMoved = false;
            player.SaveUserTurnData();
            DelayedGimic.Clear();
        }
        /// <summary>
        /// Loads a stage from in-memory map data and given characters. Unlike the file overload, it
        /// uses the map name as the stage folder, replaces the shared player with playerData, sets
        /// testPlay and goes straight to UserTurn.
        /// </summary>
        public void LoadMap(ContentManager Content, int[,] MapData, CCharacter playerData, CEnemy[] enemys, string mapName)
        {
            MediaPlayer.Stop();
            MapName = mapName;
            map = new CMap(Content, MapData, mapName);
            BGM = Content.Load<Song>("Stage\\" + map.MapName + "\\BGM");
            SetStage(map.MapName);
            player = playerData;
            testPlay = true;
            map.LoadBackImage(Content, BaseDir);
            Enemys = new CEnemy[0];
            // Uses the same counting as the file overload: the first null entry among enemys slots
            // 0..3 fixes the length.
            for (int i = 0; i < 4; i++)
            {
                if (enemys[i] == null)
                {
                    Enemys = new CEnemy[i];
                    break;
                }
                if (i == 3)
                {
                    Enemys = new CEnemy[4];
                }
            }
            for (int i = 0; i < Enemys.Length; i++)
            {
                // Each enemy is built from a default EnemyData, so its EnemyID is 0, and then
                // takes the facing and cell of the matching entry in enemys.
                Enemys[i] = new CEnemy(new EnemyData(), new CCharacterImage(true, false, 1, Content, "STAGE\\" + map.MapName + "\\ENEMY"));
                Enemys[i].direction = enemys[i].direction;
                Enemys[i].x = enemys[i].x;
                Enemys[i].y = enemys[i].y;
            }

            IsGoal = false;
            IsGameOver = false;
            subState = SubGameMode.MovePlayer;
            MoveEnemy = 0;
            state = GameMode.UserTurn;
            IsLoaded = true;
            player.IsDead = false;
            player.IsMoved = false;
            player.SaveUserTurnData();
            DelayedGimic.Clear();
        }
        
        /// <summary>
        /// Reads STAGE.atr from the stage folder under BaseDir; its lookups decide danger, goal
        /// tiles and tile effects.
        /// </summary>
        private void SetStage(String stageName)
        {
            stage = new CStageData(BaseDir + "STAGE\\" + stageName + "\\STAGE.atr");
        }
        /// <summary>
        /// Fills the shared sound table under the keys used throughout this class, and creates the
        /// shared cursor at position 0 and the player facing down. Content must be set before this
        /// runs, and both constructors set it first.
        /// </summary>
        private static void Initialize()
        {
            SoundEffect = new Dictionary<string, CSoundEffect>();
            SoundEffect.Add("move", new CSoundEffect(Content, "CURSOR_MOVE"));
            SoundEffect.Add("rotate", new CSoundEffect(Content, "CURSOR_ROTATE"));
            SoundEffect.Add("failed", new CSoundEffect(Content, "MOVE_UNABLE"));
            SoundEffect.Add("clear", new CSoundEffect(Content, "Priteto-Jingle-Clear"));
            SoundEffect.Add("gameover", new CSoundEffect(Content, "Priteto-Jingle-GameOver"));
            SoundEffect.Add("start", new CSoundEffect(Content, "Priteto-Jingle-Start"));
            SoundEffect.Add("break", new CSoundEffect(Content, "Priteto-Fx-Break"));
            SoundEffect.Add("jump", new CSoundEffect(Content, "Priteto-Fx-Jump"));
            SoundEffect.Add("slip", new CSoundEffect(Content, "Priteto-Fx-Slip"));
            SoundEffect.Add("switch", new CSoundEffect(Content, "Priteto-Fx-Switch"));
            SoundEffect.Add("undo", new CSoundEffect(Content, "Priteto-Fx-Undo"));
            SoundEffect.Add("walk", new CSoundEffect(Content, "Priteto-Fx-Walk"));

            cursor = new CCursor(new CPosition(0), new CCursorImage(2, Content, ImageDir + "CURSOR"));
            player = new CCharacter(new CPosition(0), new CDirection(Direction.Down),new CCharacterImage(true, true, 4, Content, ImageDir + "CHARACTER"));
        }
        /// <summary>
        /// Sets the static BaseDir used for map, stage and debug paths, then loads the shared
        /// resources.
        /// </summary>
        private static void Initialize(string BaseDir)
        {
            CGameManager.BaseDir = BaseDir;
            Initialize();
        }
        /// <summary>
        /// Called once per frame. Restarts the BGM whenever the media player is not playing and a
        /// live song is loaded, runs the handler for the current state, and then advances MoveCount
        /// if a step sequence is running.
        /// </summary>
        public void Update()
        {
            // Wraps at 60; for example, 59 becomes 0.
            FrameCount = (FrameCount + 1) % 60;
            if (MediaPlayer.State != MediaState.Playing && BGM != null && !BGM.IsDisposed)
            {
                MediaPlayer.Play(BGM);
            }
            switch (state)
            {
                case GameMode.InitStage:
                    // InitStage resets the step counters and loads MapName, unless a LoadMap call
                    // already did (IsLoaded) or this is a test play. It then hands control to the
                    // user.
                    MoveCount = 0;
                    MoveFlg = false;
                    subState = SubGameMode.MovePlayer;
                    IsCharacterMoved = true;
                    if (!testPlay&&!IsLoaded)
                    {
                        LoadMap(Content, MapName);
                    }
                    state = GameMode.UserTurn;
                    player.SaveUserTurnData();
                    break;
                case GameMode.UserTurn:
                    // Input state is refreshed only in states that read it; CharacterTurn ignores
                    // input until its step sequence ends.
                    CKeyState.Update();
                    CMouseState.Update();
                    DebugLoadMap();
                    RotateMap();
                    MoveCursor();
                    UserUndo();
                    break;
                case GameMode.CharacterTurn:
                    MoveCharacter();
                    AfterMoveGimmick();
                    FinishCharacterTurn();
                    // Clearing IsUndone on each CharacterTurn frame enables undo again once a
                    // rotation has been made.
                    IsUndone = false;
                    break;
                case GameMode.Goal:
                    CKeyState.Update();
                    GoalCheck();
                    break;
                case GameMode.GameOver:
                    CKeyState.Update();
                    GameOverCheck();
                    break;
            }
            if (MoveFlg)
            {
                MoveCount++;
            }
        }

       /*
        * ゲーム中にマップを再ロードする機能
        */
        private void DebugLoadMap()
        {
            // Acts only when DebugMode is set and F1 is reported down.
            if (!DebugMode)
            {
                return;
            }
            if (!CKeyState.F1)
            {
                return;
            }
            // The chosen file must exist and be exactly CMap.MAP_DATA_SIZE bytes. Its path
            // relative to the MAP folder becomes MapName, and the state returns to InitStage.
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = "mwm";
            ofd.InitialDirectory = BaseDir + "MAP\\";
            ofd.RestoreDirectory = true;
            if (ofd.ShowDialog() == DialogResult.OK &&
                System.IO.File.Exists(ofd.FileName) &&
                new System.IO.FileInfo(ofd.FileName).Length == CMap.MAP_DATA_SIZE)
            {
                MapName = new Uri(BaseDir + "MAP\\").MakeRelativeUri(new Uri(ofd.FileName)).ToString();
                state = GameMode.InitStage;
            }
            // The dialog is disposed whether or not a file was accepted.
            ofd.Dispose();
        }

        /// <summary>
        /// Waits until MoveFlg clears, then acts only on the frame where FrameCount is 40, which
        /// leaves a pause of up to 60 frames after the last step. The checks run in order: a
        /// dangerous tile under the player, a dead player, then a goal tile, so danger wins over a
        /// goal. Otherwise control returns to UserTurn.
        /// </summary>
        private void FinishCharacterTurn()
        {
            if (!MoveFlg)
            {
                if (FrameCount == 40)
                {
                    if (stage.IsMapDangerous(map.MapCurrent[player.x, player.y]))
                    {
                        SoundEffect["gameover"].Resume();
                        state = GameMode.GameOver;
                    }
                    else if (player.IsDead)
                    {
                        SoundEffect["gameover"].Resume();
                        state = GameMode.GameOver;
                    }
                    else if (stage.IsMapGoal(map.MapCurrent[player.x, player.y]))
                    {
                        SoundEffect["clear"].Resume();
                        state = GameMode.Goal;
                    }
                    else
                    {
                        state = GameMode.UserTurn;
                    }
                    // Enemies on dangerous tiles are marked dead after the player's outcome is
                    // chosen. Dead enemies are then skipped when stepping, drawing and applying
                    // tile effects.
                    foreach (CCharacter c in Enemys)
                    {
                        if (stage.IsMapDangerous(map.MapCurrent[c.x, c.y]))
                        {
                            c.IsDead = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Drives the step sequence: while MoveCount is under 30 it animates whoever is stepping,
        /// and at 30 it resolves that step and moves on. The player goes first, then each enemy
        /// index gets its own 30-frame slot in array order, dead ones included. After that, MoveFlg
        /// clears and IsCharacterMoved is set.
        /// </summary>
        private void MoveCharacter()
        {
            if (MoveCount >= 30)
            {
                switch (subState)
                {
                    case SubGameMode.MovePlayer:
                        MoveCharacter(player);
                        player.ResetMoveValue();
                        MoveCount = 0;
                        bool EnemyAnime = false;
                        // If every enemy is dead, or there are none, the sequence ends right after
                        // the player's step.
                        foreach (CCharacter c in Enemys)
                        {
                            EnemyAnime |= !c.IsDead;
                        }
                        if (EnemyAnime)
                        {
                            MoveEnemy = 0;
                            subState = SubGameMode.MoveEnemy;
                        }
                        else
                        {
                            MoveFlg = false;
                            IsCharacterMoved = true;
                            subState = SubGameMode.MovePlayer;
                        }
                        break;
                    case SubGameMode.MoveEnemy:
                        if (!Enemys[MoveEnemy].IsDead)
                        {
                            // An enemy whose next cell holds a living enemy turns back without
                            // moving. Unlike MoveCharacter(c), it does not retry in the opposite
                            // direction.
                            bool isEnemy = false;
                            for (int i = 0; i < Enemys.Length; i++)
                            {
                                if (Enemys[MoveEnemy].MovedPos.x == Enemys[i].x && Enemys[MoveEnemy].MovedPos.y == Enemys[i].y)
                                {
                                    if (!Enemys[i].IsDead)
                                    {
                                        isEnemy = true;
                                    }
                                }
                            }
                            if (isEnemy)
                            {
                                Enemys[MoveEnemy].TurnBack();
                                SoundEffect["failed"].Resume();
                            }
                            else
                            {
                                MoveCharacter(Enemys[MoveEnemy]);
                            }
                            Enemys[MoveEnemy].ResetMoveValue();
                        }

                        MoveCount = 0;
                        MoveEnemy++;
                        if (MoveEnemy >= Enemys.Length)
                        {
                            MoveFlg = false;
                            subState = SubGameMode.MovePlayer;
                            IsCharacterMoved = true;
                        }
                        break;
                }
            }
            else if (MoveFlg)
            {
                switch (subState)
                {
                    case SubGameMode.MovePlayer:
                        player.MoveAnimation();
                        break;
                    case SubGameMode.MoveEnemy:
                        Enemys[MoveEnemy].MoveAnimation();

                        break;
                }
            }
        }
        /// <summary>
        /// Moves a living character one cell in its current direction when IsStandable allows it.
        /// Otherwise it turns back and tries once the other way, staying in place if that is
        /// blocked too. Afterwards, a player sharing a cell with any entry in Enemys is marked dead
        /// and the state becomes GameOver.
        /// </summary>
        private void MoveCharacter(CCharacter c)
        {
            if (!c.IsDead)
            {
                if (map.IsStandable(c.MovedPos, c.DirectionCurrent))
                {
                    c.Move();
                }
                else
                {
                    SoundEffect["failed"].Resume();
                    c.TurnBack();
                    if (map.IsStandable(c.MovedPos, c.DirectionCurrent))
                    {
                        c.Move();
                    }
                }
                for (int i = 0; i < Enemys.Length; i++)
                {
                    if (player.x == Enemys[i].x && player.y == Enemys[i].y)
                    {
                        player.IsDead = true;
                        state = GameMode.GameOver;
                    }
                }
                if (player.IsDead && state == GameMode.GameOver)
                {
                    SoundEffect["gameover"].Resume();
                }
            }
        }
        /// <summary>
        /// Runs once per completed step, guarded by IsCharacterMoved. It applies tile effects to
        /// the player and then to each enemy, then updates every pending floor with the current
        /// map.
        /// </summary>
        private void AfterMoveGimmick()
        {
            if (IsCharacterMoved)
            {
                IsCharacterMoved = false;
                AfterMoveGimmick(player);
                foreach (CCharacter c in Enemys)
                {
                    AfterMoveGimmick(c);
                }
                // Removals are gathered into a separate list because the list cannot change while
                // it is being enumerated. A floor is dropped once its Count is below -1, for
                // example at -2.
                List<IDelayedGimic> dead = new List<IDelayedGimic>();
                foreach (IDelayedGimic gimic in this.DelayedGimic)
                {
                    gimic.Update(map);
                    if (((CBreakableFloor)gimic).Count < -1)
                    {
                        dead.Add(gimic);
                    }
                }
                foreach (IDelayedGimic d in dead)
                {
                    DelayedGimic.Remove(d);
                }
            }
        }
        /// <summary>
        /// Applies the effect of the tile under a living character that has just moved, chosen by
        /// that tile's stage attribute. IsMoved is cleared first, so a tile only triggers after a
        /// new move.
        /// </summary>
        private void AfterMoveGimmick(CCharacter c)
        {
            if (!c.IsDead)
            {
                if (c.IsMoved)
                {
                    c.IsMoved = false;
                    switch (stage.GetMapAttribute(map.MapCurrent[c.x, c.y]))
                    {
                        // Attribute 6 carries the character one more cell forward when that cell
                        // is standable.
                        case 6:
                            if (map.IsStandable(c.MovedPos, c.DirectionCurrent))
                            {
                                c.Move();
                            }
                            break;
                        // Attribute 7 tries a two-cell move in the facing direction. If that is
                        // blocked, it tries one cell with the opposite direction passed to Move,
                        // and if that is blocked too the character turns back. For example, facing
                        // Right at x = 3 it probes x = 5, then x = 4.
                        case 7:

                            CDirectionalPosition posDire = new CDirectionalPosition(c, c.direction);
                            SoundEffect["jump"].Resume();

                            switch ((Direction)posDire.direction)
                            {
                                case Direction.Left:
                                    posDire.x -= 2;
                                    if (map.IsStandable(posDire, posDire.direction))
                                    {
                                        c.Move(-2, 0);
                                    }
                                    else
                                    {
                                        posDire.x += 1;
                                        if (map.IsStandable(posDire, posDire.direction))
                                        {
                                            c.Move(-1, 0, Direction.Right);
                                        }
                                        else
                                        {
                                            c.TurnBack();
                                        }
                                    }
                                    break;
                                case Direction.Up:
                                    posDire.y -= 2;
                                    if (map.IsStandable(posDire, posDire.direction))
                                    {
                                        c.Move(0, -2);
                                    }
                                    else
                                    {
                                        posDire.y += 1;
                                        if (map.IsStandable(posDire, posDire.direction))
                                        {
                                            c.Move(0, -1, Direction.Down);
                                        }
                                        else
                                        {
                                            c.TurnBack();
                                        }
                                    }
                                    break;
                                case Direction.Right:
                                    posDire.x += 2;
                                    if (map.IsStandable(posDire, posDire.direction))
                                    {
                                        c.Move(2, 0);
                                    }
                                    else
                                    {
                                        posDire.x -= 1;
                                        if (map.IsStandable(posDire, posDire.direction))
                                        {
                                            c.Move(1, 0, Direction.Left);
                                        }
                                        else
                                        {
                                            c.TurnBack();
                                        }
                                    }
                                    break;
                                case Direction.Down:
                                    posDire.y += 2;
                                    if (map.IsStandable(posDire, posDire.direction))
                                    {
                                        c.Move(0, 2);
                                    }
                                    else
                                    {
                                        posDire.y -= 1;
                                        if (map.IsStandable(posDire, posDire.direction))
                                        {
                                            c.Move(0, 1, Direction.Up);
                                        }
                                        else
                                        {
                                            c.TurnBack();
                                        }
                                    }
                                    break;
                            }
                            break;
                        // Attributes 8 and 9 turn the character right and left, while 116 to 119
                        // set a fixed facing.
                        case 8:
                            SoundEffect["switch"].Resume();
                            c.TurnRight();
                            break;
                        case 9:
                            SoundEffect["switch"].Resume();
                            c.TurnLeft();
                            break;
                        case 116:
                            SoundEffect["switch"].Resume();
                            c.direction = Direction.Left;
                            break;
                        //        Up
                        case 117:
                            SoundEffect["switch"].Resume();
                            c.direction = Direction.Up;
                            break;
                        //    Right
                        case 118:
                            SoundEffect["switch"].Resume();
                            c.direction = Direction.Right;
                            break;
                        //        Down
                        case 119:
                            SoundEffect["switch"].Resume();
                            c.direction = Direction.Down;
                            break;
                        // Attribute 0x10 registers a breakable floor built from c, which is then
                        // updated with the other pending floors after each step.
                        case 0x10:
                            SoundEffect["break"].Resume();
                            DelayedGimic.Add(new CBreakableFloor(c));
                            break;
                    }
                }
                // The collision check repeats here because a tile effect can move the player onto
                // an enemy, or an enemy onto the player.
                for (int i = 0; i < Enemys.Length; i++)
                {
                    if (player.x == Enemys[i].x && player.y == Enemys[i].y)
                    {

                        state = GameMode.GameOver;
                        player.IsDead = true;
                    }
                }
                if (player.IsDead && state == GameMode.GameOver)
                {
                    SoundEffect["gameover"].Resume();
                }
                // If the effect set IsMoved again, the method recurses, so the tile now under c
                // also applies within the same step.
                if (c.IsMoved)
                {
                    AfterMoveGimmick(c);
                }
            }
        }
        /// <summary>
        /// The Left, Up, Right and Down key states move the cursor one cell, keeping each axis
        /// within 0..8, and play a move sound.
        /// </summary>
        private void MoveCursor()
        {
            if (CKeyState.Left && cursor.x > 0)
            {
                cursor.x--;
                SoundEffect["move"].Resume();
            }
            if (CKeyState.Up && cursor.y > 0)
            {
                cursor.y--;
                SoundEffect["move"].Resume();
            }
            if (CKeyState.Right && cursor.x < 8)
            {
                cursor.x++;
                SoundEffect["move"].Resume();
            }
            if (CKeyState.Down && cursor.y < 8)
            {
                cursor.y++;
                SoundEffect["move"].Resume();
            }
            // The mouse position, converted to cursor coordinates, overrides the keys whenever it
            // lies within 0..8. It plays a sound only when it changes the cell.
            CPosition mousePos = CPosition.ConvertScrToCursorPos(CMouseState.X, CMouseState.Y);
            if (-1 < mousePos.x && mousePos.x < 9 && -1 < mousePos.y && mousePos.y < 9)
            {
                if (cursor.x != mousePos.x || cursor.y != mousePos.y)
                {
                    SoundEffect["move"].Resume();
                }
                cursor.x = mousePos.x;
                cursor.y = mousePos.y;
            }

        }
        /// <summary>
        /// マップを回転するとき、もしプレイヤーが回転する四角に居たら、その座標をずらす。
        /// 主にプレイヤーに適用するが、他にも四角に乗るすべてのものに適用する。
        /// </summary>
        private bool RotatePositionLeft(CPosition pos)
        {
            // mode numbers the cell of pos inside the 2×2 block whose top-left is the cursor: 0
            // top-left, 1 top-right, 2 bottom-left, 3 bottom-right, and 4 outside.
            int mode = 4;
            if (cursor.y == pos.y)
            {
                if (cursor.x == pos.x)
                {
                    mode = 0;
                }
                if (cursor.x + 1 == pos.x)
                {
                    mode = 1;
                }
            }
            if (cursor.y + 1 == pos.y)
            {
                if (cursor.x == pos.x)
                {
                    mode = 2;
                }
                if (cursor.x + 1 == pos.x)
                {
                    mode = 3;
                }
            }
            // Each cell moves one place counterclockwise on screen: top-left down, bottom-left
            // right, bottom-right up, top-right left. For example, cursor (2, 5) and pos (3, 5)
            // give mode 1, and pos becomes (2, 5).
            switch (mode)
            {
                case 0:
                    pos.y += 1;
                    break;
                case 1:
                    pos.x -= 1;
                    break;
                case 2:
                    pos.x += 1;
                    break;
                case 3:
                    pos.y -= 1;
                    break;
            }
            // The result comes from utility.IsIndexInRange(0, 3, mode); mode stays 4 when pos lies
            // outside the block.
            return utility.IsIndexInRange(0, 3, mode);
        }


        /// <summary>
        /// 回転時プレイヤーの位置や向きを上書きして実際に動かす。
        /// 回転した四角を踏んでいると座標がずれるため座標を右や左にずらす。
        /// </summary>
        private void RotateCharacterLeft(CCharacter Character)
        {
            // Only a character inside the rotated block is turned, so its facing follows the
            // block; the flag is read by ShowCharacter.
            if (RotatePositionLeft(Character))
            {
                IsCharacterRotated = true;
                Character.TurnLeft();
            }
        }
        /// <summary>
        /// マップを回転するとき、もしプレイヤーが回転する四角に居たら、その座標をずらす。
        /// 主にプレイヤーに適用するが、他にも四角に乗るすべてのものに適用する。
        /// </summary>
        private bool RotatePositionRight(CPosition pos)
        {
            int mode = 4;
            if (cursor.y == pos.y)
            {
                if (cursor.x == pos.x)
                {
                    mode = 0;
                }
                if (cursor.x + 1 == pos.x)
                {
                    mode = 1;
                }
            }
            if (cursor.y + 1 == pos.y)
            {
                if (cursor.x == pos.x)
                {
                    mode = 2;
                }
                if (cursor.x + 1 == pos.x)
                {
                    mode = 3;
                }
            }
            // Clockwise counterpart of the left shift: top-left moves right, top-right down,
            // bottom-right left, bottom-left up. For example, cursor (2, 5) and pos (2, 6) give
            // mode 2, and pos becomes (2, 5).
            switch (mode)
            {
                case 0:
                    pos.x += 1;
                    break;
                case 1:
                    pos.y += 1;
                    break;
                case 2:
                    pos.y -= 1;
                    break;
                case 3:
                    pos.x -= 1;
                    break;
            }
            return utility.IsIndexInRange(0, 3, mode);
        }


        /// <summary>
        /// 回転時プレイヤーの位置や向きを上書きして実際に動かす。
        /// 回転した四角を踏んでいると座標がずれるため座標を右や左にずらす。
        /// </summary>
        private void RotateCharacterRight(CCharacter Character)
        {
            if (RotatePositionRight(Character))
            {
                IsCharacterRotated = true;
                Character.TurnRight();
            }
        }


        /// <summary>
        /// Tries a rotation at the cursor with false passed to map.Rotation, which reports whether
        /// it happened. On success, undo points are saved before anything moves, so Undo returns to
        /// the layout before the rotation. On failure, only the failed sound plays and the state
        /// stays UserTurn.
        /// </summary>
        private void RotateMapLeft()
        {
            if (map.Rotation(cursor, false))
            {
                player.SaveUserTurnData();
                for (int i = 0; i < Enemys.Length; i++)
                {
                    Enemys[i].SaveUserTurnData();
                }
                SoundEffect["rotate"].Resume();


                RotateCharacterLeft(player);
                for (int i = 0; i < Enemys.Length; i++)
                {
                    RotateCharacterLeft(Enemys[i]);
                    Enemys[i].AnimType = CharacterAnimationType.Work;
                }
                // Each pending floor saves its data and is passed as a CPosition, so it shifts
                // with the block like a character.
                foreach (IDelayedGimic gimic in DelayedGimic)
                {
                    ((CBreakableFloor)gimic).saveFloorData();
                    RotatePositionLeft((CBreakableFloor)gimic);
                }

                // Entering CharacterTurn with MoveFlg set starts the step timer, so every rotation
                // is followed by a step of the player and the enemies.
                state = GameMode.CharacterTurn;
                MoveFlg = true;
                player.AnimType = CharacterAnimationType.Work;
            }
            else
            {
                SoundEffect["failed"].Resume();
            }
        }
        /// <summary>
        /// Follows the same sequence as RotateMapLeft, passing true to map.Rotation and using the
        /// clockwise position shift.
        /// </summary>
        private void RotateMapRight()
        {
            if (map.Rotation(cursor, true))
            {
                player.SaveUserTurnData();
                for (int i = 0; i < Enemys.Length; i++)
                {
                    Enemys[i].SaveUserTurnData();
                }
                SoundEffect["rotate"].Resume();


                RotateCharacterRight(player);
                for (int i = 0; i < Enemys.Length; i++)
                {
                    RotateCharacterRight(Enemys[i]);
                    Enemys[i].AnimType = CharacterAnimationType.Work;
                }
                foreach (IDelayedGimic gimic in DelayedGimic)
                {
                    ((CBreakableFloor)gimic).saveFloorData();
                    RotatePositionRight((CBreakableFloor)gimic);
                }

                state = GameMode.CharacterTurn;
                MoveFlg = true;
                player.AnimType = CharacterAnimationType.Work;
            }
            else
            {
                SoundEffect["failed"].Resume();
            }
        }
        /// <summary>
        /// X or a right click calls RotateMapRight, and Z or a left click calls RotateMapLeft.
        /// </summary>
        private void RotateMap()
        {
            if (CKeyState.X)
            {
                RotateMapRight();
            }
            if (CKeyState.Z)
            {
                RotateMapLeft();
            }
            if (CMouseState.LeftButtonPressed)
            {
                RotateMapLeft();
            }
            if (CMouseState.RightButtonPressed)
            {
                RotateMapRight();
            }
        }
        /// <summary>
        /// Calls Play on every sound effect each frame, then draws by state. The map and characters
        /// appear while playing, the cursor only in UserTurn, and the clear image with the next
        /// button in Goal. GameOver shows only the map with the game-over image and restart button,
        /// and InitStage draws nothing.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (CSoundEffect se in SoundEffect.Values)
            {
                se.Play();
            }

            switch (state)
            {
                case GameMode.UserTurn:
                    ShowMap(spriteBatch);
                    ShowCharacter(spriteBatch);
                    ShowCursor(spriteBatch);
                    inputWordDraw(spriteBatch);
                    break;
                case GameMode.CharacterTurn:
                    ShowMap(spriteBatch);
                    ShowCharacter(spriteBatch);
                    inputWordDraw(spriteBatch);
                    break;
                case GameMode.Goal:
                    ShowMap(spriteBatch);
                    ShowCharacter(spriteBatch);
                    Goal(spriteBatch);
                    inputWordDraw(spriteBatch);
                    break;
                case GameMode.GameOver:
                    ShowMap(spriteBatch);
                    GameOver(spriteBatch);
                    inputWordDraw(spriteBatch);
                    break;
            }
        }
        private void ShowCharacter(SpriteBatch spriteBatch)
        {
            ShowCharacter(spriteBatch, player);

            foreach (var e in Enemys)
            {
                ShowCharacter(spriteBatch, e);
            }


        }
        /// <summary>
        /// Draws a living character at its screen position plus the offset of any step in progress.
        /// The sprite frame changes every 15 frames; for example, FrameCount 47 gives (47 / 15) % 4
        /// = 3. While IsCharacterRotated is set, the call clears it and skips drawing this
        /// character for that frame.
        /// </summary>
        private void ShowCharacter(SpriteBatch spriteBatch, CCharacter c)
        {
            if (!c.IsDead)
            {
                int frames = (FrameCount / 15) % 4;
                SoundEffect["failed"].Play();
                if (IsCharacterRotated)
                {
                    IsCharacterRotated = false;
                }
                else
                {
                    Vector2 vec = new Vector2(c.ScrX + c.MoveValueX, c.ScrY + c.MoveValueY);
                    spriteBatch.Draw(c.image(frames), vec, Color.White);
                }
            }
        }
        private void ShowCursor(SpriteBatch spriteBatch)
        {
            // Splits the 60-frame cycle evenly among the flash states; for example, with 2 states
            // each lasts 30 frames, and FrameCount 45 gives state 1.
            int state = (FrameCount / (60 / cursor.FlashStateLength)) % cursor.FlashStateLength;
            spriteBatch.Draw(cursor.Texture(state), new Vector2(cursor.ScrX, cursor.ScrY), Color.White);
        }
        private void ShowMap(SpriteBatch spriteBatch)
        {
            map.Draw(spriteBatch);
        }
        private void GameOver(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(gameOverGraphic, new Vector2(50, -100), Color.White);
            restartButton.Draw(spriteBatch);
        }
        private void Goal(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(gameClearGraphic, new Vector2(50, -100), Color.White);
            nextStageButton.Draw(spriteBatch);
        }
        void inputWordDraw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(inputWordGraphic, new Vector2(120, 530), Color.White);
        }
        /// <summary>
        /// Enter or a left click returns to InitStage with IsLoaded cleared, so the next Update
        /// loads MapName again, and sets IsGoal for IsGoalFlg. The mouse state is refreshed here
        /// because the UserTurn handler that normally does it is not running.
        /// </summary>
        private void GoalCheck()
        {
            if (CKeyState.Enter)
            {
                state = GameMode.InitStage;
                IsLoaded = false;
                IsGoal = true;
            }
            CMouseState.Update();
            if (CMouseState.LeftButtonPressed)
            {
                state = GameMode.InitStage;
                IsLoaded = false;
                IsGoal = true;
            }
        }
        /// <summary>
        /// Works like GoalCheck but sets IsGameOver and resets MapName to the current map's name,
        /// so the restart reloads this map. With the name unchanged, LoadMap keeps the current BGM.
        /// </summary>
        private void GameOverCheck()
        {
            if (CKeyState.Enter)
            {
                IsGameOver = true;
                state = GameMode.InitStage;
                IsLoaded = false;
                MapName = map.MapName;

            }
            CMouseState.Update();
            if (CMouseState.LeftButtonPressed)
            {
                IsGameOver = true;
                state = GameMode.InitStage;
                IsLoaded = false;
                MapName = map.MapName;
            }
        }
        /// <summary>
        /// These flags become true on the confirming Update. Unless testPlay is set, the next
        /// Update's InitStage reloads through LoadMap, which clears them again.
        /// </summary>
        public bool IsGoalFlg 
        {
            get { return IsGoal; }
        }
        public bool IsGameOverFlg
        {
            get { return IsGameOver; }
        }
        /// <summary>
        /// IsUndone blocks a second undo until another rotation has run CharacterTurn. Because both
        /// inputs check it, pressing C and the middle button in the same frame undoes only once.
        /// </summary>
        private void UserUndo()
        {
            // Restores the player, enemies, map and floors by one step; floors that report true
            // from Undo are dropped.
            if (CKeyState.C && !IsUndone)
            {
                player.Undo();
                for (int i = 0; i < Enemys.Length; i++)
                {
                    Enemys[i].Undo();
                }
                map.mapUndo();
                List<IDelayedGimic> dead = new List<IDelayedGimic>();
                foreach (IDelayedGimic gimic in DelayedGimic)
                {
                    if (gimic.Undo())
                    {
                        dead.Add(gimic);
                    }
                }
                foreach (IDelayedGimic d in dead)
                {
                    this.DelayedGimic.Remove(d);
                }
          
                IsUndone = true;
            }
            if (CMouseState.MiddleButtonPressed && !IsUndone)
            {
                player.Undo();
                for (int i = 0; i < Enemys.Length; i++)
                {
                    Enemys[i].Undo();
                }
                map.mapUndo();
                List<IDelayedGimic> dead = new List<IDelayedGimic>();
                foreach (IDelayedGimic gimic in DelayedGimic)
                {
                    if (gimic.Undo())
                    {
                        dead.Add(gimic);
                    }
                }
                foreach (IDelayedGimic d in dead)
                {
                    this.DelayedGimic.Remove(d);
                }

                IsUndone = true;
            }
        }

    }
}
