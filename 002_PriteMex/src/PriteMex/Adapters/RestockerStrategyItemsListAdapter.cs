/*
 * Lists restocker employees with the products assigned to each: one card per FuncaoRepositorItens
 * entry shows the employee's name, quality to one decimal place and how many of three product
 * slots are used. Tapping a card fades it and reports the row position through OnRowClicked.
 * UpdateItems and GetItems let the caller replace the list the rows are bound from and read it
 * back.
 */
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using Bumptech.Glide;
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using PriteMex.Models;
using View = Android.Views.View;
using Android.OS;
using Android.Graphics;
using Android.Content.Res;
using Android.Views.Animations;

namespace PriteMex.Adapters
{
    internal class RestockerFunctionStrategyItemsListAdapter : BaseAdapter<FuncaoRepositorItens>
    {

        Context context;
        List<FuncaoRepositorItens> items;
        /// <summary>
        /// Read when a card is tapped rather than when the row is built, so it may be assigned any
        /// time before the first tap.
        /// </summary>
        public Action<int> OnRowClicked;

        public RestockerFunctionStrategyItemsListAdapter(Context context, List<FuncaoRepositorItens> items)
        {
            this.context = context;
            this.items = items;
        }

        public void UpdateItems(List<FuncaoRepositorItens> items)
        {
            // Does not notify the list view; call NotifyDataSetChanged afterwards.
            this.items = items;
        }

        public List<FuncaoRepositorItens> GetItems()
        {
            // Returns the adapter's own list rather than a copy, so changes the caller makes show
            // on the next GetView.
            return items;
        }

        public override FuncaoRepositorItens this[int position] => items[position];

        public override int Count => items.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view;
            if (convertView == null)
                view = new View(context);
            else
                view = convertView;

            var li = LayoutInflater.FromContext(context);
            var item = items[position];
            // A new row is inflated on every call, so each card carries only the click handler
            // attached below.
            var row = li.Inflate(Resource.Layout.item_row_restocker, parent, false);

            var card = row.FindViewById<CardView>(Resource.Id.card);
            var employeeName = row.FindViewById<TextView>(Resource.Id.employee_name);
            var employeeRating = row.FindViewById<TextView>(Resource.Id.rating);
            var employeeProdCount = row.FindViewById<TextView>(Resource.Id.products_count);

            employeeName.Text = item.repositor.dfuncionario;
            employeeRating.Text = item.repositor.qualidade.ToString("N1");
            // Shows the count against a fixed 3, e.g. two items give "2/3 products"; the adapter
            // does not limit itens to three.
            employeeProdCount.Text = item.itens.Count.ToString()+"/3 products";

            card.Click += (e, i) =>
            {
                card.StartAnimation(new AlphaAnimation(1f, 0.8f));
                // position is captured for this row, so the callback gets the index into items at
                // the time the row was built.
                OnRowClicked(position);
            };

            return row;
        }

    }
}
