/*
 * Lists marketing services in a list view with the service name, turns remaining and either the
 * cash-signal cost or a "Maximum contract" note. The layout's cost text is a template whose
 * placeholders are filled per row. Only services with fewer than three turns left show a checkbox,
 * which starts checked and reports changes with the service id through CheckboxChecked.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using PriteMex.Helpers;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    class MarketingAssistantAdapter : BaseAdapter<Servico>
    {
        Context context;
        List<Servico> items;

        public Action<bool, int> CheckboxChecked;

        public MarketingAssistantAdapter(Context context, List<Servico> items) : base()
        {
            this.context = context;
            this.items = items;
        }

        public override Servico this[int position]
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
            if (convertView == null)
                convertView = new View(context);

            var inflater = LayoutInflater.FromContext(context);
            var item = items[position];
            var view = inflater.Inflate(Resource.Layout.marketing_assistant_row, parent, false);
            var numberLayout = view.FindViewById<LinearLayout>(Resource.Id.marketingAssistantNumberLayoutRow);
            var textService = view.FindViewById<TextView>(Resource.Id.marketingAssistantTextServiceRow);
            var textCost = view.FindViewById<TextView>(Resource.Id.marketingAssistantTextCostRow);
            var checkbox = view.FindViewById<AppCompatCheckBox>(Resource.Id.marketingAssistantCheckBoxRow);

            textService.Text = item.dservico;
            // The text starts from the template in the freshly inflated layout, so each row
            // replaces the placeholders exactly once.
            textCost.Text = textCost.Text.Replace("{turns}", item.rodadas_restantes.ToString());
            // Below three turns the signal is shown as money, which requires vr_sinal to have a
            // value. From three turns up, the whole "Cash signal: {cost}" phrase is replaced
            // instead. For example, 2 turns show the signal and 3 show "Maximum contract".
            if (item.rodadas_restantes < 3)
                textCost.Text = textCost.Text.Replace("{cost}", MaskHelper.ToMoney((double)item.vr_sinal.Value, 1000d, false, "$ "));
            else
                textCost.Text = textCost.Text.Replace("Cash signal: {cost}", "Maximum contract");

            // The initial check is set before the handler is attached, so it does not raise
            // CheckboxChecked.
            checkbox.Checked = item.rodadas_restantes < 3;

            checkbox.CheckedChange += (s, e) =>
            {
                // item is captured per row, so the reported id is the one for the row tapped.
                CheckboxChecked.Invoke(e.IsChecked, item.id_servico);
            };

            // The checkbox is visible only under the same three-turn rule that set it checked, so
            // every visible box starts checked.
            checkbox.Visibility = item.rodadas_restantes < 3 ? ViewStates.Visible : ViewStates.Gone;

            return view;
        }
    }
}
