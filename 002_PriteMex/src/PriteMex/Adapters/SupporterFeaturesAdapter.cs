/*
 * Shows one card per FuncaoApoio with only its title, using a single view type. Clicking a card
 * plays a brief alpha animation and passes the holder's layout position to OnItemClick. Its value
 * is handed to each holder when the holder is created, so it must be assigned before the list is
 * shown.
 */
using Android.Content;
using Android.Views;
using Android.Views.Animations;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Helpers;
using PriteMex.Models;
using System;
using System.Collections.Generic;

namespace PriteMex.Adapters
{
    class SupporterFeaturesAdapter : RecyclerView.Adapter
    {
        public Action<int> OnItemClick;

        private Context context;
        private List<FuncaoApoio> items;
        protected LayoutInflater inflater;

        public SupporterFeaturesAdapter(Context context, List<FuncaoApoio> items)
        {
            this.context = context;
            this.items = items;
            inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// There is no header row, so positions match list indices one to one.
        /// </summary>
        public override int ItemCount => items.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            SupporterFeatureViewHolder vh = holder as SupporterFeatureViewHolder;
            FuncaoApoio item = items[position];
            vh.featureTitleText.Text = item.dfuncao;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new SupporterFeatureViewHolder(inflater.Inflate(Resource.Layout.adapter_supporter_features, parent, false), OnItemClick);
        }

        /// <summary>
        /// There is a single layout, so every position reports view type 0.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return 0;
        }

        private class SupporterFeatureViewHolder : RecyclerView.ViewHolder
        {
            public CardView card { get; set; }
            public Android.Widget.TextView featureTitleText { get; set; }

            public SupporterFeatureViewHolder(View itemView, Action<int> itemClickListener) : base(itemView)
            {
                card = itemView.FindViewById<CardView>(Resource.Id.cardView);
                featureTitleText = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.featureTitleText);

                // LayoutPosition is read at click time, so while the list is unchanged it is the
                // same index that OnBindViewHolder used for this card.
                card.Click += (s, e) => {
                    card.StartAnimation(new AlphaAnimation(1, 0.8f));
                    itemClickListener(base.LayoutPosition);
                };
            }
        }
    }
}
