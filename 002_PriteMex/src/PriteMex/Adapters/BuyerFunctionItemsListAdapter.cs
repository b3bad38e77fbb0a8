/*
 * Supplies the rows of an Android list view, one per FuncaoCompradorItens entry. Each row shows
 * the buyer's name, the buyer's quality with one decimal, and how many items the entry holds out
 * of 3. The caller creates the adapter with a list, can swap that list with UpdateItems and read
 * it back with GetItems, and assigns OnRowClicked to learn which position was tapped. OnRowClicked
 * is invoked directly, so it must be assigned before any card can be clicked.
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
    class BuyerFunctionItemsListAdapter : BaseAdapter<FuncaoCompradorItens>
    {
        Context context;
        List<FuncaoCompradorItens> items;
        public Action<int> OnRowClicked;

        public BuyerFunctionItemsListAdapter(Context context, List<FuncaoCompradorItens> items)
        {
            this.context = context;
            this.items = items;
                     
        }

        /// <summary>
        /// Only replaces the list reference held here. From then on, Count, the indexer and GetView
        /// read the new list; the adapter does not notify the list view itself.
        /// </summary>
        public void UpdateItems(List<FuncaoCompradorItens> items)
        {
            this.items = items;
        }

        public List<FuncaoCompradorItens> GetItems()
        {
            return this.items;
        }

        public override FuncaoCompradorItens this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override long GetItemId(int position)
        {
            // The id is just the position, so it changes whenever the list order or content
            // changes.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view ;
            
            var inflater = LayoutInflater.FromContext(context);
            FuncaoCompradorItens item = items[position];

            // A new row is inflated on every call, so each card gets exactly one Click handler,
            // bound to this call's position.
            view = inflater.Inflate(Resource.Layout.buyer_function_row, parent, false);
            var card = view.FindViewById<CardView>(Resource.Id.card);
            var nameText = view.FindViewById<TextView>(Resource.Id.nameText);
            var qualityText = view.FindViewById<TextView>(Resource.Id.qualityText);
            var countText = view.FindViewById<TextView>(Resource.Id.countText);
            nameText.Text = item.comprador.dfuncionario;
            // For example, a quality of 4.25 shows as 4.3 under the current culture's number
            // format.
            qualityText.Text = item.comprador.qualidade.ToString("N1");
            // For example, an entry with 2 items shows "2/3 products".
            countText.Text = item.itens.Count.ToString()+"/3 products";

            card.Click += (e, i) =>
            {
                OnRowClicked(position);
            };

            return view;
        }
    }
}
