/*
 * Shows a list of Boost models as RecyclerView rows. Each row is a button whose text is the
 * model's dboost, and its indicator image and background follow is_boost. The view holder sends
 * its button click to an Action<int> from the adapter, which passes the row's layout position to
 * OnClick. OnClick raises ItemClick with that position, so outside code can find the item in
 * mItems by index.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;

using PriteMex.Models;

using Microcharts.Droid;

namespace PriteMex.Adapters
{
    class BoostListAdapter : RecyclerView.Adapter
    {
        protected LayoutInflater mInflater;

        public Context mContext;
        /// <summary>
        /// The adapter keeps this list by reference, and ItemCount and binding read it directly, so
        /// changes to it appear only after the RecyclerView is told to rebind.
        /// </summary>
        public List<Boost> mItems;

        public event EventHandler<int> ItemClick;

        public class BoostListViewHolder : RecyclerView.ViewHolder
        {
            public FrameLayout container { get; set; }
            public Button boostBtn { get; set; }
            public ImageView boostIndicatorImg { get; set; }

            public BoostListViewHolder(View itemView, Action<int> listener) : base(itemView)
            {
                container = itemView.FindViewById<FrameLayout>(Resource.Id.container);
                boostBtn = itemView.FindViewById<Button>(Resource.Id.boostBtn);
                boostIndicatorImg = itemView.FindViewById<ImageView>(Resource.Id.boostIndicatorImg);

                // Subscribed once per holder at creation; the position is read at click time, so a
                // recycled holder reports the row it currently shows.
                boostBtn.Click += (sender, e) =>
                {
                    listener(base.LayoutPosition);
                };
            }
        }

        public BoostListAdapter(Context context, List<Boost> items)
        {
            mContext = context;
            mItems = items;
            mInflater = LayoutInflater.FromContext(context);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = mInflater.Inflate(Resource.Layout.row_boost, parent, false);
            BoostListViewHolder vh = new BoostListAdapter.BoostListViewHolder(itemView, OnClick);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as BoostListViewHolder;
            var model = mItems[position];

            vh.boostBtn.Text = model.dboost;

            // is_boost picks a matching pair: boost_on with button_outlined, or boost_off with
            // button_outlined2. Both drawables are set on every bind because recycled holders keep
            // the previous row's drawables.
            if (model.is_boost)
            {
                vh.boostIndicatorImg.SetImageDrawable(ContextCompat.GetDrawable(mContext, Resource.Drawable.boost_on));
                vh.boostBtn.Background = ContextCompat.GetDrawable(mContext, Resource.Drawable.button_outlined);
            } else
            {
                vh.boostIndicatorImg.SetImageDrawable(ContextCompat.GetDrawable(mContext, Resource.Drawable.boost_off));
                vh.boostBtn.Background = ContextCompat.GetDrawable(mContext, Resource.Drawable.button_outlined2);
            }
        }

        public override int ItemCount
        {
            get { return mItems.Count; }
        }

        public void OnClick(int position)
        {
            // Nothing happens when no handler is subscribed.
            if (ItemClick != null) ItemClick(this, position);
        }
    }
}
