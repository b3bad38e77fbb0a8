/*
 * Lists a business's service types, each with its name, its contract value per round formatted by
 * MaskHelper.ToMoney, and its contract count. Every row tap calls the same ItemClick action with
 * no argument, so the handler cannot tell which row was tapped.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using PriteMex.Helpers;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    internal class ManageBusinessServicesAdapter : BaseAdapter<TipoServico>
    {
        Context context;
        List<TipoServico> items;
        /// <summary>
        /// Called on any row tap without a null check, so it must be set before the list is shown.
        /// </summary>
        public Action ItemClick;

        public ManageBusinessServicesAdapter(Context context, List<TipoServico> items)
        {
            this.context = context;
            this.items = items;
        }

        public override TipoServico this[int position] => items[position];

        public override int Count => items.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = items[position];

            var view = convertView ?? new View(context);
            view = LayoutInflater.FromContext(context).Inflate(Resource.Layout.new_business_page_service_row, parent, false);

            var serviceNameText = view.FindViewById<TextView>(Resource.Id.serviceNameText);
            var costText = view.FindViewById<TextView>(Resource.Id.costText);
            var contractCountText = view.FindViewById<TextView>(Resource.Id.contractCountText);

            serviceNameText.Text = item.dtipo_servico;
            costText.Text = MaskHelper.ToMoney(item.vr_contratos, 1000) + "/round";
            // Singular only for exactly one: 1 gives "1 contract", while 0 or 2 give "0 contracts"
            // or "2 contracts".
            contractCountText.Text = item.qtde_contratos.ToString() + (item.qtde_contratos == 1 ? " contract" : " contracts");

            view.Click += (s, e) =>
            {
                ItemClick();                          
            };

            return view;
        }
    }
}
