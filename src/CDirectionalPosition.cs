/*
 * Pairs a grid position with a facing direction. The base constructor receives PosInitial through
 * its implicit int conversion, so the new object holds a copy of the packed value with no link to
 * the original.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MaWorld_csver
{
    public class CDirectionalPosition:CPosition
    {
        CDirection dire;
        public CDirectionalPosition(CPosition PosInitial,Direction DireInitial):base(PosInitial)
        {
            dire = new CDirection(DireInitial);
        }

        public CDirection direction
        {
            get { return dire; }
            set { dire = value; }
        }
    }
}
