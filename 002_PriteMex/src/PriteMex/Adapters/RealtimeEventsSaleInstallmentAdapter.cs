/*
 * Lists a sale's installments, inflating one row per ParcelaVendaEmpresa that shows the
 * installment number and amount. The constructor keeps the list by reference, and Count and
 * GetView read it on every call, so changes to it appear once the widget is refreshed. Item ids
 * are the positions.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using PriteMex.Models;
using System.Collections.Generic;

namespace PriteMex.Adapters
{
    internal class RealtimeEventsSaleInstallmentAdapter : BaseAdapter<ParcelaVendaEmpresa>
    {
        private Context context;
        private List<ParcelaVendaEmpresa> items;

        public RealtimeEventsSaleInstallmentAdapter(Context context, List<ParcelaVendaEmpresa> items)
        {
            this.context = context;
            this.items = items;
        }

        public override ParcelaVendaEmpresa this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ParcelaVendaEmpresa item = items[position];
            View view = convertView == null ? new View(context) : convertView;
            // Each call inflates a new row, and that row is the one returned.
            view = LayoutInflater.FromContext(context).Inflate(PriteMex.Resource.Layout.template_realtime_events_sale_installment, parent, false);

            TextView installmentQuantityText = view.FindViewById<TextView>(Resource.Id.installment_quantity_text);
            TextView installmentValueText = view.FindViewById<TextView>(Resource.Id.cost_value_text);

            // For example, num_parcela 3 gives "#3 installment:".
            installmentQuantityText.Text = "#" + item.num_parcela + " installment:";
            // C2 formats currency with two decimals in the current culture, e.g. 150 becomes
            // $150.00 under en-US.
            installmentValueText.Text = item.vr_parcela.ToString("C2");

            return view;
        }
    }
}
