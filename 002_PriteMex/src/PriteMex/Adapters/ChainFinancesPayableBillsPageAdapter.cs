/*
 * Drives the payable-bills screens with two kinds of view. A ViewPager adapter builds one ListView
 * page per ContasAPagar group, titles it with the group's round, and lists that group's bills with
 * ChainFinancesPayableBillsAdapter, passing row events up through PayBtnClick and
 * CardAssistantClick. That bill adapter shows a placeholder for an empty list, an optional
 * assistant card in row 0, and bill rows with a pay button. A separate manager adapter lists bills
 * tagged by chain, colors each by its chain slot, and reports checkbox changes keyed by bill type
 * and chain order.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using PriteMex.Models;
using Java.Lang;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriteMex.Adapters
{
    class ChainFinancesPayableBillsPageAdapter : PagerAdapter
    {
        Activity mContext;
        /// <summary>
        /// One entry per pager page; each entry supplies a round number for the title and the bills
        /// shown on that page.
        /// </summary>
        List<ContasAPagar> mContasAPagar;
        public Action<ContaAPagar> PayBtnClick;
        bool mAssistenteFinanceiro;
        public Action CardAssistantClick;

        public ChainFinancesPayableBillsPageAdapter(Activity context, List<ContasAPagar> contasAPagar, bool assistenteFinanceiro)
        {
            mContext = context;
            mContasAPagar = contasAPagar;
            mAssistenteFinanceiro = assistenteFinanceiro;
        }

        /// <summary>
        /// Only swaps the list reference; the pager is not notified here, so a redraw depends on
        /// the caller notifying it.
        /// </summary>
        public void UpdateItems(List<ContasAPagar> contasAPagar)
        {
            mContasAPagar = contasAPagar;
        }

        public override int Count => mContasAPagar.Count;

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            // Each page is a plain ListView created in code, and the view itself is returned as
            // the page key.
            ListView payableBillsList = new ListView(mContext);

            ChainFinancesPayableBillsAdapter adapter = new ChainFinancesPayableBillsAdapter(mContext, mContasAPagar[position].contas_a_pagar, mAssistenteFinanceiro);
            payableBillsList.Adapter = adapter;
            // The 300 px bottom padding with clipping off lets the last rows scroll up past the
            // bottom edge while the list still draws into the padding area.
            payableBillsList.SetPadding(0, 0, 0, 300);
            payableBillsList.SetClipToPadding(false);
            payableBillsList.VerticalScrollBarEnabled = false;

            // Tags the list with its page index so it can be matched to its page later.
            payableBillsList.Tag = position;

            // Forwards the tapped bill upward; PayBtnClick and CardAssistantClick must be assigned
            // before a row is tapped, since they are invoked directly.
            adapter.BtnClick += delegate (ContaAPagar conta)
            {
                PayBtnClick.Invoke(conta);
            };

            adapter.CardAssitantClick += delegate {
                CardAssistantClick.Invoke();
            };

            (container as ViewPager).AddView(payableBillsList);

            // Returned as the page key, which IsViewFromObject compares by reference against the
            // page view.
            return payableBillsList;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            (container as ViewPager).RemoveView(@object as View);
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            return view == @object;
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            // Example: a group with rodada_vencto 3 is titled "Round 3".
            return new Java.Lang.String("Round " + mContasAPagar[position].rodada_vencto.ToString());
        }
    }

    /// <summary>
    /// Bill rows for one page; when assistenteFinanceiro is set, row 0 is an assistant card and
    /// bill i appears at row i+1.
    /// </summary>
    class ChainFinancesPayableBillsAdapter : BaseAdapter<ContaAPagar>
    {
        Context context;
        List<ContaAPagar> items; 
        public Action<ContaAPagar> BtnClick;
        bool assistenteFinanceiro;
        public Action CardAssitantClick;

        public ChainFinancesPayableBillsAdapter(Context context, List<ContaAPagar> items, bool assistenteFinanceiro)
        {
            this.context = context;
            this.items = items;
            this.assistenteFinanceiro = assistenteFinanceiro;
        }

        public void UpdateItems(List<ContaAPagar> items)
        {
            this.items = items;
        }

        public override ContaAPagar this[int position] { get { return items[position]; } }

        /// <summary>
        /// An empty list always yields a single placeholder row, even with the assistant on;
        /// otherwise 3 bills give 4 rows with the assistant and 3 without.
        /// </summary>
        public override int Count => items.Count == 0 ? 1 : items.Count + ((assistenteFinanceiro) ? 1 : 0);

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Every branch inflates a fresh layout, so the recycled convertView is never what gets
        /// returned.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view;

            if (convertView == null)
                view = new View(context);
            else
                view = convertView;

            LayoutInflater inflater = LayoutInflater.FromContext(context);

            // The empty check comes first, which is what keeps the assistant branch from indexing
            // an empty list.
            if (items.Count == 0 && position == 0)
            {
                view = inflater.Inflate(Resource.Layout.item_newgame_financespayablebills_billempty, parent, false);            
            }
            else if (assistenteFinanceiro && position == 0)
            {
                var item = items[position];
                view = inflater.Inflate(Resource.Layout.item_newgame_financespayablebills_bill_assisted, parent, false);

                AndroidX.CardView.Widget.CardView card = view.FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.itemCard);

                card.Click += delegate (object s, System.EventArgs e)
                {
                    card.StartAnimation(new AlphaAnimation(1.0F, 0.8F));
                    CardAssitantClick();
                };
            }
            else
            {
                // Example: with the assistant on, row 1 shows items[0]; with it off, row 1 shows
                // items[1].
                var item = assistenteFinanceiro ? items[position-1] : items[position];
                view = inflater.Inflate(Resource.Layout.item_newgame_financespayablebills_bill, parent, false);

                LinearLayout rootLayout = view.FindViewById<LinearLayout>(Resource.Id.rootLayout);
                TextView contaText = view.FindViewById<TextView>(Resource.Id.contaText);
                TextView valorText = view.FindViewById<TextView>(Resource.Id.valorText);
                ImageButton payBillBtn = view.FindViewById<ImageButton>(Resource.Id.payBillBtn);

                contaText.Text = item.descricao;
                valorText.Text = PriteMex.Helpers.MaskHelper.ToMoney(item.valor);

                payBillBtn.Click += delegate (object s, System.EventArgs e)
                {
                    payBillBtn.StartAnimation(new AlphaAnimation(1.0F, 0.8F));
                    // The handler captures this row's bill, so the tap reports the bill that was
                    // bound here.
                    BtnClick.Invoke(item);
                };

                // A bill with rodada_pagto set gets the check icon on a blue circle, and one
                // without gets the pay icon on a light blue circle.
                if (item.rodada_pagto.HasValue)
                {
                    payBillBtn.SetBackgroundResource(Resource.Drawable.blue_circle_background);
                    payBillBtn.SetImageResource(Resource.Drawable.ic_check);
                }
                else
                {
                    payBillBtn.SetBackgroundResource(Resource.Drawable.light_blue_circle_background);
                    payBillBtn.SetImageResource(Resource.Drawable.ic_pagar);
                }
            }

            return view;
        }

    }

    /// <summary>
    /// Lists bills for the manager view, one per chain entry, with a checkbox that reports
    /// selection changes to CheckboxChecked.
    /// </summary>
    class ChainFinancesPayableManagerAdapter : BaseAdapter<ContaAPagar>
    {
        Context context;
        int pageSelected;
        List<ContaAPagar> items;
        /// <summary>
        /// Selected bills as pairs of page index and an "id_tipo_conta-ordem_rede" key, such as (2,
        /// "5-1"); null means every row starts checked.
        /// </summary>
        List<System.Collections.Generic.KeyValuePair<int, string>> contasSelecionadas;
        public Action<bool, int, string> CheckboxChecked;
        /// <summary>
        /// Indexed by ordem_rede, so chain orders must be 0 to 3; hasAssistant is indexed the same
        /// way and needs an entry for each order that appears.
        /// </summary>
        string[] chainColors = { "#e040fb", "#7c4dff", "#69f0ae", "#ffd740" };
        bool isManagerNotPaid;
        List<bool> hasAssistant;

        public ChainFinancesPayableManagerAdapter(Context context, int pageSelected, List<ContaAPagar> items, List<System.Collections.Generic.KeyValuePair<int, string>> contasSelecionadas, bool isManagerNotPaid, List<bool> hasAssistant)
        {
            this.context = context;
            this.pageSelected = pageSelected;
            this.items = items;
            this.contasSelecionadas = contasSelecionadas;
            this.isManagerNotPaid = isManagerNotPaid;
            this.hasAssistant = hasAssistant;
        }

        public override ContaAPagar this[int position] => items[position];

        /// <summary>
        /// Collapses to a single row when isManagerNotPaid is set or when there are no bills.
        /// </summary>
        public override int Count => (items.Count > 0 && !isManagerNotPaid) ? items.Count : 1;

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

            LayoutInflater inflater = LayoutInflater.FromContext(context);

            // An empty ContaAPagar stands in when there are no bills, so the property reads below
            // have an object to read.
            var item = items.Count > 0 ? items[position] : new ContaAPagar();

            // isManagerNotPaid wins over the empty-list placeholder because it is checked first.
            if (isManagerNotPaid && position == 0)
            {
                view = inflater.Inflate(Resource.Layout.item_newgame_coworkers_unitbills_assistpaymentempty, parent, false);
            }
            else if (items.Count == 0 && position == 0)
            {
                view = inflater.Inflate(Resource.Layout.item_newgame_financespayablebills_billempty, parent, false);
            }
            else if (!item.ordem_rede.HasValue || !hasAssistant[(int)item.ordem_rede])
            {
                view = inflater.Inflate(Resource.Layout.item_newgame_financespayablebills_bill_assistempty, parent, false);

                LinearLayout areaLayout = view.FindViewById<LinearLayout>(Resource.Id.areaLayout);
                TextView assistAreaText = view.FindViewById<TextView>(Resource.Id.assistAreaText);

                assistAreaText.Text = item.sigla_rede;

                if (item.ordem_rede.HasValue)
                    areaLayout.SetBackgroundColor(Color.ParseColor(chainColors[(int)item.ordem_rede]));
            }
            else
            {
                view = inflater.Inflate(Resource.Layout.item_newgame_financespayablebills_bill_assist, parent, false);

                LinearLayout rootLayout = view.FindViewById<LinearLayout>(Resource.Id.rootLayout);
                LinearLayout areaLayout = view.FindViewById<LinearLayout>(Resource.Id.areaLayout);
                TextView assistAreaText = view.FindViewById<TextView>(Resource.Id.assistAreaText);
                TextView contaText = view.FindViewById<TextView>(Resource.Id.contaText);
                TextView valorText = view.FindViewById<TextView>(Resource.Id.valorText);
                AndroidX.AppCompat.Widget.AppCompatCheckBox cb = view.FindViewById<AndroidX.AppCompat.Widget.AppCompatCheckBox>(Resource.Id.checkbox);

                assistAreaText.Text = item.sigla_rede;
                if (item.ordem_rede.HasValue)
                    areaLayout.SetBackgroundColor(Color.ParseColor(chainColors[(int)item.ordem_rede]));
                contaText.Text = item.descricao;
                valorText.Text = PriteMex.Helpers.MaskHelper.ToMoney(item.valor);

                // This handler is attached before Checked is set below, and the reporting handler
                // only after it, so the initial state does not call CheckboxChecked.
                cb.CheckedChange += delegate (object s, CompoundButton.CheckedChangeEventArgs e)
                {
                };

                // Example: with pageSelected 2, id_tipo_conta 5 and ordem_rede 1, the row is
                // checked if the list holds (2, "5-1").
                cb.Checked = (contasSelecionadas == null || contasSelecionadas.Any(x => new KeyValuePair<int, string>(pageSelected, item.id_tipo_conta.ToString() + "-" + item.ordem_rede.ToString()).Equals(x)));
                cb.CheckedChange += delegate (object s, CompoundButton.CheckedChangeEventArgs e)
                {
                    // Reports the new state together with the bill type and the chain order as
                    // text, the same parts used in the selection key.
                    CheckboxChecked(e.IsChecked, item.id_tipo_conta, item.ordem_rede.ToString());
                };
            }

            return view;
        }
    }
}
