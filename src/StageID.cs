namespace MaWorld_csver
{
    /// <summary>
    /// ステージのID
    /// </summary>
    enum StageID
    {
        /// <summary>
        /// 森
        /// </summary>
        Forest = 0,
        /// <summary>
        /// 洞窟
        /// </summary>
        Cave,
        /// <summary>
        /// 遺跡
        /// </summary>
        Ruins
    }
}
