namespace MaWorld_csver
{
    /// <summary>
    /// ゲームのモード
    /// </summary>
    public enum GameMode
    {
        /// <summary>
        /// ステージの初期化
        /// </summary>
        InitStage,
        /// <summary>
        /// ユーザーのターン
        /// </summary>
        UserTurn,
        /// <summary>
        /// キャラクターターン
        /// </summary>
        CharacterTurn,
        /// <summary>
        /// ゴール
        /// </summary>
        Goal,
        /// <summary>
        /// やられた
        /// </summary>
        GameOver
    }
}
