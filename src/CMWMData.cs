/*
 * Reads and writes a 160-byte stage record. LoadData fills an instance buffer from a file,
 * decrypts it with the key stored in its last four bytes, checks that key against a CRC of the
 * decrypted first 156 bytes, and checks the format revision; the getters then decode fields from
 * that buffer. SaveData goes the other way through Encode, which builds the plain record, computes
 * the CRC, encrypts with it and appends it. Both paths must therefore keep the same offsets and
 * byte orders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace MaWorld_csver
{
    /// <summary>
    /// データ読み書き用クラス
    /// </summary>
    public class CMWMData
    {
        /// <summary>
        /// mwmの容量
        /// </summary>
        public static readonly int MWM_DATA_SIZE = 160;

        /// <summary>
        /// The revision sits in bytes 154 and 155, high byte first. The CRC takes bytes 156 to 159,
        /// lowest byte first, and stays outside the encrypted range because LoadData needs it as
        /// the key before decrypting.
        /// </summary>
        private static readonly int MWMRev_OFFSET = 154;
        private static readonly int CRC_OFFSET = 156;

        private static readonly int MWMRev = 3;

        // ステージラベルのサイズと始点
        private static readonly int STAGE_NAME_LENGTH = 6;
        private static readonly int STAGE_NAME_OFFSET = 26;

        /// <summary>
        /// Map tiles sit at y*16+x for x and y in 0..9, so these fields use the spare columns 10 to
        /// 15: the player at 10 and 11 in row 0, the name at 26 to 31 in row 1, and the enemies at
        /// 42 to 47 in row 2.
        /// </summary>
        private static readonly int INITIAL_POS_CHARACTER_OFFSET = 10;
        private static readonly int INITIAL_VECTOR_CHARACTER_OFFSET = 11;

        /// <summary>
        /// Enemy positions take one byte per slot at 42 to 45. Directions and IDs are packed two
        /// bits per enemy into the single bytes 46 and 47.
        /// </summary>
        private static readonly int ENEMY_POS_OFFSET = 42;
        private static readonly int ENEMY_VECTOR_OFFSET = 46;
        private static readonly int ENEMY_ENEMYID_OFFSET = 47;

        private static readonly int MAP_WIDTH = 10;
        private static readonly int MAP_HEIGHT = 10;
        private static readonly int ENEMY_MAX = 4;

        /// <summary>
        /// Holds the decrypted record after LoadData, and the getters read it directly. It is all
        /// zeros until a load.
        /// </summary>
        private byte[] mwmData;
        public CMWMData()
        {
            mwmData = new byte[MWM_DATA_SIZE];
        }

        /// <summary>
        /// mwmデータを読み込む
        /// </summary>
        /// <param name="mwmFileName">"Content\~.mwm"の~の部分。</param>
        /// <param name="fullPathFlg">trueだとmwmFileNameをフルパスで渡せる。</param>
        public unsafe void LoadData(string mwmFileName, bool fullPathFlg = false)
        {
            // With the default flag, a name such as stage1 becomes Content\stage1.mwm, relative to
            // the working directory.
            string fileName = "";
            if (!fullPathFlg)
            {
                fileName = "Content\\" + mwmFileName + ".mwm";
            }
            else
            {
                fileName = mwmFileName;
            }

            BinaryReader reader = new BinaryReader(File.OpenRead(fileName));
            // A file shorter than 160 bytes fills only that many bytes, and the rest keep their
            // previous contents. Any extra bytes are ignored.
            reader.ReadBytes(MWM_DATA_SIZE).CopyTo(mwmData,0);
            reader.Close();

            // The key is read little-endian, so bytes 01 02 03 04 give 0x04030201.
            int CRC = 0;
            for(int i=0;i<4;i++)
            {
                CRC += mwmData[CRC_OFFSET + i] << i * 8;
            }

            // 復号化
            fixed (byte* p = mwmData)
            {
                // Only the first 156 bytes are decrypted. The CRC check has to come after this
                // step because Encode computes the CRC over the plaintext.
                CMWCrypt.MWCrypt(p, MWM_DATA_SIZE - 4, CRC);
            }

            // CRCチェック
            fixed (byte* p = mwmData)
            {
                if (CRC != CMWCrypt.MWCRC32(p, CRC_OFFSET))
                {
                    utility.ShowError("MWM Protection Violation", true);
                }
            }

            // 格納データのリビジョンチェック
            short MWMFormVer = 0;
            // The revision is big-endian: byte 154 is the high byte, so 00 03 reads as 3.
            for (int i = 0; i < 2; i++)
            {
                MWMFormVer |= (short)(mwmData[MWMRev_OFFSET + i] << (1 - i) * 8);
            }

            // Records from an older revision are rejected, while equal or newer revisions pass.
            if (MWMFormVer < MWMRev)
            {
                utility.ShowError("Invalid MWM format",true);
            }
        }

        /// <summary>
        /// mwmデータを保存する
        /// </summary>
        /// <param name="map">保存する情報</param>
        /// <param name="player">保存する情報</param>
        /// <param name="enemies">保存する情報</param>
        public static void SaveData(CMap map,CCharacter player,CEnemy[] enemies)
        {
            // The map's own name is used as the stage name.
            SaveData(map,player,enemies,map.MapName);
        }
        /// <summary>
        /// mwmデータを保存する
        /// </summary>
        /// <param name="map">保存する情報</param>
        /// <param name="player">保存する情報</param>
        /// <param name="enemies">保存する情報</param>
        /// <param name="stageName">ステージ名</param>
        public static void SaveData(CMap map, CCharacter player, CEnemy[] enemies,string stageName)
        {
            // Nothing is written unless the user confirms the dialog. The encoded record is always
            // exactly 160 bytes.
            System.Windows.Forms.SaveFileDialog form = new System.Windows.Forms.SaveFileDialog();
            form.AddExtension = true;
            form.AutoUpgradeEnabled = true;
            form.DefaultExt = "mwm";
            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Stream writeStream;
                if((writeStream = form.OpenFile())!=null)
                {
                    // Calling EndWrite right after BeginWrite blocks until the whole record is
                    // written, so this acts as a plain synchronous write.
                    IAsyncResult result = writeStream.BeginWrite(Encode(map, player, enemies, stageName), 0, MWM_DATA_SIZE, null, "SaveMWM");
                    writeStream.EndWrite(result);
                    writeStream.Close();
                }
            }
        }

        /// <summary>
        /// mwmデータを作成する
        /// </summary>
        private static byte[] Encode(CMap map, CCharacter player, CEnemy[] enemies)
        {
            return Encode(map, player, enemies,map.MapName);
        }
        /// <summary>
        /// mwmデータを作成する
        /// </summary>
        private static unsafe byte[] Encode(CMap map, CCharacter player, CEnemy[] enemies,string stageName)
        {
            byte[] data = new byte[MWM_DATA_SIZE];
            // Every byte starts as 0xFF, so spare columns and empty enemy slots keep 0xFF. Enemy
            // relies on this: a position byte of 0xFF has nibbles 15 and 15 and is reported as no
            // enemy.
            for (int i = 0; i < MWM_DATA_SIZE; i++)
            {
                data[i] = 0xFF;
            }

            for (int i = 0; i < MAP_WIDTH; i++)
            {
                for (int j = 0; j < MAP_HEIGHT; j++)
                {
                    // i is the x column and j the y row. Only the low byte of each tile value is
                    // stored.
                    data[j * 16 + i] = (byte)(map.MapCurrent[i, j] & 0xFF);
                }
            }

            data[INITIAL_POS_CHARACTER_OFFSET] = (byte)player;
            data[INITIAL_VECTOR_CHARACTER_OFFSET] = (byte)player.DirectionCurrent;

            // At most 6 characters of stageName are stored, and each char keeps only its low byte.
            for (int i = 0; i < Math.Min(STAGE_NAME_LENGTH, stageName.Length); i++)
            {
                data[STAGE_NAME_OFFSET + i] = (byte)stageName[i];
            }
            // Names shorter than six characters are padded with zero bytes, which StageName treats
            // as the end; ABC becomes 41 42 43 00 00 00.
            for (int i = stageName.Length; i < STAGE_NAME_LENGTH; i++)
            {
                data[STAGE_NAME_OFFSET + i] = 0;
            }

            // These two bytes are cleared because the loop ORs bits into them, and the 0xFF fill
            // would otherwise leave every bit set.
            data[ENEMY_VECTOR_OFFSET] = 0;
            data[ENEMY_ENEMYID_OFFSET] = 0;
            for (int i = 0; i < Math.Min(ENEMY_MAX, enemies == null ? 0 : enemies.Length); i++)
            {
                if (enemies[i] != null)
                {
                    data[ENEMY_POS_OFFSET + i] = (byte)enemies[i];
                    // Enemy i uses bit 2*(3-i) and the bit above it, so enemy 0 takes the top two
                    // bits and enemy 3 the bottom two. For example, enemy 0 facing 1 and enemy 2
                    // facing 3 give 0x40 | 0x0C = 0x4C. Values are masked to 0..3, and enemies
                    // beyond the fourth are not stored.
                    data[ENEMY_VECTOR_OFFSET] |= (byte)(((int)enemies[i].DirectionCurrent & 0x03) << 2 * (3 - i));

                    data[ENEMY_ENEMYID_OFFSET] |= (byte)((enemies[i].EnemyID & 0x03) << 2 * (3 - i));
                }
            }

            // 格納データのリビジョン情報を入れる
            for (int i = 0; i < 2; i++)
            {
                // The revision is written high byte first, matching the order LoadData reads it
                // in.
                data[MWMRev_OFFSET + i] = (byte)((MWMRev >> (1 - i) * 8) & 255);
            }

            // CRC計算
            int CRC;
            fixed (byte* p = data)
            {
                // The CRC covers the plain bytes 0 to 155, revision included. Encryption has to
                // follow it because it uses the CRC as its key.
                CRC = CMWCrypt.MWCRC32(p, MWM_DATA_SIZE - 4);

                // 暗号化
                CMWCrypt.MWCrypt(p, MWM_DATA_SIZE - 4, CRC);
            }
            for (int i = 0; i < 4; i++)
            {
                // The CRC is stored lowest byte first, matching how LoadData rebuilds the key.
                data[CRC_OFFSET + i] = (byte)((CRC >> i * 8) & 0xFF);
            }

            // ファイル出力
            return data;
        }

        /// <summary>
        /// 座標の場所の地形情報を取得する
        /// </summary>
        /// <param name="Pos">場所</param>
        public int GetMapData(CPosition Pos)
        {
            // Tile rows are 16 bytes apart, so x 3, y 2 reads byte 35. Coordinates that fail the
            // range check return 256, a value no stored byte can hold.
            if (utility.IsIndexInRange(0, 9, Pos.x) && utility.IsIndexInRange(0, 9, Pos.y))
            {
                return mwmData[16 * Pos.y + Pos.x];
            }
            return 256;
        }

        /// <summary>
        /// ステージ名を取得する
        /// </summary>
        public string StageName
        {
            get
            {
                int i;
                char[] name = new char[STAGE_NAME_LENGTH];
                // Reading stops at the first zero byte or invalid file or path character, so the
                // result holds 0..6 characters.
                for (i = 0; i < STAGE_NAME_LENGTH; i++)
                {
                    bool isInvalid = false;
                    foreach (char c in Path.GetInvalidFileNameChars())
                    {
                        if (mwmData[STAGE_NAME_OFFSET + i] == (byte)c)
                        {
                            isInvalid = true;
                            break;
                        }
                    }
                    foreach (char c in Path.GetInvalidPathChars())
                    {
                        if (mwmData[STAGE_NAME_OFFSET + i] == (byte)c)
                        {
                            isInvalid = true;
                            break;
                        }
                    }
                    if (isInvalid || mwmData[STAGE_NAME_OFFSET + i] == 0)
                    {
                        break;
                    }
                    // Each byte is widened straight to a char, so only codes 0 to 255 can appear.
                    name[i] = (char)mwmData[STAGE_NAME_OFFSET + i];
                }
                return new string(name, 0, i);
            }
        }

        /// <summary>
        /// キャラクターの初期位置
        /// </summary>
        public CPosition InitialCharacterPosition
        {
            get
            {
                // The byte is a packed position, with x in the high nibble and y in the low
                // nibble, as CPosition reads it.
                return new CPosition(mwmData[INITIAL_POS_CHARACTER_OFFSET]);
            }
        }

        /// <summary>
        /// キャラクターの初期向き
        /// </summary>
        public CDirection InitialCharacterDirection
        {
            get
            {
                return new CDirection(mwmData[INITIAL_VECTOR_CHARACTER_OFFSET]);
            }
        }

        /// <summary>
        /// 敵の情報を取得する
        /// </summary>
        /// <param name="index">敵の番号</param>
        public EnemyData? Enemy(int index)
        {
            if (utility.IsIndexInRange(0, 3, index))
            {
                int pos = mwmData[ENEMY_POS_OFFSET + index];
                // A slot counts as an enemy only if both nibbles of its position byte pass the
                // 0..9 check. So 0xFF from an empty slot gives null, as does an index outside
                // 0..3.
                if (utility.IsIndexInRange(0, 9, (pos & 0xF0) >> 4) && utility.IsIndexInRange(0, 9, pos & 0x0F))
                {
                    // Direction and ID come from the same bit pair Encode used; for index 1 the
                    // shift is 4, so bits 4 and 5.
                    return new EnemyData(mwmData[ENEMY_POS_OFFSET + index], (Direction)((mwmData[ENEMY_VECTOR_OFFSET] >> 2 * (3 - index)) & 0x03), (mwmData[ENEMY_ENEMYID_OFFSET] >> 2 * (3 - index)) & 0x03);
                }
                return null;
            }
            return null;
        }
    }
}
