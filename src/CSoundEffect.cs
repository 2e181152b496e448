/*
 * Wraps one sound asset with a request flag. Resume only marks a play as pending, and Play does
 * nothing unless one is pending; then it stops any current playback, restarts the sound and clears
 * the flag. As a result, a scene can call Play every frame and hear the sound once per request.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MaWorld_csver
{
    public class CSoundEffect
    {
        SoundEffect se;
        SoundEffectInstance seInstance;

        bool IsResumed = false;

        public CSoundEffect(ContentManager Content,string assetName)
        {
            if (Content==null)
            {
                throw new Exception();
            }
            se = Content.Load<SoundEffect>("SE\\" + assetName);
            seInstance = se.CreateInstance();
        }

        public void Resume()
        {
            IsResumed = true;
        }

        public void Play()
        {
            if (IsResumed)
            {
                while(seInstance.State == SoundState.Playing)
                {
                    seInstance.Stop();
                }
                seInstance.Play();
                IsResumed = false;
            }
        }
    }
}
