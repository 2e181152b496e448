/*
 * Declares an object that is updated against a CMap and can be undone.
 */
namespace MaWorld_csver
{
    interface IDelayedGimic
    {
        void Update(CMap map);
        /// <summary>
        /// gimicが変化してもtrue
        /// </summary>
        bool Undo();
    }
}
