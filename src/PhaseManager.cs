/*
 * Keeps a set of named phases and forwards per-frame work to the one named by CurrentState.
 * LoadContent and UnloadContent reach every registered phase. Update and Draw reach only the
 * current one and do nothing when its name is not registered, such as the initial empty name.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MaWorld_csver
{
    abstract class PhaseManager
    {
        private string currentState;
        public Dictionary<string, Phase> phases { get; protected set; }
        public PhaseManager()
        {
            currentState = "";
            phases = new Dictionary<string, Phase>();
        }
        /// <summary>
        /// 現在のフェーズ名
        /// </summary>
        public string CurrentState
        {
            get { return currentState; }
            set { currentState = value; }
        }
        /// <summary>
        /// 現在のフェーズ
        /// </summary>
        public Phase CurrentPhase
        {
            // Unlike Update and Draw, this indexer throws KeyNotFoundException when CurrentState
            // names no phase.
            get { return phases[currentState]; }
        }

        /// <summary>
        /// Empty by default so subclasses can override it.
        /// </summary>
        public virtual void Initialize()
        {

        }

        public void LoadContent(ContentManager content)
        {
            foreach (Phase p in phases.Values)
            {
                p.LoadContent(content);
            }
        }

        public void UnloadContent()
        {
            foreach (Phase p in phases.Values)
            {
                p.UnloadContent();
            }
        }

        public void Update(GameTime gameTime)
        {
            Phase p;
            if (phases.TryGetValue(currentState, out p))
            {
                p.Update(gameTime);
            }
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Phase p;
            if (phases.TryGetValue(currentState, out p))
            {
                p.Draw(spriteBatch, gameTime);
            }
        }
    }
}
