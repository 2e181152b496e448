/*
 * Defines enemy characters. EnemyData is a value struct that carries a position, a facing and an
 * enemy ID. CEnemy is a CCharacter that also keeps that ID and can be built from explicit objects
 * or from an EnemyData.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MaWorld_csver
{
    public struct EnemyData{
        public int Position;
        public Direction Direction;
        public int EnemyID;
        public EnemyData(int position,Direction direction,int enemyID)
        {
            this.Position=position;
            this.Direction=direction;
            this.EnemyID = enemyID;
        }
    }

    public class CEnemy : CCharacter
    {
        public int EnemyID { get; set; }
        public CEnemy(CPosition PosInitial, CDirection DireInitial, CCharacterImage Image, int EnemyID)
            : base(PosInitial, DireInitial, Image)
        {
            this.EnemyID = EnemyID;
        }
        /// <summary>
        /// Wraps data.Position and data.Direction in CPosition and CDirection for the base
        /// constructor, then copies the ID.
        /// </summary>
        public CEnemy(EnemyData data, CCharacterImage Image)
            : base(new CPosition(data.Position), new CDirection(data.Direction), Image)
        {
            EnemyID = data.EnemyID;
        }
    }
}
