/*
 * Lists visitor feedback entries, inflating one row per FeedbackVisitaEmpresa that shows the
 * visitor number and the message. The constructor holds the list by reference. Count, the indexer
 * and GetView all read that list, and positions double as item ids.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using PriteMex.Models;
using System.Collections.Generic;

namespace PriteMex.Adapters
{
    internal class RealtimeEventsVisitFeedbackAdapter : BaseAdapter<FeedbackVisitaEmpresa>
    {
        private Context context;
        private List<FeedbackVisitaEmpresa> items;

        public RealtimeEventsVisitFeedbackAdapter(Context context, List<FeedbackVisitaEmpresa> items)
        {
            this.context = context;
            this.items = items;
        }

        public override FeedbackVisitaEmpresa this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            FeedbackVisitaEmpresa item = items[position];
            View view = convertView == null ? new View(context) : convertView;
            // Each call inflates a new row, and that row is the one returned.
            view = LayoutInflater.FromContext(context).Inflate(PriteMex.Resource.Layout.template_realtime_events_visit_feedback, parent, false);

            TextView visitorNumberText = view.FindViewById<TextView>(Resource.Id.visitor_number_text);
            TextView textText = view.FindViewById<TextView>(Resource.Id.feedback_text);

            // For example, num_visitante 7 yields "Visitor 7".
            visitorNumberText.Text = "Visitor " + item.num_visitante;
            textText.Text = item.feedback_msg;

            return view;
        }
    }
}
