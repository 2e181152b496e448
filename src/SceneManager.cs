/*
 * Keeps named scenes in a dictionary and forwards work to them. LoadContent and UnloadContent go
 * to every registered scene, while Update and Draw go only to the scene named by CurrentState and
 * do nothing if that name is not registered. Switching scenes is just a matter of assigning
 * CurrentState.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
/// <summary>
/// シーンを管理するクラス
/// </summary>

namespace MaWorld_csver
{
    public class SceneManager
    {
        private Dictionary<string, GameScene> scenes;
        private string current_state;

        public SceneManager()
        {
            scenes = new Dictionary<string, GameScene>();
        }

        // 現在のシーンの切り替え
        public string CurrentState
        {
            get { return current_state; }
            set { current_state = value; }
        }

        // 現在アクティブなシーンを返します
        public GameScene currentScene
        {
            // Unlike Update and Draw, this throws KeyNotFoundException when CurrentState names no
            // registered scene.
            get { return scenes[current_state]; }
        }

        public void AddScene(GameScene addScene, string sceneName)
        {
            // Adding a name that is already registered throws ArgumentException.
            scenes.Add(sceneName, addScene);
        }

        /// <summary>
        /// シーンを削除します。シーンの削除に成功した場合はTrueが、失敗した場合はFalseを返します。
        /// </summary>
        public bool RemoveScene(string removeScene)
        {
            return scenes.Remove(removeScene);
        }

        public void LoadContent()
        {
            foreach (GameScene a in scenes.Values)
            {
                a.LoadContent();
            }
        }

        public void UnloadContent()
        {
            foreach (GameScene a in scenes.Values)
            {
                a.unLoadContent();
            } 
        }

        public void Update(GameTime gameTime)
        {
            // CurrentState must be set first, because ContainsKey throws ArgumentNullException for
            // a null key.
            if (scenes.ContainsKey(current_state))
            {
                scenes[current_state].Update(gameTime);
            }
        }

        public void Draw()
        {
            if (scenes.ContainsKey(current_state))
            {
                scenes[current_state].Draw();
            }
        }
    }
}
