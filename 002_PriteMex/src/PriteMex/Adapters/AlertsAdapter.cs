/*
 * Shows a list of alerts in a RecyclerView, with a single placeholder row when the list is empty.
 * For an empty list, ItemCount reports 1 and GetItemViewType returns EMPTY_ROW, so
 * OnCreateViewHolder inflates the empty layout and OnBindViewHolder leaves that holder untouched.
 * Otherwise each position maps straight to items[position]. Each row gets the title, one of three
 * icons chosen from the alert type, the HTML body, the registration time and an unread marker. The
 * list is stored by reference, so callers that change it must notify the adapter.
 */
using System;
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using Android.Content;
using Android.Graphics;
using Android.Provider;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.Core.Content;
using AndroidX.SwipeRefreshLayout.Widget;
using PriteMex.Helpers;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    class AlertsAdapter : RecyclerView.Adapter
    {
        protected LayoutInflater inflater;
        /// <summary>
        /// View type codes that GetItemViewType returns and OnCreateViewHolder checks; only these
        /// two values are produced.
        /// </summary>
        public static readonly int EMPTY_ROW = 0;
        public static readonly int ALERT_ROW = 1;

        Context context;
        List<Alerta> items;

        public AlertsAdapter(Context context, List<Alerta> items)
        {
            this.context = context;
            this.items = items;
            inflater = LayoutInflater.FromContext(context);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The type check skips the placeholder holder, which has no views to fill and no item
            // behind it, since position 0 of an empty list has no alert.
            if (holder is AlertVh)
            {
                var vh = holder as AlertVh;
                var alert = items[position];

                vh.alertTitleText.Text = alert.titulo;

                // Exactly one icon is made visible. Any type other than "warning" or "danger",
                // including null, falls through to the info icon. All three visibilities are set
                // on every bind because recycled holders would otherwise keep a previous row's
                // icon.
                if (alert.tipo == "warning")
                {
                    vh.alertIconInfo.Visibility = ViewStates.Gone;
                    vh.alertIconWarning.Visibility = ViewStates.Visible;
                    vh.alertIconDanger.Visibility = ViewStates.Gone;
                }
                else if (alert.tipo == "danger")
                {
                    vh.alertIconInfo.Visibility = ViewStates.Gone;
                    vh.alertIconWarning.Visibility = ViewStates.Gone;
                    vh.alertIconDanger.Visibility = ViewStates.Visible;
                }
                else
                {
                    vh.alertIconInfo.Visibility = ViewStates.Visible;
                    vh.alertIconWarning.Visibility = ViewStates.Gone;
                    vh.alertIconDanger.Visibility = ViewStates.Gone;
                }

                // API level 24 added the FromHtml overload that takes flags, so older devices use
                // the single-argument form. ModeCompact separates block elements with single line
                // breaks.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 24)
                {
                    vh.alertText.SetText(Html.FromHtml(alert.texto, FromHtmlOptions.ModeCompact), TextView.BufferType.Spannable);
                }
                else
                {
                    vh.alertText.SetText(Html.FromHtml(alert.texto), TextView.BufferType.Spannable);
                }

                // Month/day/two-digit year, then 24-hour hours and minutes, in the current
                // culture's separators.
                vh.registryText.Text = alert.datareg.ToString("MM/dd/yy, HH:mm");

                // Only lido == 0 shows the marker. Any other value hides it, and it is reset on
                // every bind for recycled holders.
                vh.newText.Visibility = alert.lido == 0 ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == EMPTY_ROW)
            {
                return new AlertEmptyVh(inflater.Inflate(Resource.Layout.list_empty_row, parent, false));
            }

            return new AlertVh(inflater.Inflate(Resource.Layout.alert_list_row, parent, false));
        }

        public override int GetItemViewType(int position)
        {
            // An empty list yields one EMPTY_ROW at position 0. With items present, every position
            // is an alert row.
            if (items.Count == 0)
            {
                return EMPTY_ROW;
            }

            return ALERT_ROW;
        }

        /// <summary>
        /// Kept in step with GetItemViewType: zero items still count as one row so the placeholder
        /// can be drawn.
        /// </summary>
        public override int ItemCount { get { return items.Count == 0 ? 1 : items.Count; } }
        public Action<int> OnCardClick;

    }

    class AlertEmptyVh : RecyclerView.ViewHolder
    {
        public AlertEmptyVh(View itemView) : base(itemView)
        {

        }
    }

    /// <summary>
    /// Looks up its views once when the holder is created, so binding only assigns values.
    /// </summary>
    class AlertVh : RecyclerView.ViewHolder
    {
        public AlertVh(View itemView) : base(itemView)
        {
            card = base.ItemView.FindViewById<CardView>(Resource.Id.card);
            alertTitleText = base.ItemView.FindViewById<TextView>(Resource.Id.alert_title_text);
            alertText = base.ItemView.FindViewById<TextView>(Resource.Id.alert_text);
            alertIconInfo = base.ItemView.FindViewById<ImageView>(Resource.Id.alert_icon_info);
            alertIconWarning = base.ItemView.FindViewById<ImageView>(Resource.Id.alert_icon_warning);
            alertIconDanger = base.ItemView.FindViewById<ImageView>(Resource.Id.alert_icon_danger);
            registryText = base.ItemView.FindViewById<TextView>(Resource.Id.registry_text);
            newText = base.ItemView.FindViewById<TextView>(Resource.Id.new_text);
        }

        public CardView card;
        public ImageView alertIconInfo;
        public ImageView alertIconWarning;
        public ImageView alertIconDanger;
        public TextView alertTitleText;
        public TextView alertText;
        public TextView registryText;
        public TextView newText;
    }

}
