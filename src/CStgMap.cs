/*
 * Holds one shared 255-byte stage table and answers per-cell questions from it. In each byte, the
 * low seven bits are a terrain attribute and the top bit marks the cell as rotatable. Every
 * predicate reads through GetMaskedData, so it sees whatever LoadStageData last loaded, or zeros
 * before any load.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MaWorld_csver
{
    public static class CStgMap
    {
        private const int STAGE_DATA_SIZE = 255;

        private static byte[] StageDataBuffer = new byte[STAGE_DATA_SIZE];

        /// <summary>
        /// ステージデータを読み込む
        /// </summary>
        /// <param name="path">ステージデータが置いてある場所</param>
        public static void LoadStageData(string path)
        {
            BinaryReader reader = new BinaryReader(File.OpenRead(path));

            // A shorter file fills only its own length, and the later bytes keep their values from
            // the previous load.
            reader.ReadBytes(STAGE_DATA_SIZE).CopyTo(StageDataBuffer,0);
            reader.Close();
        }

        /// <summary>
        /// マップデータの地形情報を取る
        /// </summary>
        /// <param name="index">場所</param>
        public static byte GetMapAttribute(int index)
        {
            return GetMaskedData(index, 127);
        }

        public static bool IsMapRotatable(int index)
        {
            if (GetMaskedData(index, 128) == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// マスの進退情報です
        /// </summary>
        /// <param name="index">地形情報を知りたいマスの場所</param>
        /// <param name="direction">移動方向</param>
        /// <returns>マスの進退情報</returns>
        public static bool IsMapStandable(int index, Direction direction)
        {
            // Attribute 3 blocks entry from every direction. Attributes 112 to 115 admit only
            // Right, Down, Left and Up respectively, and any other attribute is standable.
            switch (GetMapAttribute(index))
            {
                case 3:
                    return false;
                case 112:
                    if (direction != Direction.Right)
                        return false;
                    break;
                case 113:
                    if (direction != Direction.Down)
                        return false;
                    break;
                case 114:
                    if (direction != Direction.Left)
                        return false;
                    break;
                case 115:
                    if (direction != Direction.Up)
                        return false;
                    break;
            }
            return true;
        }

        public static bool IsMapDangerous(int index)
        {
            // Attributes 0 and 4 and the four one-way attributes count as dangerous. An unloaded
            // table is all zeros, so it reports every cell as dangerous.
            switch (GetMapAttribute(index))
            {
                case 0:
                case 4:
                case 112:
                case 113:
                case 114:
                case 115:
                    return true;
            }
            return false;
        }

        public static bool IsMapGoal(int index)
        {
            if (GetMapAttribute(index) == 2)
            {
                return true;
            }
            return false;
        }



        /// <summary>
        /// 表、裏単品のチップかを見て、
        /// 回転した際のチップを返す
        /// </summary>
        /// <param name="MapChipID">マップ上のチップのID</param>
        public static void RotateVectorObject(ref int MapChipID,int rotation)
        {
            // Any ID of 112 or more rotates within its aligned group of four, so rotation 0 turns
            // 117 into 118. Lower IDs are left unchanged.
            if(MapChipID<112)return;

            switch (rotation)
            {
                case 0:
                    // rotation 0 steps forward and wraps, so 115 becomes 112. rotation 1 steps back, so
                    // 112 becomes 115. Any other rotation leaves the ID unchanged.
                    MapChipID += 1;
                    if ((MapChipID & 0x03) == 0) MapChipID -= 4;
                    break;
                case 1:
                    MapChipID -= 1;
                    if ((MapChipID & 0x03) == 3) MapChipID += 4;
                    break;
            }
        }

        public static byte GetMaskedData(int index, byte mask)
        {
            // There is no bounds check here, so an index outside 0..254 throws
            // IndexOutOfRangeException. For a byte of 0xF0, mask 127 gives 112 and mask 128 gives
            // 128.
            return ((byte)(CStgMap.StageDataBuffer[index] & mask));
        }
    }
}
