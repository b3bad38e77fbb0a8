/*
 * Feeds a RecyclerView listing OfertaEmpresa offers in one of two segments fixed at construction:
 * 1 for commerce, 2 for services. Every position, including 0, binds items[position]. Position 0
 * just uses a header layout that also holds the segment and back buttons, which is why ItemCount
 * equals items.Count. The shared CreateBusinessOffersVh looks up every view it might need and
 * leaves null whatever the inflated layout lacks. Both the holder and OnBindViewHolder branch on
 * the segment and on those nulls to fill the right fields, and clicks flow back through
 * OnCardClick, OnBackBtnClick and OnSegmentChange.
 */
using System;
using System.Collections.Generic;

using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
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
using AndroidX.Core.Content;
using Org.Json;

namespace PriteMex.Adapters
{
    class CreateBusinessOffersAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// View type codes. Position 0 is the header, and every other position's type depends only
        /// on the segment, never on the item.
        /// </summary>
        private readonly int HEADER_VIEW = 1;
        private readonly int COMMERCE_VIEW = 2;
        private readonly int SERVICE_VIEW = 3;

        /// <summary>
        /// Passed into each holder when it is created, so these must be set before the first layout
        /// pass. OnSegmentChange receives 1 or 2.
        /// </summary>
        public Action OnBackBtnClick;
        public Action<int> OnSegmentChange;
        public Action<int> OnCardClick;

        protected LayoutInflater inflater;

        Context context;

        List<OfertaEmpresa> items;

        /// <summary>
        /// 1 selects commerce and 2 selects services. It is set only in the constructor, so showing
        /// the other segment needs a new adapter instance.
        /// </summary>
        int selectedSegment;

        public CreateBusinessOffersAdapter(Context context, List<OfertaEmpresa> items, int selectedSegment)
        {
            this.context = context;
            this.items = items;
            this.selectedSegment = selectedSegment;
            inflater = LayoutInflater.FromContext(context);
        }


        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is CreateBusinessOffersVh)
            {
                CreateBusinessOffersVh vh = holder as CreateBusinessOffersVh;
                // There is no header offset here: position 0 shows items[0] inside the header
                // layout.
                OfertaEmpresa item = items[position];

                // Only the header layout has the segment buttons, and the selected one is shown
                // bold. servicesBtn is assumed to be present whenever commerceBtn is.
                if (vh.commerceBtn != null)
                {
                    vh.commerceBtn.SetTypeface(null, this.selectedSegment == 1 ? TypefaceStyle.Bold : TypefaceStyle.Normal);
                    vh.servicesBtn.SetTypeface(null, this.selectedSegment == 2 ? TypefaceStyle.Bold : TypefaceStyle.Normal);
                }

                vh.industryText.Text = item.dramo_atividade;
                vh.minimumAreaText.Text = item.area_minima.ToString() + " m²";
                // Recurring offers get a "/round" suffix. The two branches pass different second
                // arguments to MaskHelper.ToMoney.
                vh.valueText.Text = item.pagamento_recorrente == 1 ? MaskHelper.ToMoney(item.valor, 9999, false, "$ ") + "/round" : MaskHelper.ToMoney(item.valor, 999999, false, "$ ");

                if (this.selectedSegment == 1)
                {
                    vh.priceRangeText.Text = MaskHelper.ToMoney(item.vr_min_produtos, 100, false, "$ ") + " - " + MaskHelper.ToMoney(item.vr_max_produtos, 100, false, "$ ");
                    // N2 fixes two decimals, so margins of 5 and 12.5 print as "5.00% - 12.50%",
                    // formatted with the current culture.
                    vh.profitRangeText.Text = item.margem_min.ToString("N2") + "% - " + item.margem_max.ToString("N2") + "%";

                    // includeCommerce and includeServices exist only in the header layout. That
                    // layout serves both segments, and this code swaps between its two sections.
                    if (vh.includeCommerce != null)
                    {
                        vh.includeCommerce.Visibility = ViewStates.Visible;
                        vh.includeServices.Visibility = ViewStates.Gone;
                    }
                }
                else if (this.selectedSegment == 2)
                {
                    vh.shortDescription.Text = item.descricao_curta;
                    // A flag value of 1 shows the early-access note; any other value hides it.
                    vh.earlyAccessInfo.Visibility = item.acesso_antecipado == 1 ? ViewStates.Visible : ViewStates.Gone;

                    if (vh.includeCommerce != null)
                    {
                        vh.includeCommerce.Visibility = ViewStates.Gone;
                        vh.includeServices.Visibility = ViewStates.Visible;
                    }
                }

                LinearLayout.LayoutParams lpc = (LinearLayout.LayoutParams)vh.card.LayoutParameters;
                // With no header offset, the last offer is at index items.Count - 1. It gets a 300
                // bottom margin and the others get 39. The card's parent must be a LinearLayout
                // for this cast to work.
                lpc.BottomMargin = position == this.items.Count - 1 ? 300 : 39;
                vh.card.LayoutParameters = lpc;
            }
        }

        // Create new views (invoked by the layout manager)
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == this.HEADER_VIEW)
            {
                View view = this.inflater.Inflate(Resource.Layout.offers_comerce_header, parent, false);
                // Only the header holder receives back and segment listeners. Row holders get null
                // for both and rely on their layouts not containing those buttons.
                CreateBusinessOffersVh vh = new CreateBusinessOffersVh(view, this.selectedSegment, this.OnCardClick, this.OnBackBtnClick, this.OnSegmentChange);
                return vh;
            }
            else if (viewType == this.SERVICE_VIEW)
            {
                View view = this.inflater.Inflate(Resource.Layout.offers_service, parent, false);
                CreateBusinessOffersVh vh = new CreateBusinessOffersVh(view, this.selectedSegment, this.OnCardClick, null, null);
                return vh;
            }
            else
            {

                View view = this.inflater.Inflate(Resource.Layout.offers_commerce, parent, false);
                CreateBusinessOffersVh vh = new CreateBusinessOffersVh(view, this.selectedSegment, this.OnCardClick, null, null);
                return vh;
            }
        }

        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                return this.HEADER_VIEW;
            }
            else if (this.selectedSegment == 2)
            {
                return this.SERVICE_VIEW;
            }
            return this.COMMERCE_VIEW;
        }

        // Return the size of your dataset (invoked by the layout manager)
        public override int ItemCount => this.items.Count;


    }

    /// <summary>
    /// One holder type serves the header, commerce and service layouts. It looks up every view, but
    /// the card and its main texts come from different ids depending on the segment. Commerce uses
    /// card, industryText, valueText and minimumAreaText, while services uses card2 and the ids
    /// ending in 1.
    /// </summary>
    class CreateBusinessOffersVh : RecyclerView.ViewHolder
    {

        public ImageView backBtn { get; set; }
        public ImageView addBtn { get; set; }
        public Button commerceBtn { get; set; }
        public Button servicesBtn { get; set; }
        public LinearLayout includeCommerce { get; set; }
        public LinearLayout includeServices { get; set; }
        public CardView card { get; set; }

        public TextView offerNumberText { get; set; }

        public TextView industryText { get; set; }

        public TextView priceRangeText { get; set; }

        public TextView profitRangeText { get; set; }

        public TextView minimumAreaText { get; set; }

        public TextView valueText { get; set; }

        public TextView shortDescription { get; set; }

        public LinearLayout earlyAccessInfo { get; set; }
        public CreateBusinessOffersVh(View itemView, int selectedSegment, Action<int> cardClickListener, Action backBtnClickListener, Action<int> segmentChangeListener) : base(itemView)
        {
            this.backBtn = itemView.FindViewById<ImageView>(Resource.Id.backBtn);
            this.addBtn = itemView.FindViewById<ImageView>(Resource.Id.addBtn);
            this.commerceBtn = itemView.FindViewById<Button>(Resource.Id.commerceBtn);
            this.includeCommerce = itemView.FindViewById<LinearLayout>(Resource.Id.includeCommerce);
            this.includeServices = itemView.FindViewById<LinearLayout>(Resource.Id.includeServices);
            this.servicesBtn = itemView.FindViewById<Button>(Resource.Id.servicesBtn);
            this.priceRangeText = itemView.FindViewById<TextView>(Resource.Id.priceRangeText);
            this.profitRangeText = itemView.FindViewById<TextView>(Resource.Id.profitRangeText);
            this.shortDescription = itemView.FindViewById<TextView>(Resource.Id.shortDescription);
            this.earlyAccessInfo = itemView.FindViewById<LinearLayout>(Resource.Id.earlyAccessInfo);

            // The segment decides which set of ids is read, so the inflated layout must contain
            // the matching ids. The card is required because a click handler is attached to it
            // without a null check.
            if (selectedSegment == 1)
            {
                this.card = ItemView.FindViewById<CardView>(Resource.Id.card);
                this.industryText = itemView.FindViewById<TextView>(Resource.Id.industryText);
                this.valueText = itemView.FindViewById<TextView>(Resource.Id.valueText);
                this.minimumAreaText = itemView.FindViewById<TextView>(Resource.Id.minimumAreaText);
            }
            else
            {
                this.card = ItemView.FindViewById<CardView>(Resource.Id.card2);
                this.industryText = itemView.FindViewById<TextView>(Resource.Id.industryText1);
                this.valueText = itemView.FindViewById<TextView>(Resource.Id.valueText1);
                this.minimumAreaText = itemView.FindViewById<TextView>(Resource.Id.minimumAreaText1);

            }

            // LayoutPosition is passed as the offer index. It maps directly onto items because
            // this adapter has no header offset.
            this.card.Click += (e, i) => {
                this.card.StartAnimation(new AlphaAnimation(1f, 0.8f));
                cardClickListener(LayoutPosition);
            };

            if (this.backBtn != null)
            {
                this.backBtn.Click += (e, i) => {
                    this.backBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                    backBtnClickListener();
                };
            }
            if (this.commerceBtn != null)
            {
                this.commerceBtn.Click += (e, i) => {
                    this.commerceBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                    // Only reports the requested segment. This adapter does not change, so the
                    // owner of the callback must react to it.
                    segmentChangeListener(1);
                };
            }
            if (this.servicesBtn != null)
            {
                this.servicesBtn.Click += (e, i) => {
                    this.servicesBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                    segmentChangeListener(2);
                };
            }
        }
    }
}
