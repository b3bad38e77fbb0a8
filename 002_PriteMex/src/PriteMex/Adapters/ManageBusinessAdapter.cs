/*
 * Feeds a RecyclerView that shows one business's management screen as a list of module cards, one
 * per ModuloEmpresa. GetItemViewType maps each item's cmodulo string to a view-type constant.
 * OnCreateViewHolder inflates the matching layout and holder for that constant. OnBindViewHolder
 * then tests the holder's runtime type and fills it from the item sub-object that belongs to that
 * module. The header holder wires its buttons to the adapter's public Action fields when it is
 * created, while most module holders receive OnCardClick. Any card a bind branch hands back gets
 * its bottom margin set afterwards, with a larger margin at the last position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using PriteMex.Helpers;
using PriteMex.Models;
using Com.Bumptech.Glide;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;

namespace PriteMex.Adapters
{
    /// <summary>
    /// Keeps the list by reference and reads it on every count, type and bind call, so the list
    /// must not change between those calls without the RecyclerView being told.
    /// </summary>
    class ManageBusinessAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// View-type ids returned by GetItemViewType and tested in OnCreateViewHolder. 0 is the
        /// fallback for any cmodulo not listed below, and it yields the plain not-implemented card.
        /// </summary>
        public static readonly int NOT_IMPLEMENTED_VIEW = 0;
        public static readonly int HEADER_VIEW = 1;
        public static readonly int SHOWCASE_VIEW = 2;
        public static readonly int STORAGE_VIEW = 3;
        public static readonly int EMPLOYEES_VIEW = 4;
        public static readonly int SERVICES_VIEW = 5;
        public static readonly int STRUCTURE_VIEW = 6;
        public static readonly int FINANCES_VIEW = 7;
        public static readonly int REALESTATE_OFFERS_VIEW = 8;
        public static readonly int REALESTATE_ASSETS_VIEW = 9;
        public static readonly int BANK_LOANS_VIEW = 10;

        /// <summary>
        /// Callbacks for the header buttons and module cards. The header ones and OnCardClick are
        /// handed to holders when they are created, so they must be assigned before the
        /// RecyclerView first creates holders. Replacing a field later does not reach holders that
        /// already exist. The shown call sites invoke these delegates without a null check.
        /// </summary>
        public Action OnBackBtnClick;
        public Action OnSettingsBtnClick;
        public Action OnAlertsBtnClick;
        public Action OnPaymentsBtnClick;
        public Action OnRealtimeEventsBtnClick;
        /// <summary>
        /// These two are read only when a chain item is tapped, not at bind time, so a later
        /// reassignment does take effect for them.
        /// </summary>
        public Action<Empresa> OnChainBusinessClick;
        public Action<RedeEmpresa> OnManageChainClick;
        public Action<int> OnCardClick;

        /// <summary>
        /// Built once from the constructor's context and reused for every inflate in
        /// OnCreateViewHolder.
        /// </summary>
        protected LayoutInflater inflater;

        private Context context;
        private List<ModuloEmpresa> items;

        public ManageBusinessAdapter(Context context, List<ModuloEmpresa> items)
        {
            this.context = context;
            this.items = items;
            this.inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Only swaps the list reference and raises no change notification itself. The owner has to
        /// notify the adapter for the RecyclerView to redraw.
        /// </summary>
        public void UpdateItems(List<ModuloEmpresa> items)
        {
            this.items = items;
        }

        /// <summary>
        /// The holder type was chosen from this same item's cmodulo, so each branch can assume the
        /// matching sub-object (info, mostruario, estoque and so on) is present on the item. card
        /// collects the branch's CardView so the margin step at the end runs once for every branch
        /// that sets it.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = items[position];
            CardView card = null;

            if (holder is ManageBusinessVh)
            {
                var vh = holder as ManageBusinessVh;

                vh.nameText.Text = item.info.nome_fantasia;
                vh.segmentText.Text = item.info.segmento_ramo;
                // A null overall rating shows N/A. Otherwise the rating is printed with one
                // decimal, e.g. 4.27 becomes 4.3, and the decimal separator follows the current
                // culture.
                vh.ratingText.Text = item.info.avaliacao_geral == null ? "N/A" : ((float)item.info.avaliacao_geral.Value).ToString("N1");
                // The payments area takes space only when config_pagamentos is true; Gone removes
                // it from the layout entirely.
                vh.paymentsLayout.Visibility = item.info.config_pagamentos ? ViewStates.Visible : ViewStates.Gone;

                // The badge shows the exact count up to 99 and caps larger counts, e.g. 150 new
                // alerts reads 99+. A count of zero or less hides the badge.
                if (item.info.qtde_novos_alertas > 0)
                {
                    vh.alertsBadge.Text = item.info.qtde_novos_alertas > 99 ? "99+" : item.info.qtde_novos_alertas.ToString();
                    vh.alertsBadge.Visibility = ViewStates.Visible;
                }
                else
                    vh.alertsBadge.Visibility = ViewStates.Gone;

                // Uses the same 99+ cap and hide-on-zero rule as the alerts badge.
                if (item.info.qtde_novas_atividades > 0)
                {
                    vh.realtimeEventsBadge.Text = item.info.qtde_novas_atividades > 99 ? "99+" : item.info.qtde_novas_atividades.ToString();
                    vh.realtimeEventsBadge.Visibility = ViewStates.Visible;
                }
                else
                    vh.realtimeEventsBadge.Visibility = ViewStates.Gone;


                // The chain strip appears only when rede exists and holds at least two businesses.
                // A fresh child adapter and layout manager are made on every bind, which replaces
                // whatever a recycled holder carried from another position.
                if (item.info.rede != null && item.info.rede.empresas.Count > 1)
                {
                    var chainListAdapter = new BusinessChainListAdapter(context, item.info.rede.empresas, item.info.rede.empresa_ativa_idx);

                    // Positions from the child adapter index the same empresas list it was built
                    // from, so the tapped business is passed out as is.
                    chainListAdapter.OnItemClick += (pos) =>
                    {
                        OnChainBusinessClick(item.info.rede.empresas[pos]);
                    };

                    // The tapped position is ignored here; the whole rede is passed to the
                    // handler.
                    chainListAdapter.OnManageChainClick += (pos) =>
                    {
                        OnManageChainClick(item.info.rede);
                    };


                    vh.chainList.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));
                    vh.chainList.SetAdapter(chainListAdapter);

                    vh.chainLayout.Visibility = ViewStates.Visible;
                }
                else
                    vh.chainLayout.Visibility = ViewStates.Gone;
            }
            else if(holder is ManageBusinessNotImplementedVh)
            {
                var vh = holder as ManageBusinessNotImplementedVh;

                // The not-implemented card shows only the module's name.
                vh.moduleNameText.Text = item.dmodulo;

                card = vh.card;
            }
            else if (holder is ManageBusinessShowcaseVh)
            {
                var vh = holder as ManageBusinessShowcaseVh;

                vh.moduleNameText.Text = item.dmodulo;
                // Counts are shown as current/max, e.g. 12 products out of 50 reads 12/50.
                vh.productCountText.Text = item.mostruario.qtde_produtos.ToString() + "/" + item.mostruario.max_produtos.ToString();

                // A missing average quality shows N/A, as in the header.
                if (item.mostruario.qualidade_media.HasValue)
                {
                    vh.ratingText.Text = ((float)item.mostruario.qualidade_media.Value).ToString("N1");
                }
                else
                {
                    vh.ratingText.Text = "N/A";
                }

                vh.costPriceText.Text = item.mostruario.vr_total_custo.ToMoney(1000.00);
                vh.sellPriceText.Text = item.mostruario.vr_total_venda.ToMoney(1000.00);
                // The margin is printed with two decimals and a percent sign, e.g. 12.5 becomes
                // 12.50%.
                vh.markupText.Text = item.mostruario.margem_lucro.ToString("N2") + "%";
                vh.expectedProfitText.Text = item.mostruario.lucro_esperado.ToMoney(1000.00);

                card = vh.card;
            }
            else if (holder is ManageBusinessStorageVh)
            {
                var vh = holder as ManageBusinessStorageVh;

                vh.moduleNameText.Text = item.dmodulo;
                vh.productCountText.Text = item.estoque.qtde_produtos.ToString() + "/" + item.estoque.max_produtos.ToString();

                if (item.estoque.qualidade_media.HasValue)
                {
                    vh.ratingText.Text = ((float)item.estoque.qualidade_media.Value).ToString("N1");
                }
                else
                {
                    vh.ratingText.Text = "N/A";
                }

                vh.costPriceText.Text = item.estoque.vr_total_custo.ToMoney(9999, false);

                // Measuring with both specs at 0 (unspecified) makes the container report its
                // natural width before the pass's own layout. That width is the 100% base for the
                // five rating bars below.
                vh.graphContainerView.Measure(0, 0);
                var graphWidth = (double)vh.graphContainerView.MeasuredWidth;

                // Each star bar gets a width in proportion to its percentage. For example, a 300
                // px container with perc_one_star 25 gives 300 * 0.25 = 75 px, and the int cast
                // truncates any fraction. A zero or negative percentage hides the bar (Gone) so it
                // takes no room.
                if (item.estoque.perc_one_star > 0)
                {
                    var oneStarWidth = graphWidth * ((double)item.estoque.perc_one_star / 100);

                    // The as cast yields null when the bar's parent is not a LinearLayout, and the
                    // next line would then fail. The layout must therefore keep these bars inside
                    // a LinearLayout.
                    LinearLayout.LayoutParams oneStarLayoutParam = vh.oneStarView.LayoutParameters as LinearLayout.LayoutParams;
                    oneStarLayoutParam.Width = (int)oneStarWidth;
                    oneStarLayoutParam.Weight = 1;

                    vh.oneStarView.LayoutParameters = oneStarLayoutParam;

                    // N0 prints the percentage rounded to no decimals.
                    vh.oneStarText.Text = item.estoque.perc_one_star.ToString("N0") + "%";
                    vh.oneStarView.Visibility = ViewStates.Visible;
                    vh.oneStarView.WeightSum = 1;
                }
                else
                {
                    vh.oneStarView.Visibility = ViewStates.Gone;
                }

                if (item.estoque.perc_two_star > 0)
                {
                    var twoStarWidth = graphWidth * ((double)item.estoque.perc_two_star / 100);

                    LinearLayout.LayoutParams twoStarLayoutParam = vh.twoStarView.LayoutParameters as LinearLayout.LayoutParams;
                    twoStarLayoutParam.Width = (int)twoStarWidth;
                    twoStarLayoutParam.Weight = 1;

                    // The right margin is dropped only when every lower-star bar is hidden, so no
                    // gap is left beside a bar that has no visible neighbour on that side.
                    if (item.estoque.perc_one_star == 0)
                    {
                        twoStarLayoutParam.RightMargin = 0;
                    }

                    vh.twoStarView.LayoutParameters = twoStarLayoutParam;

                    vh.twoStarText.Text = item.estoque.perc_two_star.ToString("N0") + "%";
                    vh.twoStarView.Visibility = ViewStates.Visible;
                    vh.twoStarView.WeightSum = 1;
                }
                else
                {
                    vh.twoStarView.Visibility = ViewStates.Gone;
                }

                if (item.estoque.perc_three_star > 0)
                {
                    var threeStarWidth = graphWidth * ((double)item.estoque.perc_three_star / 100);

                    LinearLayout.LayoutParams threeStarLayoutParam = vh.threeStarView.LayoutParameters as LinearLayout.LayoutParams;
                    threeStarLayoutParam.Width = (int)threeStarWidth;
                    threeStarLayoutParam.Weight = 1;

                    // This is the same rule extended one star: both the one- and two-star bars
                    // must be absent.
                    if (item.estoque.perc_two_star == 0 && item.estoque.perc_one_star == 0)
                    {
                        threeStarLayoutParam.RightMargin = 0;
                    }

                    vh.threeStarView.LayoutParameters = threeStarLayoutParam;

                    vh.threeStarText.Text = item.estoque.perc_three_star.ToString("N0") + "%";
                    vh.threeStarView.Visibility = ViewStates.Visible;
                    vh.threeStarView.WeightSum = 1;
                }
                else
                {
                    vh.threeStarView.Visibility = ViewStates.Gone;
                }

                if (item.estoque.perc_four_star > 0)
                {
                    var fourStarWidth = graphWidth * ((double)item.estoque.perc_four_star / 100);

                    LinearLayout.LayoutParams fourStarLayoutParam = vh.fourStarView.LayoutParameters as LinearLayout.LayoutParams;
                    fourStarLayoutParam.Width = (int)fourStarWidth;
                    fourStarLayoutParam.Weight = 1;

                    if (item.estoque.perc_two_star == 0 && item.estoque.perc_three_star == 0 && item.estoque.perc_one_star == 0)
                    {
                        fourStarLayoutParam.RightMargin = 0;
                    }

                    vh.fourStarView.LayoutParameters = fourStarLayoutParam;

                    vh.fourStarText.Text = item.estoque.perc_four_star.ToString("N0") + "%";
                    vh.fourStarView.Visibility = ViewStates.Visible;
                    vh.fourStarView.WeightSum = 1;
                }
                else
                {
                    vh.fourStarView.Visibility = ViewStates.Gone;
                }

                if (item.estoque.perc_five_star > 0)
                {
                    var fiveStarWidth = graphWidth * ((double)item.estoque.perc_five_star / 100);

                    LinearLayout.LayoutParams fiveStarLayoutParam = vh.fiveStarView.LayoutParameters as LinearLayout.LayoutParams;
                    fiveStarLayoutParam.Width = (int)fiveStarWidth;
                    fiveStarLayoutParam.Weight = 1;

                    // For the top bar, all four lower bars must be zero before its right margin is
                    // cleared.
                    if (item.estoque.perc_two_star == 0 && item.estoque.perc_three_star == 0 && item.estoque.perc_four_star == 0 && item.estoque.perc_one_star == 0)
                    {
                        fiveStarLayoutParam.RightMargin = 0;
                    }

                    vh.fiveStarView.LayoutParameters = fiveStarLayoutParam;

                    vh.fiveStarText.Text = item.estoque.perc_five_star.ToString("N0") + "%";
                    vh.fiveStarView.Visibility = ViewStates.Visible;
                }
                else
                {
                    vh.fiveStarView.Visibility = ViewStates.Gone;
                }

                card = vh.card;
            }
            else if (holder is ManageBusinessEmployeesVh)
            {
                var vh = holder as ManageBusinessEmployeesVh;

                vh.moduleNameText.Text = item.dmodulo;
                vh.employeeCountText.Text = item.funcionarios.qtde_funcionarios.ToString() + "/" + item.funcionarios.max_funcionarios.ToString();

                if (item.funcionarios.qualidade_media.HasValue)
                {
                    vh.ratingText.Text = ((float)item.funcionarios.qualidade_media.Value).ToString("N1");
                }
                else
                {
                    vh.ratingText.Text = "N/A";
                }

                card = vh.card;
            }
            else if(holder is ManageBusinessServicesVh)
            {
                var vh = holder as ManageBusinessServicesVh;

                vh.moduleNameText.Text = item.dmodulo;

                // A new inner adapter is built on every bind, so the click handler below attaches
                // to that fresh instance only.
                var servicesListadapter = new ManageBusinessServicesAdapter(context, item.servicos.tipos_servico);

                vh.servicesList.Adapter = servicesListadapter;
                // A tap on a row is forwarded to the card's own click, so tapping a service
                // behaves like tapping the card itself.
                servicesListadapter.ItemClick += () =>
                {
                    vh.card.PerformClick();
                };

                vh.servicesList.SetDynamicHeight();

                card = vh.card;
            }
            else if (holder is ManageBusinessStructureVh)
            {
                var vh = holder as ManageBusinessStructureVh;

                vh.moduleNameText.Text = item.dmodulo;

                var structuresListAdapter = new ManageBusinessStructuresAdapter(context, item.estruturas.estruturas);

                vh.structuresList.Adapter = structuresListAdapter;
                // As with services, a structure row tap is redirected to the card's click.
                structuresListAdapter.ItemClick += () =>
                {
                    vh.card.PerformClick();
                };

                vh.structuresList.SetDynamicHeight();

                card = vh.card;
            }
            else if (holder is ManageBusinessFinancesVh)
            {
                var vh = holder as ManageBusinessFinancesVh;

                vh.moduleNameText.Text = item.dmodulo;

                // Revenue bars sit at x = 0, 3, 6, … and expense bars at x = 1, 4, 7, …. Each
                // revenue and expense pair therefore stands side by side, with an empty slot at 2,
                // 5, … between pairs. For example, two C entries and two D entries give bars at 0,
                // 1, 3 and 4.
                var revenues = new List<BarEntry>();

                // Only entries whose tipo is exactly C count as revenues here, and only D as
                // expenses below; any other tipo is left out of the chart.
                var revenuesItemsData = item.financeiro.fluxo_caixa.Where(x => x.tipo == "C").ToList();
                var x = 0;

                foreach(var revenue in revenuesItemsData)
                {
                    revenues.Add(new BarEntry(x, (float)revenue.valor));

                    x += 3;
                }

                var expenses = new List<BarEntry>();

                var expensesItemsData = item.financeiro.fluxo_caixa.Where(x => x.tipo == "D").ToList();
                 // Restarting at 1 puts each expense bar one slot to the right of the revenue bar
                 // with the same index. Pairing depends only on order within each filtered list,
                 // so unequal counts leave lone bars at the end.
                 x = 1;

                foreach (var expense in expensesItemsData)
                {
                    expenses.Add(new BarEntry(x, (float)expense.valor));

                    x += 3;
                }

                // The data-set labels are what the legend shows, and per-bar value text is
                // switched off for both sets.
                BarDataSet setRevenues = new BarDataSet(revenues, "Revenues");
                setRevenues.Color = ContextCompat.GetColor(context, Resource.Color.success);
                setRevenues.SetDrawValues(false);

                BarDataSet setExpenses = new BarDataSet(expenses, "Expenses");
                setExpenses.Color = ContextCompat.GetColor(context, Resource.Color.accent);
                setExpenses.SetDrawValues(false);

                BarData dataChart = new BarData();
                dataChart.AddDataSet(setRevenues);
                dataChart.AddDataSet(setExpenses);

                // Only the left axis keeps its labels.
                vh.cashFlowChart.AxisRight.Enabled = false;

                var chartLegend = vh.cashFlowChart.Legend;
                chartLegend.TextSize = 16f;
                chartLegend.StackSpace = 24f;
                chartLegend.XEntrySpace = 24f;

                // Labels are keyed by the revenue bar positions (0, 3, 6, …) and carry each
                // revenue's descricao. Only those positions get a description from this list, and
                // it is handed to CashFlowValueFormmater for the x axis.
                var revenuesDescription = new List<KeyValuePair<int, string>>();
                x = 0;

                foreach (var revenue in revenuesItemsData)
                {
                    revenuesDescription.Add(new KeyValuePair<int, string>(x, revenue.descricao));

                    x += 3;
                }

                var chartXAxis = vh.cashFlowChart.XAxis;
                chartXAxis.SetDrawGridLines(false);
                chartXAxis.ValueFormatter = new CashFlowValueFormmater(revenuesDescription);
                vh.cashFlowChart.Description = null;

                // Data is assigned after the axes and legend are set up. Touch is then disabled,
                // so the chart cannot be panned, zoomed or highlighted.
                vh.cashFlowChart.Data = dataChart;
                vh.cashFlowChart.SetTouchEnabled(false);

                card = vh.card;
            }
            else if (holder is ManageBusinessRealestateOffersVh)
            {
                var vh = holder as ManageBusinessRealestateOffersVh;

                vh.moduleNameText.Text = item.dmodulo;

                // Singular wording is used only for exactly 1, and every other count takes the
                // plural, e.g. 0 auctions, 1 auction, 3 auctions.
                vh.disputingOffersText.Text = item.ofertas_imobiliarias.qtde_disputando.ToString() + (item.ofertas_imobiliarias.qtde_disputando == 1 ? " auction" : " auctions");
                vh.captationOffersText.Text = item.ofertas_imobiliarias.qtde_captacao.ToString() + (item.ofertas_imobiliarias.qtde_captacao == 1 ? " offer" : " offers");
                vh.brokingOffersText.Text = item.ofertas_imobiliarias.qtde_corretagem.ToString() + (item.ofertas_imobiliarias.qtde_corretagem == 1 ? " offer" : " offers");
                vh.buyOffersText.Text = item.ofertas_imobiliarias.qtde_compra.ToString() + (item.ofertas_imobiliarias.qtde_compra == 1 ? " offer" : " offers");
                vh.sellOffersText.Text = item.ofertas_imobiliarias.qtde_venda.ToString() + (item.ofertas_imobiliarias.qtde_venda == 1 ? " offer" : " offers");

                card = vh.card;
            }
            else if (holder is ManageBusinessRealestateAssetsVh)
            {
                var vh = holder as ManageBusinessRealestateAssetsVh;

                vh.moduleNameText.Text = item.dmodulo;
                // The property count follows the same rule, where only 1 reads property.
                vh.buildingText.Text = item.ativos_imobiliarios.qtde_imoveis.ToString() + (item.ativos_imobiliarios.qtde_imoveis == 1 ? " property" : " properties");
                vh.patrimonyText.Text = item.ativos_imobiliarios.vr_patrimonio.ToMoney(100000.00, false);

                card = vh.card;
            }
            else if (holder is ManageBusinessBankLoansVh)
            {
                var vh = holder as ManageBusinessBankLoansVh;

                vh.moduleNameText.Text = item.dmodulo;
                // Each count below uses the same exactly-one singular rule.
                vh.creditLinesText.Text = item.bank_emprestimos.qtde_linhas_credito.ToString() + (item.bank_emprestimos.qtde_linhas_credito == 1 ? " line" : " lines");
                vh.proposalsText.Text = item.bank_emprestimos.qtde_propostas.ToString() + (item.bank_emprestimos.qtde_propostas == 1 ? " proposal" : " proposals");
                vh.contractsText.Text = item.bank_emprestimos.qtde_contratos.ToString() + (item.bank_emprestimos.qtde_contratos == 1 ? " contract" : " contracts");
                vh.totalCreditsText.Text = item.bank_emprestimos.vr_total_credito.ToMoney(100000.00, false);
                vh.totalContractsText.Text = item.bank_emprestimos.vr_total_contrato.ToMoney(100000.00, false);
                vh.markupText.Text = item.bank_emprestimos.margem_lucro.ToString("N2") + "%";
                vh.totalProfitText.Text = item.bank_emprestimos.lucro_esperado.ToMoney(100000.00, false);
            }

            // The last position gets a bottom margin of 250 and every other card 39, both in
            // pixels as LayoutParams margins are. The hard cast throws InvalidCastException if the
            // card's parent is not a LinearLayout. Reassigning LayoutParameters requests a new
            // layout, which makes the change show.
            if(card != null)
            {
                var layoutParam = (LinearLayout.LayoutParams)card.LayoutParameters;
                layoutParam.BottomMargin = position == items.Count - 1 ? 250 : 39;
                card.LayoutParameters = layoutParam;
            }
        }

        /// <summary>
        /// Inflates with attachToRoot false because the RecyclerView attaches item views itself.
        /// The header holder receives the five header callbacks as they stand at this moment.
        /// Module holders receive OnCardClick. Any other view type, including NOT_IMPLEMENTED_VIEW,
        /// gets the not-implemented card with no click callback.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if(viewType == HEADER_VIEW)
            {
                return new ManageBusinessVh(inflater.Inflate(Resource.Layout.businessmanage_item_header, parent, false), OnBackBtnClick, OnSettingsBtnClick, OnAlertsBtnClick, OnPaymentsBtnClick, OnRealtimeEventsBtnClick);
            }
            else if(viewType == SHOWCASE_VIEW)
            {
                return new ManageBusinessShowcaseVh(inflater.Inflate(Resource.Layout.businessmanage_item_showcase, parent, false), OnCardClick);
            }
            else if(viewType == STORAGE_VIEW)
            {
                return new ManageBusinessStorageVh(inflater.Inflate(Resource.Layout.businessmanage_item_storage, parent, false), OnCardClick);
            }
            else if(viewType == EMPLOYEES_VIEW)
            {
                return new ManageBusinessEmployeesVh(inflater.Inflate(Resource.Layout.businessmanage_item_employees, parent, false), OnCardClick);
            }
            else if (viewType == SERVICES_VIEW)
            {
                return new ManageBusinessServicesVh(inflater.Inflate(Resource.Layout.businessmanage_item_services, parent, false), OnCardClick);
            }
            else if (viewType == STRUCTURE_VIEW)
            {
                return new ManageBusinessStructureVh(inflater.Inflate(Resource.Layout.businessmanage_item_structure, parent, false), OnCardClick);
            }
            else if (viewType == FINANCES_VIEW)
            {
                return new ManageBusinessFinancesVh(inflater.Inflate(Resource.Layout.businessmanage_item_finances, parent, false), OnCardClick);
            }
            else if (viewType == REALESTATE_OFFERS_VIEW)
            {
                return new ManageBusinessRealestateOffersVh(inflater.Inflate(Resource.Layout.businessmanage_item_realestate_offers, parent, false), OnCardClick);
            }
            else if (viewType == REALESTATE_ASSETS_VIEW)
            {
                return new ManageBusinessRealestateAssetsVh(inflater.Inflate(Resource.Layout.businessmanage_item_realestate_assets, parent, false), OnCardClick);
            }
            else if (viewType == BANK_LOANS_VIEW)
            {
                return new ManageBusinessBankLoansVh(inflater.Inflate(Resource.Layout.businessmanage_item_bank_loans, parent, false), OnCardClick);
            }
            else 
                return new ManageBusinessNotImplementedVh(inflater.Inflate(Resource.Layout.businessmanage_item_not_implemented, parent, false));
            
        }

        /// <summary>
        /// Compares cmodulo by exact, case-sensitive string equality. A null or unlisted value
        /// falls through to NOT_IMPLEMENTED_VIEW, and the same item is later bound as the
        /// not-implemented card.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            var item = items[position];

            if (item.cmodulo == "info")
                return HEADER_VIEW;
            else if (item.cmodulo == "mostruario")
                return SHOWCASE_VIEW;
            else if (item.cmodulo == "estoque")
                return STORAGE_VIEW;
            else if (item.cmodulo == "funcionarios")
                return EMPLOYEES_VIEW;
            else if (item.cmodulo == "servicos")
                return SERVICES_VIEW;
            else if (item.cmodulo == "estrutura")
                return STRUCTURE_VIEW;
            else if (item.cmodulo == "financeiro")
                return FINANCES_VIEW;
            else if (item.cmodulo == "ofertas_imobiliarias")
                return REALESTATE_OFFERS_VIEW;
            else if (item.cmodulo == "ativos_imobiliarios")
                return REALESTATE_ASSETS_VIEW;
            else if (item.cmodulo == "bank_emprestimos")
                return BANK_LOANS_VIEW;
            else
                return NOT_IMPLEMENTED_VIEW;
        }

        /// <summary>
        /// Reads the current list on every call, so it follows UpdateItems at once.
        /// </summary>
        public override int ItemCount => items.Count;
    }


    /// <summary>
    /// Holds the header row's views, which are looked up once when the holder is created and reused
    /// across binds.
    /// </summary>
    class ManageBusinessVh : RecyclerView.ViewHolder
    {
        public ImageView backBtn { get; set; }
        public ImageView settingsBtn { get; set; }
        public TextView nameText { get; set; }
        public TextView segmentText { get; set; }
        public TextView ratingText { get; set; }
        public CardView alertsCard { get; set; }
        public CardView paymentsCard { get; set; }
        public FrameLayout paymentsLayout { get; set; }
        public CardView realtimeEventsCard { get; set; }
        public TextView alertsBadge { get; set; }
        public TextView realtimeEventsBadge { get; set; }
        public TextView badge { get; set; }
        public LinearLayout chainLayout { get; set; }
        public RecyclerView chainList { get; set; }

        /// <summary>
        /// The listener delegates are captured here. Each click handler starts a short fade from
        /// full to 80% opacity and then calls its listener. FindViewById returns null when the
        /// inflated layout lacks an id, and attaching a handler below would then fail for that
        /// view.
        /// </summary>
        public ManageBusinessVh(View itemView, Action backBtnClickListener, Action settingsBtnClickListener, Action alertsBtnClickListener, Action paymentsBtnClickListener, Action realtimeEventsBtnClickListener) : base(itemView)
        {
            backBtn = itemView.FindViewById<ImageView>(Resource.Id.backBtn);
            settingsBtn = itemView.FindViewById<ImageView>(Resource.Id.settingsBtn);
            nameText = itemView.FindViewById<TextView>(Resource.Id.nameText);
            segmentText = itemView.FindViewById<TextView>(Resource.Id.segmentText);
            ratingText = itemView.FindViewById<TextView>(Resource.Id.ratingText);
            alertsCard = itemView.FindViewById<CardView>(Resource.Id.alertsCard);
            paymentsCard = itemView.FindViewById<CardView>(Resource.Id.paymentsCard);
            paymentsLayout = itemView.FindViewById<FrameLayout>(Resource.Id.paymentsLayout);
            realtimeEventsCard = itemView.FindViewById<CardView>(Resource.Id.realtimeEventsCard);
            alertsBadge = itemView.FindViewById<TextView>(Resource.Id.alertsBadge);
            realtimeEventsBadge = itemView.FindViewById<TextView>(Resource.Id.realtimeEventsBadge);
            badge = itemView.FindViewById<TextView>(Resource.Id.badge);
            chainLayout = itemView.FindViewById<LinearLayout>(Resource.Id.chainLayout);
            chainList = itemView.FindViewById<RecyclerView>(Resource.Id.chainList);

            

            backBtn.Click += (e, i) =>
            {
                backBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                backBtnClickListener();
            };

            settingsBtn.Click += (e, i) =>
            {
                settingsBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                settingsBtnClickListener();
            };

            alertsCard.Click += (e, i) =>
            {
                alertsCard.StartAnimation(new AlphaAnimation(1f, 0.8f));
                alertsBtnClickListener();
            };

            paymentsCard.Click += (e, i) =>
            {
                paymentsCard.StartAnimation(new AlphaAnimation(1f, 0.8f));
                paymentsBtnClickListener();
            };

            realtimeEventsCard.Click += (e, i) =>
            {
                realtimeEventsCard.StartAnimation(new AlphaAnimation(1f, 0.8f));
                realtimeEventsBtnClickListener();
            };
        }
    }
}
