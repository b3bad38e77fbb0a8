/*
 * Defines the view holders for the module cards of a business-management list, one class per kind
 * of module: showcase, storage, employees, services, structure, finances, real-estate offers,
 * real-estate assets and bank loans. Each constructor only looks up its child views by id into
 * public fields, and the binding adapter fills them. Every holder except
 * ManageBusinessNotImplementedVh attaches a click handler to its card that fades the card and
 * reports LayoutPosition to the listener passed in. Because that handler is attached without a
 * null check, every layout used with a clickable holder must contain the card id.
 */
using System;

using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using PriteMex.Helpers;
using PriteMex.Models;
using Microcharts;
using Orientation = Microcharts.Orientation;
using SkiaSharp;
using Entry = Microcharts.Entry;
using Color = Android.Graphics.Color;
using AndroidX.CardView.Widget;

namespace PriteMex.Adapters
{
    /// <summary>
    /// Showcase module card with product count, rating, cost and sell prices, markup and expected
    /// profit. The fields are public so the adapter can write to them while binding.
    /// </summary>
    class ManageBusinessShowcaseVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView moduleNameText;
        public TextView productCountText;
        public TextView ratingText;
        public TextView costPriceText;
        public TextView sellPriceText;
        public TextView markupText;
        public TextView expectedProfitText;

        public ManageBusinessShowcaseVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            moduleNameText = ItemView.FindViewById<TextView>(Resource.Id.moduleNameText);
            productCountText = ItemView.FindViewById<TextView>(Resource.Id.productCountText);
            ratingText = ItemView.FindViewById<TextView>(Resource.Id.ratingText);
            costPriceText = ItemView.FindViewById<TextView>(Resource.Id.costPriceText);
            sellPriceText = ItemView.FindViewById<TextView>(Resource.Id.sellPriceText);
            markupText = ItemView.FindViewById<TextView>(Resource.Id.markupText);
            expectedProfitText = ItemView.FindViewById<TextView>(Resource.Id.expectedProfitText);
            // Fades from full to 0.8 opacity as feedback, then reports LayoutPosition, the
            // holder's position as currently laid out. The listener uses it to find the module the
            // card belongs to.
            card.Click += (e, i) => {
                card.StartAnimation(new AlphaAnimation(1f, 0.8f));
                cardClickListener(LayoutPosition);
            };
        }
    }

    /// <summary>
    /// Storage module card. Besides its summary texts, it holds a chart container plus one row view
    /// and one text for each star level, from five down to one.
    /// </summary>
    class ManageBusinessStorageVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView moduleNameText;
        public TextView productCountText;
        public TextView ratingText;
        public TextView costPriceText;
        public LinearLayout graphContainerView;
        public LinearLayout fiveStarView;
        public LinearLayout fourStarView;
        public LinearLayout threeStarView;
        public LinearLayout twoStarView;
        public LinearLayout oneStarView;
        public TextView fiveStarText;
        public TextView fourStarText;
        public TextView threeStarText;
        public TextView twoStarText;
        public TextView oneStarText;

        public ManageBusinessStorageVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            moduleNameText = ItemView.FindViewById<TextView>(Resource.Id.moduleNameText);
            productCountText = ItemView.FindViewById<TextView>(Resource.Id.productCountText);
            ratingText = ItemView.FindViewById<TextView>(Resource.Id.ratingText);
            costPriceText = ItemView.FindViewById<TextView>(Resource.Id.costPriceText);

            // graphContainerView is a plain LinearLayout, so any chart inside it has to be added
            // when binding.
            graphContainerView = ItemView.FindViewById<LinearLayout>(Resource.Id.graphContainerView);
            fiveStarView = ItemView.FindViewById<LinearLayout>(Resource.Id.fiveStarView);
            fourStarView = ItemView.FindViewById<LinearLayout>(Resource.Id.fourStarView);
            threeStarView = ItemView.FindViewById<LinearLayout>(Resource.Id.threeStarView);
            twoStarView = ItemView.FindViewById<LinearLayout>(Resource.Id.twoStarView);
            oneStarView = ItemView.FindViewById<LinearLayout>(Resource.Id.oneStarView);
            fiveStarText = ItemView.FindViewById<TextView>(Resource.Id.fiveStarText);
            fourStarText = ItemView.FindViewById<TextView>(Resource.Id.fourStarText);
            threeStarText = ItemView.FindViewById<TextView>(Resource.Id.threeStarText);
            twoStarText = ItemView.FindViewById<TextView>(Resource.Id.twoStarText);
            oneStarText = ItemView.FindViewById<TextView>(Resource.Id.oneStarText);
            card.Click += (e, i) => {
                card.StartAnimation(new AlphaAnimation(1f, 0.8f));
                cardClickListener(LayoutPosition);
            };
        }
    }

    /// <summary>
    /// Employees module card with only its name, count and rating texts.
    /// </summary>
    class ManageBusinessEmployeesVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView moduleNameText;
        public TextView employeeCountText;
        public TextView ratingText;

        public ManageBusinessEmployeesVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            moduleNameText = ItemView.FindViewById<TextView>(Resource.Id.moduleNameText);
            employeeCountText = ItemView.FindViewById<TextView>(Resource.Id.employeeCountText);
            ratingText = ItemView.FindViewById<TextView>(Resource.Id.ratingText);
            card.Click += (e, i) => {
                card.StartAnimation(new AlphaAnimation(1f, 0.8f));
                cardClickListener(LayoutPosition);
            };
        }
    }

    /// <summary>
    /// Services module card. servicesList is a ListView nested inside the card, so its rows need
    /// their own ListView adapter.
    /// </summary>
    class ManageBusinessServicesVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView moduleNameText;
        public ListView servicesList;

        public ManageBusinessServicesVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            moduleNameText = ItemView.FindViewById<TextView>(Resource.Id.moduleNameText);
            servicesList = ItemView.FindViewById<ListView>(Resource.Id.servicesList);
            card.Click += (e, i) => {
                card.StartAnimation(new AlphaAnimation(1f, 0.8f));
                cardClickListener(LayoutPosition);
            };
        }
    }

    /// <summary>
    /// Structure module card, shaped like the services card, with a nested ListView for structures.
    /// </summary>
    class ManageBusinessStructureVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView moduleNameText;
        public ListView structuresList;

        public ManageBusinessStructureVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            moduleNameText = ItemView.FindViewById<TextView>(Resource.Id.moduleNameText);
            structuresList = ItemView.FindViewById<ListView>(Resource.Id.structuresList);
            card.Click += (e, i) => {
                card.StartAnimation(new AlphaAnimation(1f, 0.8f));
                cardClickListener(LayoutPosition);
            };
        }
    }

    /// <summary>
    /// Finances module card. cashFlowChart is a BarChart from the MikePhil charting binding and is
    /// looked up by its type like any other view.
    /// </summary>
    class ManageBusinessFinancesVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView moduleNameText;
        public MikePhil.Charting.Charts.BarChart cashFlowChart;

        public ManageBusinessFinancesVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            moduleNameText = ItemView.FindViewById<TextView>(Resource.Id.moduleNameText);
            cashFlowChart = ItemView.FindViewById<MikePhil.Charting.Charts.BarChart>(Resource.Id.cashFlowChart);
            card.Click += (e, i) => {
                card.StartAnimation(new AlphaAnimation(1f, 0.8f));
                cardClickListener(LayoutPosition);
            };
        }
    }

    /// <summary>
    /// Real-estate offers card with a separate count text for captation, broking, buy, sell and
    /// disputing offers.
    /// </summary>
    class ManageBusinessRealestateOffersVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView moduleNameText;
        public TextView captationOffersText;
        public TextView brokingOffersText;
        public TextView buyOffersText;
        public TextView sellOffersText;
        public TextView disputingOffersText;

        public ManageBusinessRealestateOffersVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            moduleNameText = ItemView.FindViewById<TextView>(Resource.Id.moduleNameText);
            captationOffersText = ItemView.FindViewById<TextView>(Resource.Id.captationOffersText);
            brokingOffersText = ItemView.FindViewById<TextView>(Resource.Id.brokingOffersText);
            buyOffersText = ItemView.FindViewById<TextView>(Resource.Id.buyOffersText);
            sellOffersText = ItemView.FindViewById<TextView>(Resource.Id.sellOffersText);
            disputingOffersText = ItemView.FindViewById<TextView>(Resource.Id.disputingOffersText);
            card.Click += (e, i) => {
                card.StartAnimation(new AlphaAnimation(1f, 0.8f));
                cardClickListener(LayoutPosition);
            };
        }
    }

    /// <summary>
    /// Real-estate assets card with building and patrimony texts.
    /// </summary>
    class ManageBusinessRealestateAssetsVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView moduleNameText;
        public TextView buildingText;
        public TextView patrimonyText;

        public ManageBusinessRealestateAssetsVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            moduleNameText = ItemView.FindViewById<TextView>(Resource.Id.moduleNameText);
            buildingText = ItemView.FindViewById<TextView>(Resource.Id.buildingText);
            patrimonyText = ItemView.FindViewById<TextView>(Resource.Id.patrimonyText);
            card.Click += (e, i) => {
                card.StartAnimation(new AlphaAnimation(1f, 0.8f));
                cardClickListener(LayoutPosition);
            };
        }
    }

    /// <summary>
    /// Bank-loan module card showing credit lines, proposals, contracts, their totals, markup and
    /// total profit.
    /// </summary>
    class ManageBusinessBankLoansVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView moduleNameText;
        public TextView creditLinesText;
        public TextView proposalsText;
        public TextView contractsText;
        public TextView totalCreditsText;
        public TextView totalContractsText;
        public TextView markupText;
        public TextView totalProfitText;

        public ManageBusinessBankLoansVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            moduleNameText = ItemView.FindViewById<TextView>(Resource.Id.moduleNameText);
            creditLinesText = ItemView.FindViewById<TextView>(Resource.Id.creditLinesText);
            proposalsText = ItemView.FindViewById<TextView>(Resource.Id.proposalsText);
            contractsText = ItemView.FindViewById<TextView>(Resource.Id.contractsText);
            totalCreditsText = ItemView.FindViewById<TextView>(Resource.Id.totalCreditsText);
            totalContractsText = ItemView.FindViewById<TextView>(Resource.Id.totalContractsText);
            markupText = ItemView.FindViewById<TextView>(Resource.Id.markupText);
            totalProfitText = ItemView.FindViewById<TextView>(Resource.Id.totalProfitText);
            card.Click += (e, i) => {
                card.StartAnimation(new AlphaAnimation(1f, 0.8f));
                cardClickListener(LayoutPosition);
            };
        }
    }

    /// <summary>
    /// Card for modules without a dedicated layout. It caches only the card and the module name,
    /// and since its constructor takes no listener, it handles no clicks.
    /// </summary>
    class ManageBusinessNotImplementedVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView moduleNameText;

        public ManageBusinessNotImplementedVh(View itemView) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            moduleNameText = ItemView.FindViewById<TextView>(Resource.Id.moduleNameText);
        }
    }
}
