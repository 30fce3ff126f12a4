/*
 * Lets the user drag wagon rows in any direction to reorder them. Each move reorders the shared
 * list in place and tells the adapter. It then sends the new order of WagonLoadID values to the
 * web service as one comma-separated string.
 */
using AndroidX.RecyclerView.Widget;
using LMSMobile.Classes;
using LMSShared.Model;
using System.Collections.Generic;
using System.Linq;
namespace LMSMobile
{
    public class CsimpleCallback : ItemTouchHelper.SimpleCallback
    {
        List<RakeWagons> lst = new List<RakeWagons>();
        /// <summary>
        /// Dragging is allowed in all four directions, and the swipe mask of 0 turns swiping off.
        /// The list reference is kept rather than copied, so reorders also change the caller's
        /// list.
        /// </summary>
        public CsimpleCallback(List<RakeWagons> mlist) : base(ItemTouchHelper.Up | ItemTouchHelper.Down | ItemTouchHelper.Start | ItemTouchHelper.End, 0)
        {
            lst = mlist;
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            var sourcePosition = viewHolder.AdapterPosition;
            var targetPosition = target.AdapterPosition;
            

            // Removing before inserting shifts the indexes: moving source 1 to target 3 in
            // [A,B,C,D] gives [A,C,D] and then [A,C,D,B].
            var type = lst[sourcePosition];
            lst.RemoveAt(sourcePosition);
            lst.Insert(targetPosition, type);


            recyclerView.GetAdapter().NotifyItemMoved(sourcePosition, targetPosition);

            WebService.ReorderWagonOrRake(string.Join(",", lst.Select(l => l.WagonLoadID)));

            return false;
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {

        }
    }
}
