/*
 * Shows filter choices as a list of buttons and highlights the one that matches the current
 * selection. A button tap goes through the holder's listener to OnClick, which raises ItemClick
 * with the row's position. UpdateSelected changes which filter is highlighted the next time rows
 * are bound.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Content.Res;

using PriteMex.Models;

namespace PriteMex.Adapters
{
    class FilterListAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        protected LayoutInflater mInflater;
        public Android.App.Activity mContext;
        public List<Models.Filtro> mItems;
        /// <summary>
        /// This may be null. When it is, no button is activated.
        /// </summary>
        public Filtro mSelected;

        public FilterListAdapter(Android.App.Activity context, List<Filtro> items, Filtro selected = null)
        {
            mContext = context;
            mItems = items;
            mSelected = selected;
            mInflater = LayoutInflater.FromContext(context);
        }

        public void UpdateSelected(Filtro selected)
        {
            // Only stores the selection. Rows already on screen keep their state until they are
            // bound again, for example after NotifyDataSetChanged.
            this.mSelected = selected;
        }
        

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = mInflater.Inflate(Resource.Layout.filters_row, parent, false);
            return new FilterListViewHolder(itemView, OnClick);
        }

        // Replace the contents of a view (invoked by the layout manager)
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as FilterListViewHolder;
            var item = mItems[position];
            
            vh.btnCategoria.Text = item.dfiltro;

            // A match on either the id or the name is enough, so every filter that shares the
            // selected name is activated.
            vh.btnCategoria.Activated =  mSelected != null && (item.id_filtro == this.mSelected.id_filtro || item.dfiltro == this.mSelected.dfiltro);
        }

        public override int ItemCount
        {
            get { return mItems.Count; }
        }

        public void OnClick(int position)
        {
            // Does nothing when no handler is subscribed.
            ItemClick?.Invoke(this, position);
        }

        public class FilterListViewHolder : RecyclerView.ViewHolder
        {
            public Button btnCategoria { get; set; }
            public LinearLayout container;

            public FilterListViewHolder(View itemView, Action<int> listener) : base(itemView)
            {
                container = itemView.FindViewById<LinearLayout>(Resource.Id.container);
                btnCategoria = itemView.FindViewById<Button>(Resource.Id.btnCategoria);

                // LayoutPosition is read at tap time, so the reported position follows the row if
                // it moves.
                btnCategoria.Click += (object sender, EventArgs e) => listener(base.LayoutPosition);
            }
        }
    }
}
