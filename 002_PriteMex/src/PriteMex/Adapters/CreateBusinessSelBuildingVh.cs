/*
 * Holds the views of a row in the building-selection screen when a business is created. The same
 * holder class serves more than one layout. The back, market and properties buttons are looked up
 * and wired only when the inflated layout contains them. The card and region area are wired
 * unconditionally. Parameterless callbacks serve the screen-level buttons, while the int callbacks
 * receive the holder's LayoutPosition so the caller can find the tapped item. The holder only
 * finds and exposes the views, including three nested RecyclerViews; filling them is left to
 * whoever binds it.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Provider;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using AndroidX.CardView.Widget;
using PriteMex.Helpers;

namespace PriteMex.Adapters
{
    class CreateBusinessSelBuildingVh : RecyclerView.ViewHolder
    {
        /// <summary>
        /// The first three actions take no arguments because those buttons act on the whole screen.
        /// cardClickListener and regionClickListener get a position.
        /// </summary>
        public CreateBusinessSelBuildingVh(View itemView, Action backBtnClickListener, Action marketBtnClickListener, Action propertiesBtnClickListener, Action<int> cardClickListener, Action<int> regionClickListener) : base(itemView)
        {
            backBtn = itemView.FindViewById<ImageView>(Resource.Id.back_btn);
            marketBtn = itemView.FindViewById<Button>(Resource.Id.market_btn);
            propertiesBtn = itemView.FindViewById<Button>(Resource.Id.properties_btn);

            // base.ItemView is the same view passed in as itemView.
            filterList = base.ItemView.FindViewById<RecyclerView>(Resource.Id.filter_list);
            filterList2 = base.ItemView.FindViewById<RecyclerView>(Resource.Id.filter_list2);

            card = itemView.FindViewById<CardView>(Resource.Id.card);
            buildingNameText = itemView.FindViewById<TextView>(Resource.Id.building_name_text);
            usefulAreaText = itemView.FindViewById<TextView>(Resource.Id.useful_area_text);
            buildAreaText = itemView.FindViewById<TextView>(Resource.Id.build_area_text);
            valueText = itemView.FindViewById<TextView>(Resource.Id.value_text);
            buildingTypeText = itemView.FindViewById<TextView>(Resource.Id.building_type_text);
            buildingTypeDescText = itemView.FindViewById<TextView>(Resource.Id.building_type_desc_text);

            structuresList = itemView.FindViewById<RecyclerView>(Resource.Id.structures_list);
            // Two divider views and the region and real-estate blocks are exposed so a binder can
            // show or hide them per row.
            divider = itemView.FindViewById<View>(Resource.Id.list_divider);
            divider2 = itemView.FindViewById<View>(Resource.Id.list_divider2);
            regionLayout = itemView.FindViewById<LinearLayout>(Resource.Id.region_layout);
            regionaNameText = itemView.FindViewById<TextView>(Resource.Id.region_text);
            realestateLayout = itemView.FindViewById<LinearLayout>(Resource.Id.realestate_layout);
            realestateIconImg = itemView.FindViewById<ImageView>(Resource.Id.realestate_icon);
            realestateNameText = itemView.FindViewById<TextView>(Resource.Id.realestate_name_text);

            // The card and region layout are subscribed without null checks, so every layout used
            // with this holder must contain card and region_layout. FindViewById returns null when
            // an id is absent, and subscribing to an event on null throws.
            card.Click += (e, i) => {
                card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1, 0.8f));
                cardClickListener(LayoutPosition);
            };

            // Region taps report the row position separately from card taps, so one row can
            // trigger two different actions.
            regionLayout.Click += (e, i) => {
                regionLayout.StartAnimation(new Android.Views.Animations.AlphaAnimation(1, 0.8f));
                regionClickListener(LayoutPosition);
            };

            // These null checks let layouts without the top buttons share this holder. A matching
            // callback is only needed when the button exists.
            if (backBtn != null)
            {
                backBtn.Click += (e, i) => {
                    backBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1, 0.8f));
                    backBtnClickListener();
                };
            }

            if (marketBtn != null)
            {
                marketBtn.Click += (e, i) => {
                    marketBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1, 0.8f));
                    marketBtnClickListener();
                };
            }

            if (propertiesBtn != null)
            {
                propertiesBtn.Click += (e, i) => {
                    propertiesBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1, 0.8f));
                    propertiesBtnClickListener();
                };
            }
        }

        public ImageView backBtn { get; set; }
        public Button marketBtn { get; set; }
        public Button propertiesBtn { get; set; }

        public RecyclerView filterList { get; set; }
        public RecyclerView filterList2 { get; set; }
        public CardView card { get; set; }
        public TextView buildingNameText { get; set; }
        public TextView usefulAreaText { get; set; }
        public TextView buildAreaText { get; set; }
        public TextView valueText { get; set; }
        public TextView buildingTypeText { get; set; }
        public TextView buildingTypeDescText { get; set; }
        public RecyclerView structuresList { get; set; }
        public View divider { get; set; }
        public View divider2 { get; set; }
        public LinearLayout regionLayout { get; set; }
        public TextView regionaNameText { get; set; }
        public LinearLayout realestateLayout { get; set; }
        public ImageView realestateIconImg { get; set; }
        public TextView realestateNameText { get; set; }
    }

}
