/*
 * Lets the user change the levels of a set of building structures. It shows a price header, one
 * row per Estrutura, and a confirm footer. Positions are shifted by one for the header, so the row
 * at position p shows items[p - 1] and the footer sits at items.Count + 1. Upgrade and downgrade
 * taps report the list index rather than the layout position. The owner then applies the change
 * and calls UpdateItems with new prices and available levels. HasErrors flags any structure whose
 * current use is above its capacity at its current level.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.CardView.Widget;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Android.Widget;

using PriteMex.Models;
using Android.App;

namespace PriteMex.Adapters
{
    class RestructureBuildingListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Type ids for the three kinds of row. Every position except the first and the last is
        /// ROW_VIEW.
        /// </summary>
        static readonly int HEADER_VIEW = 1;
        static readonly int ROW_VIEW = 2;
        static readonly int FOOTER_VIEW = 3;

        /// <summary>
        /// OnCreateViewHolder captures these three callbacks, so they must be set before holders
        /// are created.
        /// </summary>
        public Action<int> OnDowngradeBtnClick;
        public Action<int> OnUpgradeBtnClick;
        public Action OnConfirmBtnClick;

        /// <summary>
        /// True when at least one structure's uso_atual is above its capacity at its current level.
        /// ComputeHasErrors resets it, while binding a row can only set it to true.
        /// </summary>
        public bool HasErrors;

        protected LayoutInflater inflater;
        Context context;
        List<Estrutura> items;
        double vr_base;
        /// <summary>
        /// vr_reestruturacao and niveis_disponiveis stay 0 until the first call to UpdateItems.
        /// </summary>
        double vr_reestruturacao;
        int niveis_disponiveis;

        public RestructureBuildingListAdapter(Context context, List<Estrutura> items, double vr_base)
        {
            this.context = context;
            this.items = items;
            this.vr_base = vr_base;
            inflater = LayoutInflater.FromContext(context);
            // Runs here so HasErrors is correct before any row is bound.
            ComputeHasErrors();
        }

        public void UpdateItems(List<Estrutura> items, double vr_reestruturacao, int niveis_disponiveis)
        {
            this.items = items;
            this.vr_reestruturacao = vr_reestruturacao;
            this.niveis_disponiveis = niveis_disponiveis;
            ComputeHasErrors();
        }

        private void ComputeHasErrors()
        {
            // Starts from false each time, so a new list without overuse clears an earlier error.
            this.HasErrors = false;
            foreach (var item in this.items)
            {
                // Capacity grows by upgrade_capacidade for each level above 1. For example,
                // capacidade 10, upgrade_capacidade 5 and nivel 3 give 10 + 5 * 2 = 20, so
                // uso_atual 21 is an error and 20 is not.
                if (item.uso_atual > item.capacidade + item.upgrade_capacidade * (item.nivel - 1))
                    this.HasErrors = true;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is RestructureBuildingHeaderVh)
            {
                var vh = holder as RestructureBuildingHeaderVh;

                // A base price of 0 shows "Paid". The total shows "Paid" only when both the base
                // price and the restructure price are 0.
                vh.basePriceText.Text = this.vr_base == 0 ? "Paid" : Helpers.MaskHelper.ToMoney(vr_base, 1000);
                vh.restructurePriceText.Text = Helpers.MaskHelper.ToMoney(vr_reestruturacao, 1000);
                vh.finalPriceText.Text = this.vr_base == 0 && this.vr_reestruturacao == 0 ? "Paid" : Helpers.MaskHelper.ToMoney(this.vr_base + this.vr_reestruturacao, 1000);
                vh.availableLevelsText.Text = niveis_disponiveis.ToString();
            }
            else if (holder is RestructureBuildingRowVh)
            {
                // Position 0 is the header, so the row at position 1 shows items[0].
                var item = this.items[position - 1];
                var vh = holder as RestructureBuildingRowVh;

                var max_capacidade = item.capacidade + item.upgrade_capacidade * (item.nivel - 1);

                vh.structureNameText.Text = item.destrutura;
                // The cost is upgrade_custo times niveis_reestruturacao, for example 300 * 2 =
                // 600. A level count of zero or less shows a zero amount.
                vh.structureCostText.Text = item.niveis_reestruturacao > 0 ?
                    Helpers.MaskHelper.ToMoney(item.upgrade_custo * item.niveis_reestruturacao, 99999) :
                    Helpers.MaskHelper.ToMoney(0, 0);
                vh.structureLevelText.Text = item.nivel.ToString();
                // A uso_atual below 0 shows only the maximum, such as "20". Otherwise it shows use
                // over maximum, such as "15/20".
                vh.itemCountText.Text = item.uso_atual > -1 ? 
                    item.uso_atual.ToString() + "/" + max_capacidade.ToString() :
                    max_capacidade.ToString();
                vh.itemNameText.Text = item.dcapacidade;

                vh.itemCountText.SetTextColor(item.uso_atual > max_capacidade ? Color.Red : Color.Black);

                // Upgrading needs at least one available level, and downgrading stops at level 1.
                vh.structureUpgradeBtn.Enabled = this.niveis_disponiveis > 0;
                vh.structureDowngradeBtn.Enabled = item.nivel > 1;

                // Only sets HasErrors to true and never clears it. ComputeHasErrors is where it
                // goes back to false.
                if (item.uso_atual > max_capacidade)
                    this.HasErrors = true;
            }
        }


        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == HEADER_VIEW)
                return new RestructureBuildingHeaderVh(inflater.Inflate(Resource.Layout.restructure_building_levels_header, parent, false));
            if (viewType == FOOTER_VIEW)
                return new RestructureBuildingFooterVh(inflater.Inflate(Resource.Layout.restructure_building_levels_footer, parent, false), OnConfirmBtnClick);
            return new RestructureBuildingRowVh(inflater.Inflate(Resource.Layout.restructure_building_levels_row, parent, false), OnDowngradeBtnClick, OnUpgradeBtnClick);
        }

        /// <summary>
        /// With three structures the count is 5: the header at 0, rows at 1 to 3, and the footer at
        /// 4.
        /// </summary>
        public override int ItemCount => items.Count + 2; // To incremt the header and footer.

        public override int GetItemViewType(int position)
        {
            if (position == 0)
                return HEADER_VIEW;
            else if (position == items.Count + 1)
                return FOOTER_VIEW;
            else
                return ROW_VIEW;
        }
    }

    class RestructureBuildingHeaderVh : RecyclerView.ViewHolder
    {
        public TextView basePriceText { get; set; }
        public TextView restructurePriceText { get; set; }
        public TextView finalPriceText { get; set; }
        public TextView availableLevelsText { get; set; }

        public RestructureBuildingHeaderVh(View itemView) : base(itemView)
        {
            basePriceText = itemView.FindViewById<TextView>(Resource.Id.base_price);
            restructurePriceText = itemView.FindViewById<TextView>(Resource.Id.restructure_price);
            finalPriceText = itemView.FindViewById<TextView>(Resource.Id.final_price);
            availableLevelsText = itemView.FindViewById<TextView>(Resource.Id.available_levels_textView);
        }
    }

    class RestructureBuildingFooterVh : RecyclerView.ViewHolder
    {
        public Button confirmBtn { get; set; }

        public RestructureBuildingFooterVh(View itemView, Action OnConfirmBtnClickListener) : base(itemView)
        {
            confirmBtn = itemView.FindViewById<Button>(Resource.Id.restructure_btn);

            // Fades the button to 0.8 opacity as tap feedback, then runs the confirm callback.
            confirmBtn.Click += (e, i) =>
            {
                confirmBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1, (float)0.8));
                OnConfirmBtnClickListener();
            };
        }
    }

    class RestructureBuildingRowVh : RecyclerView.ViewHolder
    {
        public CardView card { get; set; }
        public TextView structureNameText { get; set; }
        public TextView structureCostText { get; set; }
        public TextView structureLevelText { get; set; }
        public TextView itemCountText { get; set; }
        public TextView itemNameText { get; set; }
        public LinearLayout structureDowngradeBtn { get; set; }
        public LinearLayout structureUpgradeBtn { get; set; }

        public RestructureBuildingRowVh(View itemView, Action<int> OnDowngradeBtnClickListener, Action<int> OnUpgradeBtnClickListener) : base(itemView)
        {
            card = itemView.FindViewById<CardView>(Resource.Id.card_view);
            structureNameText = itemView.FindViewById<TextView>(Resource.Id.structure_name_textView);
            structureCostText = itemView.FindViewById<TextView>(Resource.Id.structure_price_textView);
            itemCountText = itemView.FindViewById<TextView>(Resource.Id.structure_capacity_textView);
            itemNameText = itemView.FindViewById<TextView>(Resource.Id.structure_item_textView);
            structureLevelText = itemView.FindViewById<TextView>(Resource.Id.structure_level_textView);
            structureDowngradeBtn = itemView.FindViewById<LinearLayout>(Resource.Id.structure_downgrade_btn);
            structureUpgradeBtn = itemView.FindViewById<LinearLayout>(Resource.Id.structure_upgrade_btn);

            structureDowngradeBtn.Click += (e, i) =>
            {
                structureDowngradeBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1, (float)0.8));
                // Subtracts one for the header, so the callback gets the index into items.
                OnDowngradeBtnClickListener(this.LayoutPosition - 1);
            };

            structureUpgradeBtn.Click += (e, i) =>
            {
                structureUpgradeBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1, (float)0.8));
                // Uses the same header offset as the downgrade button, so both callbacks receive
                // matching indexes.
                OnUpgradeBtnClickListener(this.LayoutPosition - 1);
            };
        }
    }
}
