/*
 * Holds the header row's round label and the nested boost list, which the adapter gives a new
 * horizontal layout manager and adapter on each bind.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace PriteMex.Adapters
{
    class RealtimeEventsSectionVh : RecyclerView.ViewHolder
    {
        public TextView roundText { get; set; }
        public RecyclerView boostsRv { get; set; }

        public RealtimeEventsSectionVh(View itemView) : base(itemView)
        {
            roundText = itemView.FindViewById<TextView>(Resource.Id.round_text);
            boostsRv = itemView.FindViewById<RecyclerView>(Resource.Id.boosts_rv);
        }
    }
}
