/*
 * Loads a stage's .atr data into CStgMap and forwards lookups of attribute, danger and goal by
 * chip index to it. The data is reached through static CStgMap calls, so every instance reads the
 * same data.
 */
using System.IO;

namespace MaWorld_csver
{
    /// <summary>
    /// ステージデータ。読み込みと判定はCStgMapに任せる
    /// </summary>
    public class CStageData
    {
        /// <param name="path">.atrファイルの場所</param>
        public CStageData(string path)
        {
            CStgMap.LoadStageData(path.Replace('\\', Path.DirectorySeparatorChar));
        }

        public byte GetMapAttribute(int index)
        {
            return CStgMap.GetMapAttribute(index);
        }

        public bool IsMapDangerous(int index)
        {
            return CStgMap.IsMapDangerous(index);
        }

        public bool IsMapGoal(int index)
        {
            return CStgMap.IsMapGoal(index);
        }
    }
}
