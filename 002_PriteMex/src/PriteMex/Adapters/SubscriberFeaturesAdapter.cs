/*
 * Shows a header followed by one card per FuncaoApoio, each card showing a title and a
 * description. Position 0 is the header, so each feature sits one position after its list index.
 * The header holder binds nothing; OnBindViewHolder fills only the feature holders.
 */
using Android.Content;
using Android.Views;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Helpers;
using PriteMex.Models;
using System;
using System.Collections.Generic;

namespace PriteMex.Adapters
{
    class SubscriberFeaturesAdapter : RecyclerView.Adapter
    {
        public Action<int> OnItemClick;

        public static readonly int HEADER_VIEW = 0;
        public static readonly int FEATURE_VIEW = 1;
        private Context context;
        private List<FuncaoApoio> items;
        protected LayoutInflater inflater;

        public SubscriberFeaturesAdapter(Context context, List<FuncaoApoio> items)
        {
            this.context = context;
            this.items = items;
            inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// One extra slot for the header, so 3 features give 4 rows.
        /// </summary>
        public override int ItemCount => items.Count + 1;

        /// <summary>
        /// The id is the position itself, so an item that moves in the list also changes its id.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The pattern match skips the header holder, which has nothing to bind.
            if (holder is SubscriberFeatureViewHolder vh)
            {
                // Offset by one for the header, so position 1 shows items[0].
                FuncaoApoio item = items[position - 1];
                vh.featureTitleText.Text = item.dfuncao;
                vh.featureDescriptionText.Text = item.descricao;
                var layout = vh.card.LayoutParameters as Android.Widget.LinearLayout.LayoutParams;
                // The last feature sits at position items.Count; with 3 items, position 3 gets a
                // bottom margin of 350 and the others 25. The margin is reset on every bind
                // because holders are recycled.
                layout.BottomMargin = position == items.Count ? 350 : 25;
                vh.card.LayoutParameters = layout;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == HEADER_VIEW)
            {
                return new SubscriberHeaderViewHolder(inflater.Inflate(Resource.Layout.adapter_subscriber_features_header, parent, false));
            }
            return new SubscriberFeatureViewHolder(inflater.Inflate(Resource.Layout.adapter_subscriber_features_feature, parent, false), OnItemClick);
        }

        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                return HEADER_VIEW;
            }
            return FEATURE_VIEW;
        }

        private class SubscriberHeaderViewHolder : RecyclerView.ViewHolder
        {
            public SubscriberHeaderViewHolder(View itemView) : base(itemView) { }
        }

        private class SubscriberFeatureViewHolder : RecyclerView.ViewHolder
        {
            public CardView card { get; set; }
            public Android.Widget.TextView featureTitleText { get; set; }
            public Android.Widget.TextView featureDescriptionText { get; set; }

            public SubscriberFeatureViewHolder(View itemView, Action<int> itemClickListener) : base(itemView)
            {
                card = itemView.FindViewById<CardView>(Resource.Id.cardView);
                featureTitleText = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.featureTitleText);
                featureDescriptionText = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.featureDescriptionText);
            }
        }
    }
}
