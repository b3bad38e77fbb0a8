/*
 * Feeds a ListView of business structures through the older BaseAdapter model. GetView inflates a
 * new row on every call instead of reusing convertView. It then fills name, level, area and
 * capacity, and attaches a click handler that calls ItemClick without any position. Because
 * ItemClick is read when a row is tapped, it must be set before the user can tap a row.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using PriteMex.Helpers;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    class ManageBusinessStructuresAdapter : BaseAdapter<Estrutura>
    {
        Context context;
        List<Estrutura> items;

        public Action ItemClick;

        public ManageBusinessStructuresAdapter(Context context, List<Estrutura> items)
        {
            this.context = context;
            this.items = items;
        }

        public override Estrutura this[int position] { get { return items[position]; } }
        public override int Count { get { return items.Count; } }
        /// <summary>
        /// The row id is simply the position, so ids shift whenever the list changes.
        /// </summary>
        public override long GetItemId(int position) { return position; }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var rowData = items[position];
            View view = LayoutInflater.FromContext(context).Inflate(Resource.Layout.manage_business_structure_row, parent, false);
            TextView destrutura = view.FindViewById<TextView>(Resource.Id.destrutura_text);
            TextView nivel = view.FindViewById<TextView>(Resource.Id.nivel_text);
            TextView area = view.FindViewById<TextView>(Resource.Id.area_text);
            TextView capacidade = view.FindViewById<TextView>(Resource.Id.capacidade_text);
            destrutura.Text = rowData.destrutura;
            nivel.Text = rowData.nivel.ToString();
            // An area of 120 shows as "Area: 120 m²". Capacity is followed by its unit text from
            // dcapacidade.
            area.Text = "Area: " + rowData.area.ToString() + " m²";
            capacidade.Text = "Capacity: " + rowData.capacidade.ToString() + " " + rowData.dcapacidade;

            view.Click += (s, e) =>
            {
                ItemClick();
            };

            return view;
        }

    }
}
