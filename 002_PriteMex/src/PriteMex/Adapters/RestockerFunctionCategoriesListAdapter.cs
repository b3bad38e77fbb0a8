/*
 * Supplies Android list view rows for product types, each showing the type's name and how many
 * products it holds. Tapping a row's card fades it to 0.8 opacity and passes the row's position to
 * OnRowClicked, which must be assigned before any tap. The list is set only in the constructor,
 * and GetItems returns that same reference.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Models;
using System;
using System.Collections.Generic;

namespace PriteMex.Adapters
{
    class RestockerFunctionCategoriesListAdapter : BaseAdapter<TipoProduto>
    {
        Context context;
        List<TipoProduto> items;
        public Action<int> OnRowClicked;

        public RestockerFunctionCategoriesListAdapter(Context context, List<TipoProduto> items)
        {
            this.context = context;
            this.items = items;
                     
        }

        public List<TipoProduto> GetItems()
        {
            return this.items;
        }

        public override TipoProduto this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override long GetItemId(int position)
        {
            // The id is just the position, so it shifts if the list changes.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view ;
            if(convertView == null)
            {
                view = new View(context);
            }
            else
            {
                view = convertView;
            }
            
            var inflater = LayoutInflater.FromContext(context);
            TipoProduto item = items[position];

            // A new row is inflated on every call, so each card carries exactly one Click handler,
            // bound to this call's position.
            view = inflater.Inflate(Resource.Layout.restocker_category_row, parent, false);
            var card = view.FindViewById<CardView>(Resource.Id.card);
            var categoryText = view.FindViewById<TextView>(Resource.Id.categoryText);
            var countText = view.FindViewById<TextView>(Resource.Id.countText);
            categoryText.Text = item.dtipo_produto;
            // For example, 1 gives "1 product" and 4 gives "4 products".
            countText.Text = item.produtos.Count.ToString() + (item.produtos.Count == 1 ? " product" : " products");

            // adding fade animation to the item
            card.Click += (e, i) =>
            {
                card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                OnRowClicked(position);
            };

            return view;
        }
    }
}
