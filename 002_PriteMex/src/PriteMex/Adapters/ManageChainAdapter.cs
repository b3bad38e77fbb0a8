/*
 * Drives the chain management screen's RecyclerView and maps each ModuloRede, by its cmodulo, to
 * one of four card types. The header shows chain name, segment, rating, activity badge and action
 * buttons. The employees card shows a count and rating, and the finances card shows a cash-flow
 * bar chart. Any other module gets a placeholder card. The adapter's public actions are handed to
 * view holders when they are created, and holders call them on clicks, passing the row's layout
 * position for module cards. In early-access mode the list is cut to its first row, and the header
 * swaps the realtime events button for early-access info and its button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using PriteMex.Helpers;
using PriteMex.Models;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;
using MikePhil.Charting.Formatter;

namespace PriteMex.Adapters
{
    class ManageChainAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// These are the values GetItemViewType returns and OnCreateViewHolder matches. Any
        /// unrecognised module falls back to NOT_IMPLEMENTED_VIEW (0).
        /// </summary>
        public static readonly int NOT_IMPLEMENTED_VIEW = 0;
        public static readonly int HEADER_VIEW = 1;
        public static readonly int EMPLOYEES_VIEW = 2;
        public static readonly int FINANCES_VIEW = 3;

        /// <summary>
        /// Each action's current value is captured when a holder is created. They must therefore be
        /// assigned before the RecyclerView creates its holders, because later reassignment only
        /// reaches holders created afterwards.
        /// </summary>
        public Action OnBackBtnClick;
        public Action OnSettingsBtnClick;
        public Action OnRealtimeEventsBtnClick;
        public Action OnEarlyAccessBtnClick;
        public Action<int> OnCardClick;

        protected LayoutInflater inflater;
        private Context context;
        private List<ModuloRede> items;
        private bool earlyAccess;

        public ManageChainAdapter(
            Context context,
            List<ModuloRede> items,
            bool earlyAccess)
        {
            this.context = context;
            this.items = items;
            this.earlyAccess = earlyAccess;
            inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// This only replaces the list; the adapter still has to be notified of the change before
        /// rows are rebound.
        /// </summary>
        public void UpdateItems(List<ModuloRede> items)
        {
            this.items = items;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Every case reads item, so position must be a valid index into items.
            var item = items[position];
            switch (holder)
            {
                case ManageChainVh vh:
                    vh.nameText.Text = item.info.drede;
                    vh.segmentText.Text = item.info.segmento_ramo;
                    // The rating is shown with one decimal in the current culture, for example
                    // 4.27 becomes "4.3". A missing rating shows "N/A".
                    vh.ratingText.Text = item.info.avaliacao_geral.HasValue ? ((float)item.info.avaliacao_geral).ToString("N1") : "N/A";
                    if (item.info.qtde_novas_atividades > 0)
                    {
                        // Counts above 99 are capped, for example 150 shows "99+". A count of zero
                        // or less hides the badge.
                        vh.badge.Text = item.info.qtde_novas_atividades > 99 ? "99+" : item.info.qtde_novas_atividades.ToString();
                        vh.badge.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        vh.badge.Visibility = ViewStates.Gone;
                    }

                    // Early access shows the info panel and its button and hides the realtime
                    // events button; otherwise the reverse applies.
                    if (earlyAccess)
                    {
                        vh.earlyAccessInfo.Visibility = ViewStates.Visible;
                        vh.earlyAccessBtn.Visibility = ViewStates.Visible;
                        vh.realtimeEventsBtn.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        vh.earlyAccessInfo.Visibility = ViewStates.Gone;
                        vh.earlyAccessBtn.Visibility = ViewStates.Gone;
                        vh.realtimeEventsBtn.Visibility = ViewStates.Visible;
                    }
                    break;
                // Placeholder cards show only the module name but still get the end-of-list
                // margin.
                case ManageChainNotImplementedVh vh:
                    vh.moduleNameText.Text = item.dmodulo;
                    SetMargin(position, vh.card);
                    break;
                case ManageChainEmployeesVh vh:
                    vh.moduleNameText.Text = item.dmodulo;
                    // The count is shown as current/maximum, for example 3 of 10 employees gives
                    // "3/10".
                    vh.employeeCountText.Text = $"{item.funcionarios.qtde_funcionarios.ToString()}/{item.funcionarios.max_funcionarios.ToString()}";
                    if (item.funcionarios.qualidade_media.HasValue)
                    {
                        vh.ratingText.Text = ((float)item.funcionarios.qualidade_media.Value).ToString("N1");
                    }
                    else
                    {
                        vh.ratingText.Text = "N/A";
                    }
                    SetMargin(position, vh.card);
                    break;
                case ManageChainFinancesVh vh:
                    vh.moduleNameText.Text = item.dmodulo;

                    // Revenues (tipo "C") take x positions 0, 3, 6, … and expenses (tipo "D") take
                    // 1, 4, 7, …. Each revenue/expense pair therefore sits side by side, with an
                    // empty slot at 2, 5, … between groups. Bars are paired by their order within
                    // each filtered list, not by any shared key.
                    List<BarEntry> receitas = new List<BarEntry>();
                    var revenues = item.financeiro.fluxo_caixa.Where(x => x.tipo == "C").ToList();
                    int index = 0;
                    foreach (ExtratoItem revenue in revenues)
                    {
                        receitas.Add(new BarEntry(index, (float)revenue.valor));
                        index += 3;
                    }
                    List<BarEntry> despesas = new List<BarEntry>();
                    var expenses = item.financeiro.fluxo_caixa.Where(x => x.tipo == "D").ToList();
                    index = 1;
                    foreach (ExtratoItem expense in expenses)
                    {
                        despesas.Add(new BarEntry(index, (float)expense.valor));
                        index += 3;
                    }
                    // Bar values are not drawn, and each data set takes its colour from the
                    // revenue or expense colour resource.
                    var revenuesDataSet = new BarDataSet(receitas, "Revenues");
                    revenuesDataSet.Color = ContextCompat.GetColor(context, Resource.Color.icon_payment_revenue);
                    revenuesDataSet.SetDrawValues(false);
                    var expensesDataSet = new BarDataSet(despesas, "Expenses");
                    expensesDataSet.Color = ContextCompat.GetColor(context, Resource.Color.icon_payment_expense);
                    expensesDataSet.SetDrawValues(false);

                    BarData barData = new BarData();
                    barData.AddDataSet(revenuesDataSet);
                    barData.AddDataSet(expensesDataSet);

                    // Only the left axis is kept.
                    vh.cashFlowChart.AxisRight.Enabled = false;
                    Legend legend = vh.cashFlowChart.Legend;
                    legend.TextSize = 16;
                    legend.StackSpace = 24;
                    legend.XEntrySpace = 24;
                    // Labels are keyed at the same positions as the revenue bars (0, 3, 6, …),
                    // each carrying that revenue's descricao, and are handed to
                    // CashFlowValueFormmater for the x axis.
                    List<KeyValuePair<int, string>> labels = new List<KeyValuePair<int, string>>();
                    index = 0;
                    foreach (ExtratoItem revenue in revenues)
                    {
                        labels.Add(new KeyValuePair<int, string>(index, revenue.descricao));
                        index += 3;
                    }

                    XAxis xAxis = vh.cashFlowChart.XAxis;
                    xAxis.SetDrawGridLines(false);
                    xAxis.ValueFormatter = new CashFlowValueFormmater(labels);

                    // Clearing the description removes the chart's description text. With touch
                    // disabled, the chart cannot be dragged or zoomed.
                    vh.cashFlowChart.Description = null;
                    vh.cashFlowChart.Data = barData;
                    vh.cashFlowChart.SetTouchEnabled(false);

                    SetMargin(position, vh.card);
                    break;
            }
        }

        private void SetMargin(int position, CardView card)
        {
            // The cast requires each card layout to place the card inside a LinearLayout.
            LinearLayout.LayoutParams cardLayoutParams = (LinearLayout.LayoutParams)card.LayoutParameters;
            // The last row gets a 250-pixel bottom margin and every other row gets 39, so the
            // final card can scroll clear of the bottom edge.
            cardLayoutParams.BottomMargin = position == items.Count - 1 ? 250 : 39;
            card.LayoutParameters = cardLayoutParams;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Each view type gets its own layout and holder. The header receives the four button
            // actions, the employees and finances cards receive the card action, and the
            // placeholder gets no click handling.
            if (viewType == HEADER_VIEW)
            {
                return new ManageChainVh(inflater.Inflate(Resource.Layout.cell_manage_chain_info, parent, false), OnBackBtnClick, OnSettingsBtnClick, OnRealtimeEventsBtnClick, OnEarlyAccessBtnClick);
            }
            else if (viewType == EMPLOYEES_VIEW)
            {
                return new ManageChainEmployeesVh(inflater.Inflate(Resource.Layout.cell_chain_info_employees, parent, false), OnCardClick);
            }
            else if (viewType == FINANCES_VIEW)
            {
                return new ManageChainFinancesVh(inflater.Inflate(Resource.Layout.cell_chain_info_finances, parent, false), OnCardClick);
            }
            else
            {
                return new ManageChainNotImplementedVh(inflater.Inflate(Resource.Layout.cell_module_under_development, parent, false));
            }
        }

        public override int GetItemViewType(int position)
        {
            var item = items[position];
            // For example, "financeiro" yields FINANCES_VIEW (3), while any name not listed gets
            // the placeholder.
            switch (item.cmodulo)
            {
                case "info":
                    return HEADER_VIEW;
                case "funcionarios":
                    return EMPLOYEES_VIEW;
                case "financeiro":
                    return FINANCES_VIEW;
                default:
                    return NOT_IMPLEMENTED_VIEW;
            }
        }

        public override int ItemCount
        {
            get
            {
                // With early access only position 0 is shown, whatever items contains.
                return earlyAccess ? 1 : items.Count;
            }
        }
    }

    /// <summary>
    /// This header holder finds its views once and wires each button to the action it was given at
    /// creation.
    /// </summary>
    class ManageChainVh : RecyclerView.ViewHolder
    {
        public ImageView backBtn { get; set; }
        public ImageView settingsBtn { get; set; }
        public TextView nameText { get; set; }
        public TextView segmentText { get; set; }
        public TextView ratingText { get; set; }
        public Button realtimeEventsBtn { get; set; }
        public TextView badge { get; set; }
        public LinearLayout earlyAccessInfo { get; set; }
        public Button earlyAccessBtn { get; set; }

        public ManageChainVh(View itemView, Action backBtnClickListener, Action settingsBtnClickListener, Action realtimeEventsBtnClickListener, Action earlyAccessBtnClickListener) : base(itemView)
        {
            backBtn = itemView.FindViewById<ImageView>(Resource.Id.backBtn);
            settingsBtn = itemView.FindViewById<ImageView>(Resource.Id.manageBtn);
            nameText = itemView.FindViewById<TextView>(Resource.Id.nameText);
            segmentText = itemView.FindViewById<TextView>(Resource.Id.segmentText);
            ratingText = itemView.FindViewById<TextView>(Resource.Id.ratingText);
            realtimeEventsBtn = itemView.FindViewById<Button>(Resource.Id.realtimeEventsBtn);
            badge = itemView.FindViewById<TextView>(Resource.Id.badge);
            earlyAccessInfo = itemView.FindViewById<LinearLayout>(Resource.Id.earlyAccessInfo);
            earlyAccessBtn = itemView.FindViewById<Button>(Resource.Id.earlyAccessBtn);

            backBtn.Click += (s, e) =>
            {
                // A brief fade from full to 0.8 opacity gives tap feedback before the action runs.
                backBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                backBtnClickListener();
            };

            settingsBtn.Click += (s, e) =>
            {
                settingsBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                settingsBtnClickListener();
            };

            realtimeEventsBtn.Click += (s, e) =>
            {
                realtimeEventsBtnClickListener();
            };

            earlyAccessBtn.Click += (s, e) =>
            {
                earlyAccessBtnClickListener();
            };
        }
    }

    /// <summary>
    /// This holder is for the employees module; the whole card is the click target.
    /// </summary>
    class ManageChainEmployeesVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView moduleNameText;
        public TextView employeeCountText;
        public TextView ratingText;

        public ManageChainEmployeesVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            moduleNameText = ItemView.FindViewById<TextView>(Resource.Id.moduleNameText);
            employeeCountText = ItemView.FindViewById<TextView>(Resource.Id.employeeCountText);
            ratingText = ItemView.FindViewById<TextView>(Resource.Id.ratingText);

            // The holder reports its current layout position rather than a stored index, so a
            // recycled holder reports the row it shows now.
            card.Click += (s, e) =>
            {
                card.StartAnimation(new AlphaAnimation(1f, 0.8f));
                cardClickListener(LayoutPosition);
            };
        }
    }

    /// <summary>
    /// This holder is for the finances module and holds the card and the cash-flow chart that
    /// OnBindViewHolder fills.
    /// </summary>
    class ManageChainFinancesVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView moduleNameText;
        public MikePhil.Charting.Charts.BarChart cashFlowChart;

        public ManageChainFinancesVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            moduleNameText = ItemView.FindViewById<TextView>(Resource.Id.moduleNameText);
            cashFlowChart = ItemView.FindViewById<MikePhil.Charting.Charts.BarChart>(Resource.Id.cashFlowChart);

            card.Click += (s, e) =>
            {
                card.StartAnimation(new AlphaAnimation(1f, 0.8f));
                cardClickListener(LayoutPosition);
            };
        }
    }

    /// <summary>
    /// This holder is for modules without a dedicated card; it has no click handler.
    /// </summary>
    class ManageChainNotImplementedVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView moduleNameText;

        public ManageChainNotImplementedVh(View itemView) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            moduleNameText = ItemView.FindViewById<TextView>(Resource.Id.moduleNameText);
        }
    }
}
