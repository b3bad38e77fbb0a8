/*
 * Lists business chains in a RecyclerView, each shown by its abbreviation, followed by one extra
 * trailing row that opens chain management. GetItemViewType marks the last position as the
 * management row. OnCreateViewHolder inflates the matching layout and hands the matching click
 * delegate to the holder. OnBindViewHolder fills only chain rows and highlights the one at
 * activePos through the Activated state. Both click delegates are passed to holders when they are
 * created, so they must be set before the list is first laid out; a later reassignment does not
 * reach existing holders.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using PriteMex.Helpers;
using PriteMex.Models;
using static Android.Views.View;

namespace PriteMex.Adapters
{
    internal class BusinessChainListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Receives the adapter position of a tapped chain row, which is also that chain's index
        /// into items.
        /// </summary>
        public Action<int> OnItemClick;

        public Action<int> OnManageChainClick;

        private Context context;

        private List<Empresa> items;

        protected LayoutInflater inflater;

        /// <summary>
        /// Index of the highlighted chain; a value outside 0..items.Count-1 highlights nothing.
        /// </summary>
        private int activePos;

        private static readonly int CHAIN_BUSINESS = 1;
        private static readonly int MANAGE_CHAIN = 2;


        public BusinessChainListAdapter(Context context, List<Empresa> items, int activePos)
        {
            this.context = context;
            this.items = items;
            this.activePos = activePos;
            this.inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Only stores the index; rows already on screen keep their old highlight until they are
        /// bound again.
        /// </summary>
        public void UpdateActivePos(int activePos)
        {
            this.activePos = activePos;
        }

        /// <summary>
        /// One row per chain plus the management row, so an empty list still shows 1 row; with 3
        /// chains, positions 0-2 are chains and 3 is management.
        /// </summary>
        public override int ItemCount => items.Count + 1;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The management holder has nothing to bind, so only chain holders are filled here.
            if(holder is ChainListViewHolder)
            {
                var _holder = holder as ChainListViewHolder;

                var item = items[position];

                _holder.chainAbreviation.Text = item.sigla_rede;

                _holder.chainAbreviation.Activated = activePos == position;

                _holder.chainBusinessItem.Activated = activePos == position;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if(viewType == MANAGE_CHAIN)
            {
                var rootView = inflater.Inflate(Resource.Layout.chain_business_item_last, parent, false);
                return new ChainListManageViewHolder(rootView, OnManageChainClick);                
            }

            else
            {
                var rootView = inflater.Inflate(Resource.Layout.chain_business_item, parent, false);
                return new ChainListViewHolder(rootView, OnItemClick);
            }            
        }

        public override int GetItemViewType(int position)
        {
            if (position == ItemCount - 1)
                return MANAGE_CHAIN;
            else
                return CHAIN_BUSINESS;
        }

        private class ChainListViewHolder : RecyclerView.ViewHolder
        {
            public LinearLayout chainBusinessItem { get; set; }
            public TextView chainAbreviation { get; set; }

            public ChainListViewHolder(View itemView, Action<int> itemClickListener) : base(itemView)
            {
                chainBusinessItem = itemView.FindViewById<LinearLayout>(Resource.Id.chainBusinessItem);
                chainAbreviation = itemView.FindViewById<TextView>(Resource.Id.chainAbreviation);
                
                chainBusinessItem.Click += (e, i) =>
                {
                    chainBusinessItem.StartAnimation(new AlphaAnimation(1f, .8f));
                    // LayoutPosition is read at click time, so the reported index follows the
                    // row's current place in the list.
                    itemClickListener(LayoutPosition);
                };
            }
        }

        private class ChainListManageViewHolder : RecyclerView.ViewHolder
        {
            public LinearLayout chainBusinessItem { get; set; }

            public ChainListManageViewHolder(View itemView, Action<int> itemClickListener) : base(itemView)
            {
                chainBusinessItem = itemView.FindViewById<LinearLayout>(Resource.Id.chainBusinessItem);

                chainBusinessItem.Click += (e, i) =>
                {
                    chainBusinessItem.StartAnimation(new AlphaAnimation(1f, .8f));
                    itemClickListener(LayoutPosition);
                };
            }
        }
    }
}
