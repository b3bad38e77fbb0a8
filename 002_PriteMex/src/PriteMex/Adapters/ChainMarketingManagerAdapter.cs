/*
 * Renders the rows of a chain marketing services list and picks one of three layouts for each row.
 * An unpaid manager gets a single payment warning. A chain without an assistant gets a reduced row
 * with only the abbreviation and colour. Otherwise the row is a full service row with fee text and
 * a selection checkbox. The selected list holds (id_servico, id_empresa) pairs that restore
 * checkbox state, and changes are reported through CheckboxChecked as the new state plus that same
 * pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using PriteMex.Helpers;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    class ChainMarketingManagerAdapter : BaseAdapter<Servico>
    {
        private Context context;
        private List<Servico> items;
        private List<KeyValuePair<int, int>> selected;
        public Action<bool, int, int> CheckboxChecked; // id_servico, id_empresa
        private bool isManagerNotPaid;
        private List<bool> hasAssistant;
        /// <summary>
        /// These colours are indexed by ordem_rede, as is hasAssistant, so ordem_rede values must
        /// lie in the range 0–3.
        /// </summary>
        private string[] chainColors = new string[] { "#e040fb", "#7c4dff", "#69f0ae", "#ffd740" };

        public ChainMarketingManagerAdapter(
            Context context,
            List<Servico> items,
            List<KeyValuePair<int, int>> selected,
            bool isManagerNotPaid,
            List<bool> hasAssistant)
        {
            this.context = context;
            this.items = items;
            this.selected = selected;
            this.isManagerNotPaid = isManagerNotPaid;
            this.hasAssistant = hasAssistant;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override Servico this[int position]
        {
            get
            {
                return items[position];
            }
        }

        public override int Count
        {
            // An unpaid manager sees exactly one row, the warning at position 0, however many
            // items there are.
            get { return isManagerNotPaid ? 1 : items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view;
            if (convertView == null)
            {
                view = new View(context);
            }
            else
            {
                view = convertView;
            }
            LayoutInflater inflater = LayoutInflater.FromContext(context);
            // ElementAtOrDefault gives null when position is past the end of items. The warning
            // row never reads item, so an empty list still shows the warning.
            var item = items.ElementAtOrDefault(position);

            // Every branch inflates a new view, so the handlers attached below never pile up on a
            // recycled view.
            if (isManagerNotPaid && position == 0)
            {
                view = inflater.Inflate(Resource.Layout.cell_chain_marketing_paid_warning, parent, false);
            }
            else if (item.ordem_rede != null && !hasAssistant[item.ordem_rede.Value])
            {
                // This row is used when the chain has no assistant. It shows only the chain
                // abbreviation and colour, with no fee text and no checkbox.
                view = inflater.Inflate(Resource.Layout.cell_chain_marketing_without_assistant, parent, false);
                LinearLayout brandColorView = view.FindViewById<LinearLayout>(Resource.Id.brandColorView);
                TextView brandAbbreviation = view.FindViewById<TextView>(Resource.Id.brandAbbreviation);

                brandAbbreviation.Text = item.sigla_rede;
                if (item.ordem_rede != null)
                {
                    brandColorView.SetBackgroundColor(Android.Graphics.Color.ParseColor(chainColors[item.ordem_rede.Value]));
                }
            }
            else
            {
                view = inflater.Inflate(Resource.Layout.cell_chain_marketing, parent, false);
                LinearLayout brandColorView = view.FindViewById<LinearLayout>(Resource.Id.brandColorView);
                TextView brandAbbreviation = view.FindViewById<TextView>(Resource.Id.brandAbbreviation);
                TextView serviceName = view.FindViewById<TextView>(Resource.Id.serviceName);
                TextView futureFee = view.FindViewById<TextView>(Resource.Id.futureFee);
                AppCompatCheckBox checkbox = view.FindViewById<AppCompatCheckBox>(Resource.Id.checkbox);

                brandAbbreviation.Text = item.sigla_rede;
                if (item.ordem_rede != null)
                {
                    brandColorView.SetBackgroundColor(Android.Graphics.Color.ParseColor(chainColors[item.ordem_rede.Value]));
                }
                serviceName.Text = item.dservico;
                // The layout's text is a template. {turns} becomes the remaining rounds, for
                // example "2".
                futureFee.Text = futureFee.Text.Replace("{turns}", (item.rodadas_restantes).ToString());
                // With fewer than 3 rounds left, {cost} is filled with vr_sinal formatted as
                // money. From 3 rounds up, the whole phrase "Cash signal: {cost}" is replaced with
                // "Maximum contract", which only takes effect if the template holds that exact
                // text.
                if (item.rodadas_restantes < 3)
                {
                    futureFee.Text = futureFee.Text.Replace("{cost}", MaskHelper.ToMoney((double)item.vr_sinal, 1000, false, "$ "));
                } else
                {
                    futureFee.Text = futureFee.Text.Replace("Cash signal: {cost}", "Maximum contract");
                }

                // The checked state is restored before the handler is attached, so restoring it
                // does not fire CheckboxChecked.
                checkbox.Checked = selected.Any(x => x.Key == item.id_servico && x.Value == item.id_empresa);
                checkbox.CheckedChange += (s, e) =>
                {
                    // id_empresa is unwrapped here, so a service whose checkbox can be toggled
                    // needs a non-null id_empresa.
                    CheckboxChecked(e.IsChecked, item.id_servico, item.id_empresa.Value);
                };
                // This matches the fee branch: with 2 rounds left the checkbox is visible, and
                // with 5 it is hidden.
                checkbox.Visibility = item.rodadas_restantes < 3 ? ViewStates.Visible : ViewStates.Gone;
            }

            return view;
        }
    }
}
