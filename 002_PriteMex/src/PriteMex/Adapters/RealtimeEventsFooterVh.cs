/*
 * Holds the footer row's history button, looked up once from the inflated view so the adapter can
 * hide it on bind.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace PriteMex.Adapters
{
    class RealtimeEventsFooterVh : RecyclerView.ViewHolder
    {
        public Button eventsHistoryBtn { get; set; }

        public RealtimeEventsFooterVh(View itemView) : base(itemView)
        {
            eventsHistoryBtn = itemView.FindViewById<Button>(Resource.Id.events_history_btn);
        }
    }
}
