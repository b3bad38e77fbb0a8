/*
 * Shows a list of loan contracts as cards, one per ContratoEmprestimo, each with its contract
 * fields and a pie chart of paid versus unpaid installments. BankLoansContractsAdapter inflates
 * one layout for every row and gives each new BankLoansContractVh the OnCardClick delegate; the
 * holder looks up its views once and reports taps with its adapter position. OnBindViewHolder
 * reads the item at that position from the current list and rewrites every view, so a recycled
 * holder does not keep the previous contract's values. UpdateItems swaps the list, and ItemCount
 * and later binds then read the new one.
 */
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using PriteMex.Helpers;
using PriteMex.Models;
using Google.Android.Material.Card;
using Java.Net;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Data;
using MikePhil.Charting.Highlight;
using MikePhil.Charting.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriteMex.Adapters
{
    #region View Holders
    // TYPE 1
    class BankLoansContractVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public Android.Widget.TextView contractNameText, requesterNameText, termText, feePercentText, creditValueText, feeValueText, contractValueText, installmentText, receivablesGuaranteeText;
        public Android.Widget.TextView paidInstallmentsText, pendingInstallmentsText, pastDueInstallmentsText, totalInstallmentsText;
        public PieChart pieChart;

        /// <summary>
        /// Looks up every child view once per holder so that each bind only assigns values. On a
        /// tap the card plays a dimming alpha animation, and the listener gets Position as it is at
        /// tap time, not the position the holder had when it was created.
        /// </summary>
        public BankLoansContractVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            contractNameText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.contractNameText);
            requesterNameText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.requesterNameText);
            termText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.termText);
            feePercentText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.feePercentText);
            creditValueText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.creditValueText);
            feeValueText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.feeValueText);
            contractValueText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.contractValueText);
            installmentText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.installmentText);
            receivablesGuaranteeText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.receivablesGuaranteeText);
            paidInstallmentsText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.paidInstallmentsText);
            pendingInstallmentsText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.pendingInstallmentsText);
            pastDueInstallmentsText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.pastDueInstallmentsText);
            totalInstallmentsText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.totalInstallmentsText);
            pieChart = ItemView.FindViewById<PieChart>(Resource.Id.pieChart);

            card.Click += (e, i) =>
            {
                this.card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1.0f, 0.8f));
                cardClickListener(Position);
            };
        }
    }
    #endregion

    internal class BankLoansContractsAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Set this before the RecyclerView creates holders. OnCreateViewHolder copies the
        /// delegate's current value into each holder, so a later assignment does not reach holders
        /// that already exist.
        /// </summary>
        public Action<int> OnCardClick;

        protected LayoutInflater inflater;
        Android.Content.Context context;

        private List<ContratoEmprestimo> items;

        public BankLoansContractsAdapter(Android.Content.Context context, List<ContratoEmprestimo> items)
        {
            this.context = context;
            this.items = items;

            inflater = Android.Views.LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Only swaps the list reference. ItemCount and OnBindViewHolder read whichever list is
        /// current when they run.
        /// </summary>
        public void UpdateItems(List<ContratoEmprestimo> items)
        {
            this.items = items;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The type check passes over any other holder type, though OnCreateViewHolder only
            // builds BankLoansContractVh.
            if (holder is BankLoansContractVh)
            {
                BankLoansContractVh vh = (holder as BankLoansContractVh);
                ContratoEmprestimo item = items[position];

                // Pads the id to at least five digits, so id 42 shows as "Contract #00042", while
                // longer ids are shown in full.
                vh.contractNameText.Text = "Contract #" + item.id_contrato.ToString().PadLeft(5, '0');
                vh.requesterNameText.Text = item.dcliente;
                // Uses the singular label only when the count is exactly 1.
                vh.termText.Text = item.qtde_parcelas.ToString() + (item.qtde_parcelas == 1 ? " round" : " rounds");
                vh.feePercentText.Text = item.perc_taxa_parcela.ToString("N2") + "%";
                vh.creditValueText.Text = MaskHelper.ToMoney(item.vr_credito, 10000, false, "$ ");
                vh.feeValueText.Text = MaskHelper.ToMoney(item.vr_total_taxa, 10000, false, "$ ");
                vh.contractValueText.Text = MaskHelper.ToMoney(item.vr_total_contrato, 10000, false, "$ ");
                vh.installmentText.Text = MaskHelper.ToMoney(item.vr_parcela, 10000, false, "$ ");
                // Only a garantia_recebiveis of exactly 1 counts as yes; any other value shows
                // "No" in red.
                vh.receivablesGuaranteeText.Text = item.garantia_recebiveis == 1 ? "Yes" : "No";
                vh.receivablesGuaranteeText.SetTextColor(item.garantia_recebiveis == 1 ? Android.Graphics.Color.Blue : Android.Graphics.Color.Red);

                vh.paidInstallmentsText.Text = "Paid installments: " + item.qtde_parcelas_pagas.ToString();
                vh.pendingInstallmentsText.Text = "Remaining installments: " + item.qtde_parcelas_pendentes.ToString();
                vh.pastDueInstallmentsText.Text = "Overdue installments: " + item.qtde_parcelas_atraso.ToString();
                vh.totalInstallmentsText.Text = "Total installments: " + item.qtde_parcelas.ToString();
                // The overdue count turns red when it is above zero and is set back to the neutral
                // color otherwise, so a recycled holder drops an earlier red.
                vh.pastDueInstallmentsText.SetTextColor(item.qtde_parcelas_atraso > 0 ? Android.Graphics.Color.Red : Android.Graphics.Color.ParseColor("#333333"));

                // Montagem do gráfico
                float remainingPerc = (float)(item.qtde_parcelas_pendentes + item.qtde_parcelas_atraso) / (float)item.qtde_parcelas * 100f;
                // Pending and overdue installments together make up the unpaid share. For example,
                // 12 installments with 3 paid, 7 pending and 2 overdue give remainingPerc =
                // 9/12*100 = 75 and paidPerc = 3/12*100 = 25, and the center shows "25%". If
                // qtde_parcelas is 0, the float division yields NaN or infinity instead of
                // throwing.
                float paidPerc =(float)(item.qtde_parcelas_pagas) / (float)item.qtde_parcelas * 100f;

                // Percent mode sizes each slice by its share of the sum of the entries, so the two
                // values need not add up to exactly 100.
                vh.pieChart.SetUsePercentValues(true);
                vh.pieChart.CenterText = paidPerc.ToString("N0")+"%";
                vh.pieChart.SetCenterTextSize(16);
                vh.pieChart.Description.Enabled = false;
                vh.pieChart.SetDrawEntryLabels(false);
                vh.pieChart.Legend.Enabled = false;

                // Entry order matters: the first color set below goes to the Pending slice and the
                // second to Paid.
                List<PieEntry> values = new List<PieEntry>();
                values.Add(new PieEntry(remainingPerc, "Pending"));
                values.Add(new PieEntry(paidPerc, "Paid"));

                PieDataSet dataSet = new PieDataSet(values, "")
                {
                    SliceSpace = 3f,
                    SelectionShift = 5f
                };

                List<int> colors = new List<int>();
                colors.Add(Android.Graphics.Color.ParseColor("#DDDDDD").ToArgb());
                colors.Add(Android.Graphics.Color.ParseColor("#B700FF").ToArgb());
                dataSet.SetColors(colors.ToArray());
                PieData data = new PieData(dataSet);

                // Slice values and entry labels are hidden, so the center text is the only number
                // on the chart.
                data.SetDrawValues(false);
                vh.pieChart.Data = data;
                // Clears any highlight left on a recycled chart before Invalidate redraws it with
                // the new data.
                vh.pieChart.HighlightValues(null);
                vh.pieChart.Invalidate();
            }
        }

        /// <summary>
        /// Every row uses the same layout whatever the viewType.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = inflater.Inflate(Resource.Layout.Adapter_BankLoansContract, parent, false);

            return new BankLoansContractVh(itemView, OnCardClick);
        }

        /// <summary>
        /// There is a single view type, matching the one holder class.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return 1;
        }

        public override int ItemCount => items.Count;
    }
}
