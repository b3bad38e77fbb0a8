/*
 * Shows one round's payable bills with a pay button on each row, optionally preceded by an
 * assistant card when assistenteFinanceiro is true. In that mode row positions shift by one so the
 * card takes position 0. An empty list shows a single placeholder row instead, and the card is
 * then left out. Pay taps pass the row's bill to BtnClick and card taps call CardAssitantClick;
 * FinancesPayableBillsPageAdapter relays both.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Widget;
using Android.Views;
using PriteMex.Models;
using PriteMex.Helpers;

namespace PriteMex.Adapters
{
    class FinancesPayableBillsAdapter : BaseAdapter<ContaAPagar>
    {
        Context context;
        List<ContaAPagar> items;

        public Action<ContaAPagar> BtnClick;

        bool assistenteFinanceiro;
        public Action CardAssitantClick;

        public FinancesPayableBillsAdapter(Context context, List<ContaAPagar> items, bool assistenteFinanceiro)
        {
            this.context = context;
            this.items = items;
            this.assistenteFinanceiro = assistenteFinanceiro;
        }

        /// <summary>
        /// Only swaps the list reference; no change notification is raised here.
        /// </summary>
        public void UpdateItems(List<ContaAPagar> items)
        {
            this.items = items;
        }

        public override ContaAPagar this[int position]
        {
            get { return items[position]; }
        }

        /// <summary>
        /// Three bills with the assistant on give 4 rows; zero bills give 1 row whether the
        /// assistant is on or off.
        /// </summary>
        public override int Count
        {
            get {
                if (items.Count != 0)
                {
                    return items.Count + (assistenteFinanceiro ? 1 : 0);
                }

                return 1;
            }
        }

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

            // The empty check runs first, so with no bills the assistant card is skipped even when
            // it is enabled.
            if (items.Count == 0 && position == 0)
            {
                view = inflater.Inflate(Resource.Layout.no_financial_data, parent, false);
            }else if (assistenteFinanceiro && position == 0)
            {
                ContaAPagar item = items[position];
                view = inflater.Inflate(Resource.Layout.finances_payable_bills_assistant, parent, false);

                AndroidX.CardView.Widget.CardView card = view.FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.card);

                card.Click += delegate
                {
                    card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                    CardAssitantClick();
                };
            }
            else
            {
                // In assistant mode one is subtracted because row 0 holds the card, so position 1
                // shows items[0].
                ContaAPagar item = assistenteFinanceiro ? items[position - 1] : items[position];
                view = inflater.Inflate(Resource.Layout.finances_payable_bills, parent, false);

                LinearLayout rowLayout = view.FindViewById<LinearLayout>(2131362684);
                TextView description = view.FindViewById<TextView>(2131361939);
                TextView value = view.FindViewById<TextView>(2131361938);

                ImageButton payBillBtn = view.FindViewById<ImageButton>(Resource.Id.financePayableBillsPayButton);

                description.Text = item.descricao;
                value.Text = MaskHelper.ToMoney(item.valor, 1000, false, "$ ");

                // The handler captures this row's bill, so a tap passes the bill shown in that
                // row.
                payBillBtn.Click += delegate
                {
                    payBillBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                    BtnClick(item);
                };

                // A null rodada_pagto gets the bordered pay icon; any recorded payment round gets
                // the filled paid icon instead.
                if (item.rodada_pagto == null)
                {
                    payBillBtn.SetBackgroundResource(Resource.Drawable.button_quaternary_with_border);
                    payBillBtn.SetImageResource(Resource.Drawable.ic_pay);
                }
                else
                {
                    payBillBtn.SetBackgroundResource(Resource.Drawable.button_quaternary_with_background);
                    payBillBtn.SetImageResource(Resource.Drawable.ic_paid);
                }
            }

            return view;
        }
    }
}
