/*
 * Holds the 10x10 grid of chip numbers the game is played on, either loaded from an mwm file
 * through CMWMData or copied from an array for test play. It draws the stage background and one
 * chip texture per cell, says whether a cell can be stood on, and rotates 2x2 blocks. Rotation
 * keeps a copy of the whole grid from just before the last accepted turn, and mapUndo restores it.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MaWorld_csver
{
    /// <summary>
    /// 10x10のマップ。MapCurrentは[x, y]で引く
    /// </summary>
    public class CMap
    {
        /// <summary>
        /// mapファイルの容量
        /// </summary>
        public static readonly int MAP_DATA_SIZE = CMWMData.MWM_DATA_SIZE;
        private static readonly int MAP_WIDTH = 10;
        private static readonly int MAP_HEIGHT = 10;

        /// <summary>
        /// Set only by the file constructor; the character, direction and enemy getters read
        /// through it.
        /// </summary>
        private CMWMData mwmData;
        private ContentManager Content;
        private Texture2D backImage;
        /// <summary>
        /// The map as it was before the last accepted Rotation, for mapUndo.
        /// </summary>
        private int[,] mapBackup;

        /// <summary>
        /// Indexed [x, y]. Rotation writes into this array, but mapUndo replaces it with a new one,
        /// so a reference held elsewhere stops seeing later changes.
        /// </summary>
        public int[,] MapCurrent { get; private set; }
        public string MapName { get; private set; }
        public string StageName { get; private set; }

        /// <summary>
        /// BaseDir + "MAP\" + mapName のmwmファイルから読み込む
        /// </summary>
        public CMap(ContentManager Content, string BaseDir, string mapName)
        {
            mwmData = new CMWMData();
            // Backslashes become the platform's separator before the file is opened.
            mwmData.LoadData((BaseDir + "MAP\\" + mapName).Replace('\\', Path.DirectorySeparatorChar), true);
            MapCurrent = new int[MAP_WIDTH, MAP_HEIGHT];
            for (int x = 0; x < MAP_WIDTH; x++)
            {
                for (int y = 0; y < MAP_HEIGHT; y++)
                {
                    MapCurrent[x, y] = mwmData.GetMapData(new CPosition(x, y));
                }
            }
            MapName = mapName;
            StageName = mwmData.StageName;
            LoadBackImage(Content, BaseDir);
        }

        /// <summary>
        /// テストプレイ用。mapNameをステージ名として使う
        /// </summary>
        public CMap(ContentManager Content, int[,] MapData, string mapName)
        {
            // Cloned so that later moves leave the caller's array unchanged.
            MapCurrent = (int[,])MapData.Clone();
            MapName = mapName;
            StageName = mapName;
        }

        /// <summary>
        /// ステージの背景を読み込む。チップの画像は描画時に読む
        /// </summary>
        public void LoadBackImage(ContentManager Content, string BaseDir)
        {
            this.Content = Content;
            // Draw needs this to have run, since it sets both the background and the
            // ContentManager that Draw loads chips with. The test-play constructor leaves this
            // call to the caller.
            backImage = Content.Load<Texture2D>("STAGE\\" + StageName + "\\BACKGROUND");
        }

        public CPosition InitialCharacterPosition
        {
            get { return mwmData.InitialCharacterPosition; }
        }

        public CDirection InitialCharacterDirection
        {
            get { return mwmData.InitialCharacterDirection; }
        }

        public EnemyData? GetEnemy(int index)
        {
            return mwmData.Enemy(index);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The background goes first, then every chip on top; each chip texture is CHIP_ plus
            // its number under the stage folder.
            spriteBatch.Draw(backImage, Vector2.Zero, Color.White);
            for (int x = 0; x < MAP_WIDTH; x++)
            {
                for (int y = 0; y < MAP_HEIGHT; y++)
                {
                    // ContentManager keeps each chip image after its first load.
                    CPosition pos = new CPosition(x, y);
                    spriteBatch.Draw(Content.Load<Texture2D>("STAGE\\" + StageName + "\\CHIP_" + MapCurrent[x, y]), new Vector2(pos.ScrX, pos.ScrY), Color.White);
                }
            }
        }

        public bool IsStandable(CPosition pos, Direction direction)
        {
            // Cells off the 10x10 board are never standable, so a step outward from the edge is
            // refused.
            if (!utility.IsIndexInRange(0, MAP_WIDTH - 1, pos.x) || !utility.IsIndexInRange(0, MAP_HEIGHT - 1, pos.y))
            {
                return false;
            }
            return CStgMap.IsMapStandable(MapCurrent[pos.x, pos.y], direction);
        }

        /// <summary>
        /// cursorを左上とする2x2を回す。回せないチップがあれば何もせずfalse
        /// </summary>
        public bool Rotation(CPosition cursor, bool right)
        {
            int x = cursor.x;
            int y = cursor.y;
            // All four cells are checked before any is changed, so a refused rotation leaves both
            // the map and mapBackup as they were. The cursor must be at 0..8 on both axes, or the
            // indexing throws.
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    if (!CStgMap.IsMapRotatable(MapCurrent[x + i, y + j]))
                    {
                        return false;
                    }
                }
            }
            // Taken after the check, so only an accepted rotation replaces the undo point.
            mapBackup = (int[,])MapCurrent.Clone();

            // Corners in clockwise order: top-left, top-right, bottom-right, bottom-left.
            int[] cx = { x, x + 1, x + 1, x };
            int[] cy = { y, y, y + 1, y + 1 };
            for (int i = 0; i < 4; i++)
            {
                // Right moves each chip to the next corner clockwise, left to the one before.
                int from = right ? (i + 3) % 4 : (i + 1) % 4;
                int chip = mapBackup[cx[from], cy[from]];
                // RotateVectorObject gets 0 for a right turn and 1 for a left one, and can rewrite
                // the chip number through ref.
                CStgMap.RotateVectorObject(ref chip, right ? 0 : 1);
                MapCurrent[cx[i], cy[i]] = chip;
            }
            return true;
        }

        /// <summary>
        /// 最後に回す前のマップに戻す
        /// </summary>
        public void mapUndo()
        {
            // Does nothing before the first accepted rotation; a second call restores the same
            // backup again.
            if (mapBackup != null)
            {
                MapCurrent = (int[,])mapBackup.Clone();
            }
        }
    }
}
