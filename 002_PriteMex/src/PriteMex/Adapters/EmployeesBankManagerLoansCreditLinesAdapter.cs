/*
 * Lists loan credit lines, showing for each the product name, instalment fee percentage, term
 * range in rounds and credit range, plus its eligibility criteria when present. An empty list
 * still yields one row, which GetItemViewType maps to an empty-state layout. Otherwise every
 * position is a credit-line row that indexes items directly. Each row holder fades its card on
 * click and calls, with its position, the OnCardClick delegate it received at creation.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Helpers;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    class EmployeesBankManagerLoansCreditLinesAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Passed by value into each row holder at creation and called on every card tap, so it has
        /// to be assigned before rows are built.
        /// </summary>
        public Action<int> OnCardClick;

        protected LayoutInflater inflater;

        private Context context;
        private List<LinhaCreditoEmprestimo> items;

        /// <summary>
        /// View type codes: VIEW_EMPTY is used only for position 0 of an empty list, VIEW_ROW for
        /// everything else.
        /// </summary>
        static readonly int VIEW_EMPTY = 0;
        static readonly int VIEW_ROW = 1;

        public EmployeesBankManagerLoansCreditLinesAdapter(Context context, List<LinhaCreditoEmprestimo> items)
        {
            this.context = context;
            this.items = items;
            inflater = LayoutInflater.From(context);
        }

        /// <summary>
        /// Replaces the list reference. The empty or row layout is chosen again on the next rebind.
        /// </summary>
        public void UpdateItems(List<LinhaCreditoEmprestimo> items)
        {
            this.items = items;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is EmployeesBankManagerLoansCreditLinesVh)
            {
                var vh = holder as EmployeesBankManagerLoansCreditLinesVh;

                var item = items[position];

                vh.lineNameText.Text = item.dproduto;
                // Fee shown with two decimals, e.g. 1.5 gives "1.50%".
                vh.feePercentText.Text = item.perc_taxa_parcela.ToString("N2") + "%";
                // Term range, e.g. 6 and 24 give "6 to 24 rounds".
                vh.termText.Text = item.min_qtde_parcelas.ToString() + " to " + item.max_qtde_parcelas.ToString() + " rounds";
                vh.creditValueText.Text = MaskHelper.ToMoney(item.min_vr_credito, 10000, false, "$ ") + " a " + MaskHelper.ToMoney(item.max_vr_credito, 10000, false, "$ ");

                // With criteria, the four requirement rows are filled and shown and the
                // no-requirements text is hidden; without criteria, the reverse. Both branches set
                // all five visibilities because a recycled holder may carry the other state.
                if (item.criterios != null)
                {
                    vh.minScoreText.Text = item.criterios.score_min.ToString();
                    vh.minUptimeText.Text = item.criterios.tempo_atividade_min.ToString() + " Rounds";
                    vh.minRevenueText.Text = MaskHelper.ToMoney(item.criterios.faturamento_min, 10000, false, "$ ");
                    vh.maxContractsText.Text = item.criterios.max_contratos_ativos.ToString();

                    vh.minScoreLayout.Visibility = ViewStates.Visible;
                    vh.minUptimeLayout.Visibility = ViewStates.Visible;
                    vh.minRevenueLayout.Visibility = ViewStates.Visible;
                    vh.maxContractsLayout.Visibility = ViewStates.Visible;

                    vh.noRequirementsText.Visibility = ViewStates.Gone;
                }
                else
                {
                    vh.minScoreLayout.Visibility = ViewStates.Gone;
                    vh.minUptimeLayout.Visibility = ViewStates.Gone;
                    vh.minRevenueLayout.Visibility = ViewStates.Gone;
                    vh.maxContractsLayout.Visibility = ViewStates.Gone;

                    vh.noRequirementsText.Visibility = ViewStates.Visible;
                }
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == VIEW_EMPTY)
            {
                return new EmployeesBankManagerLoansCreditLinesEmptyVh(inflater.Inflate(Resource.Layout.view_bank_loans_credit_lines_empty_row, parent, false));
            }

            return new EmployeesBankManagerLoansCreditLinesVh(inflater.Inflate(Resource.Layout.view_bank_loans_credit_lines_row, parent, false), OnCardClick);
        }

        public override int GetItemViewType(int position)
        {
            // Position 0 of an empty list is the empty row. ItemCount is 1 in that case, so no
            // other position exists.
            return position == 0 && items.Count == 0 ? VIEW_EMPTY : VIEW_ROW;
        }

        /// <summary>
        /// Always show one item if the list of credit lines is empty.
        /// </summary>
        public override int ItemCount => items.Count == 0 ? 1 : items.Count;
    }

    class EmployeesBankManagerLoansCreditLinesEmptyVh : RecyclerView.ViewHolder
    {
        public EmployeesBankManagerLoansCreditLinesEmptyVh(View itemView) : base(itemView)
        {

        }
    }

    class EmployeesBankManagerLoansCreditLinesVh : RecyclerView.ViewHolder
    {
        public CardView card;

        public TextView lineNameText;
        public TextView feePercentText;
        public TextView termText;

        public TextView creditValueText;

        public TextView minScoreText;
        public TextView minUptimeText;
        public TextView minRevenueText;
        public TextView maxContractsText;

        public LinearLayout minScoreLayout;
        public LinearLayout minUptimeLayout;
        public LinearLayout minRevenueLayout;
        public LinearLayout maxContractsLayout;

        public TextView noRequirementsText;

        /// <summary>
        /// Finds the card, the text fields and the four requirement layouts once, so binding only
        /// sets text and visibility. The click fades the card to 0.8 alpha and reports Position,
        /// which maps straight to items because there is no header.
        /// </summary>
        public EmployeesBankManagerLoansCreditLinesVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);

            lineNameText = ItemView.FindViewById<TextView>(Resource.Id.lineNameText);
            termText = ItemView.FindViewById<TextView>(Resource.Id.termText);
            feePercentText = ItemView.FindViewById<TextView>(Resource.Id.feePercentText);

            creditValueText = ItemView.FindViewById<TextView>(Resource.Id.creditValueText);

            minScoreText = ItemView.FindViewById<TextView>(Resource.Id.minScoreText);
            minUptimeText = ItemView.FindViewById<TextView>(Resource.Id.minUptimeText);
            minRevenueText = ItemView.FindViewById<TextView>(Resource.Id.minRevenueText);
            maxContractsText = ItemView.FindViewById<TextView>(Resource.Id.maxContractsText);

            minScoreLayout = ItemView.FindViewById<LinearLayout>(Resource.Id.minScoreLayout);
            minUptimeLayout = ItemView.FindViewById<LinearLayout>(Resource.Id.minUptimeLayout);
            minRevenueLayout = ItemView.FindViewById<LinearLayout>(Resource.Id.minRevenueLayout);
            maxContractsLayout = ItemView.FindViewById<LinearLayout>(Resource.Id.maxContractsLayout);

            noRequirementsText = ItemView.FindViewById<TextView>(Resource.Id.noRequirementsText);

            card.Click += (e, i) =>
            {
                // Animação de clique no botão
                card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));

                cardClickListener(Position);
            };

        }
    }
}
