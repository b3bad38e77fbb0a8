/*
 * Lists the sales reports of one round in a RecyclerView. The list is a header showing the round
 * number, then one row per report, then a footer when there is at least one report.
 * GetItemViewType and ItemCount share this layout, and OnBindViewHolder relies on it by reading
 * report position - 1. Each row shows the report's time window and when it was registered, with an
 * elapsed-time hint for the last 24 hours and a marker for unread reports. Tapping a row calls
 * OnEventClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Helpers;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    internal class SalesReportsListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// View type codes returned by GetItemViewType and matched in OnCreateViewHolder.
        /// </summary>
        public static readonly int SECTION_VIEW = 1;
        public static readonly int EVENT_VIEW = 2;
        public static readonly int FOOTER_VIEW = 3;

        protected LayoutInflater inflater;
        private Context context;
        private List<RelatorioVenda> items;
        private int round;

        public SalesReportsListAdapter(Context context, List<RelatorioVenda> items, int round)
        {
            this.context = context;
            this.items = items;
            this.round = round;

            this.inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Replaces the reports only; round is kept, and the RecyclerView must be notified for the
        /// change to show.
        /// </summary>
        public void UpdateItems(List<RelatorioVenda> items)
        {
            this.items = items;
        }

        /// <summary>
        /// Read when each row holder is created, so set it before the list is laid out; it receives
        /// the adapter position, where the report index is position - 1.
        /// </summary>
        public Action<int> OnEventClick;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {            
            if (holder is SalesReportsSectionVh)
            {
                var _holder = holder as SalesReportsSectionVh;

                _holder.roundText.Text = "Round " + round.ToString();
            }
            else if(holder is SalesReportsFooterVh)
            {
                var _holder = holder as SalesReportsFooterVh;

                // The footer's history button is always hidden when bound.
                _holder.eventsHistoryBtn.Visibility = ViewStates.Gone;
            }       
            else
            {
                // Position 0 is the header, so report n sits at position n + 1.
                var _item = this.items[position - 1];

                var _holder = holder as SalesReportsRowVh;

                // Keeps the first five characters of each time, so both strings must be at least
                // five characters long or Substring throws.
                _holder.descriptionText.Text = "Sales Report from " + _item.horario_inicial.Substring(0, 5) 
                                                + " to " + _item.horario_final.Substring(0, 5);

                _holder.timeText.Text = _item.datareg.ToString("HH:mm");

                var timeSpan = DateTime.Now.Subtract(_item.datareg);

                // Reports under an hour old get minutes, and those under a day get hours rounded
                // by N0 (2.6 hours shows "3 hrs ago"). Older ones show only the clock time.
                if (timeSpan.TotalHours < 24)
                {
                    if (timeSpan.TotalHours < 1)
                    {
                        _holder.timeText.Text += " - " + timeSpan.TotalMinutes.ToString("N0") + " min ago";
                    }
                    else
                    {
                        _holder.timeText.Text += " - " + timeSpan.TotalHours.ToString("N0") + " hrs ago";
                    }
                }

                // lido == 0 marks an unread report and shows the new marker; any other value hides
                // it.
                _holder.newText.Visibility = _item.lido == 0 ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder vh;

            if (viewType == SECTION_VIEW)
            {
                var rootView = this.inflater.Inflate(Resource.Layout.sales_report_section, parent, false);
                vh = new SalesReportsSectionVh(rootView);
            }
            else if(viewType == FOOTER_VIEW)
            {
                var rootView = this.inflater.Inflate(Resource.Layout.sales_reports_footer, parent, false);
                vh = new SalesReportsFooterVh(rootView);
            }
            else
            {
                var rootView = this.inflater.Inflate(Resource.Layout.sales_report_row, parent, false);
                vh = new SalesReportsRowVh(rootView, this.OnEventClick);
            }

            return vh;
        }

        /// <summary>
        /// With 3 reports, position 0 is the header, 1-3 are rows and 4 is the footer; with none,
        /// only position 0 exists.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == 0)
                return SECTION_VIEW;

            else if (position == items.Count + 1 && items.Count > 0)
                return FOOTER_VIEW;

            else
                return EVENT_VIEW;
        }

        /// <summary>
        /// Header plus reports plus footer, or just the header (1) when there are no reports.
        /// </summary>
        public override int ItemCount => items.Count > 0 ? items.Count + 2 : 1;
    }

    internal class SalesReportsSectionVh : RecyclerView.ViewHolder
    {
        public TextView roundText { get; set; }

        public SalesReportsSectionVh(View itemView) : base(itemView)
        {
            roundText = itemView.FindViewById<TextView>(Resource.Id.roundText);
        }
    }

    internal class SalesReportsRowVh : RecyclerView.ViewHolder
    {
        public TextView descriptionText { get; set; }
        public TextView timeText { get; set; }
        public TextView newText { get; set; }
        public ImageView arrowRightImg { get; set; }

        public SalesReportsRowVh(View itemView, Action<int> OnRowClickListener) : base(itemView)
        {
            this.descriptionText = itemView.FindViewById<TextView>(Resource.Id.descriptionText);
            this.timeText = itemView.FindViewById<TextView>(Resource.Id.timeText);
            this.newText = itemView.FindViewById<TextView>(Resource.Id.newText);
            this.arrowRightImg = itemView.FindViewById<ImageView>(Resource.Id.arrowRightImg);

            itemView.Click += (e, i) =>
            {
                itemView.StartAnimation(new AlphaAnimation(1f, .8f));
                // LayoutPosition includes the header, so tapping the first report passes 1.
                OnRowClickListener(this.LayoutPosition);
            };
        }
    }

    internal class SalesReportsFooterVh : RecyclerView.ViewHolder
    {
        public Button eventsHistoryBtn { get; set; }

        public SalesReportsFooterVh(View itemView) : base(itemView)
        {
            eventsHistoryBtn = itemView.FindViewById<Button>(Resource.Id.eventsHistoryBtn);            
        }
    }
}
