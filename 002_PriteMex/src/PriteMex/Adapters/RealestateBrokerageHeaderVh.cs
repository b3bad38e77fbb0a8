/*
 * Holds the brokerage list's header row, which contains only a filter strip; the adapter sets its
 * layout manager and adapter on every bind.
 */
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using PriteMex.Models;
using PriteMex.Helpers;
using AndroidX.CardView.Widget;

namespace PriteMex.Adapters
{
    class RealestateBrokerageHeaderVh : RecyclerView.ViewHolder
    {
        public RecyclerView filterList;

        public RealestateBrokerageHeaderVh(View itemView) : base(itemView)
        {
            filterList = ItemView.FindViewById<RecyclerView>(Resource.Id.filterList);
        }
    }
}
