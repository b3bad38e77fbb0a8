/*
 * Holds the horizontal filter list shown at position 0 of the sell offers list; the adapter gives
 * it a fresh layout manager and filter adapter on every bind.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace PriteMex.Adapters
{
    class RealestateSellHeaderVh : RecyclerView.ViewHolder
    {
        public RecyclerView filterList;
        public RealestateSellHeaderVh(View itemView) : base(itemView)
        {
            filterList = ItemView.FindViewById<RecyclerView>(Resource.Id.filterList);
        }
    }
}
