/*
 * Lists real-estate assets behind a header. The header holds market and properties buttons, whose
 * taps go to OnMarketBtnClick and OnPropertiesBtnClick, and two horizontal filter lists, area and
 * region, whose taps go to OnFilterClick and OnFilter2Click. propriedadesPersonagem chooses the
 * mode: 0 bolds the market button and draws assets with the offer layout, while any other value
 * bolds the properties button and draws them with the property layout. Because of the header, each
 * asset row sits one position after its index in items. All state is replaced together through
 * UpdateItems.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using AndroidX.CardView.Widget;
using PriteMex.Models;
using PriteMex.Helpers;
using Android.Graphics;

namespace PriteMex.Adapters
{
    internal class RealestateBuyOffersAdapter : RecyclerView.Adapter
    {
        // Event handler for item clicks:
        public Action OnMarketBtnClick;
        /// <summary>
        /// The click and button delegates are captured when holders are created, so they need to be
        /// set before the list first lays out; OnFilterClick and OnFilter2Click are read each time
        /// a filter is tapped.
        /// </summary>
        public Action OnPropertiesBtnClick;
        public Action<int> OnCardClick;
        public Action<int> OnFilterClick;
        public Action<int> OnFilter2Click;

        /// <summary>
        /// View type codes; ROW_VIEW is the fallback in OnCreateViewHolder.
        /// </summary>
        static readonly int HEADER_VIEW = 0;
        static readonly int ROW_VIEW = 1;
        static readonly int PROPERTY_VIEW = 2;

        protected LayoutInflater inflater;
        Context context;
        List<AtivoImobiliarioLeilao> items;
        List<Filtro> areaFilters;
        Filtro selectedArea;
        List<Filtro> regionFilters;
        Filtro selectedRegion;
        /// <summary>
        /// 0 selects the market mode and any other value the properties mode; see GetItemViewType.
        /// </summary>
        int propriedadesPersonagem;

        public RealestateBuyOffersAdapter(Context context, List<AtivoImobiliarioLeilao> items, List<Filtro> areaFilters, Filtro selectedArea,
                                          List<Filtro> regionFilters, Filtro selectedRegion, int propriedadesPersonagem)
        {
            this.context = context;
            this.items = items;
            this.areaFilters = areaFilters;
            this.selectedArea = selectedArea;
            this.regionFilters = regionFilters;
            this.selectedRegion = selectedRegion;
            this.propriedadesPersonagem = propriedadesPersonagem;
            inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Replaces all state without notifying the RecyclerView; a change to
        /// propriedadesPersonagem also changes every row's view type, so a full refresh such as
        /// NotifyDataSetChanged is needed.
        /// </summary>
        public void UpdateItems(List<AtivoImobiliarioLeilao> items, Filtro selectedArea, Filtro selectedRegion, List<Filtro> areaFilters, List<Filtro> regionFilters, int propriedadesPersonagem)
        {
            this.items = items;
            this.selectedArea = selectedArea;
            this.selectedRegion = selectedRegion;
            this.areaFilters = areaFilters;
            this.regionFilters = regionFilters;
            this.propriedadesPersonagem = propriedadesPersonagem;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if(holder is RealestateBuyHeaderVh)
            {
                RealestateBuyHeaderVh vh = holder as RealestateBuyHeaderVh;

                // Bold marks the active mode: market when the value is 0, properties otherwise.
                if(propriedadesPersonagem == 0)
                {
                    vh.marketBtn.SetTypeface(null, TypefaceStyle.Bold);
                    vh.propertiesBtn.SetTypeface(null, TypefaceStyle.Normal);
                }
                else
                {
                    vh.marketBtn.SetTypeface(null, TypefaceStyle.Normal); 
                    vh.propertiesBtn.SetTypeface(null, TypefaceStyle.Bold);
                }
                
                // A new FilterListAdapter is built on every header bind, so the filter list
                // reflects the current filters and selection; the context must be an Activity for
                // the cast to succeed.
                FilterListAdapter adapter = new FilterListAdapter((Android.App.Activity)context, areaFilters, selectedArea);
                adapter.ItemClick += (s, pos) => OnFilterClick(pos);

                vh.filterList.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));
                vh.filterList.SetAdapter(adapter);

                // Scrolls only when the selected filter's id is above 0.
                if(selectedArea.id_filtro > 0)
                {
                    var i = areaFilters.FindIndex(x => x.id_filtro == selectedArea.id_filtro);
                    // Scrolls to the entry before the selected one so the selection sits one place
                    // in from the edge: a selection at index 3 scrolls to 2, and one at index 0
                    // stays at 0.
                    var j = (i - 1 > -1 ? i - 1 : i);
                    vh.filterList.ScrollToPosition(j);
                }

                // Same setup for the region filters, reporting taps through OnFilter2Click.
                FilterListAdapter adapter2 = new FilterListAdapter((Android.App.Activity)context, regionFilters, selectedRegion);
                adapter2.ItemClick += (s, pos) => OnFilter2Click(pos);

                vh.filterList2.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));
                vh.filterList2.SetAdapter(adapter2);

                if(selectedRegion.id_filtro > 0)
                {
                    var i = regionFilters.FindIndex(x => x.id_filtro == selectedRegion.id_filtro);
                    var j = (i - 1 > -1 ? i - 1 : i);
                    vh.filterList2.ScrollToPosition(j);
                }

            }else if(holder is RealestateBuyOfferPropertyVh)
            {
                RealestateBuyOfferPropertyVh vh = holder as RealestateBuyOfferPropertyVh;
                // Position 0 is the header, so position 1 maps to items[0].
                AtivoImobiliarioLeilao item = items[position - 1];

                // tipo 'I' reads "Property #" and any other value "Lot #"; the id is padded to
                // five digits, e.g. 7 becomes "Property #00007".
                vh.buildingNameText.Text = $"{(item.tipo == 'I' ? "Property #" : "Lot #")}{item.id_ativo.ToString().PadLeft(5, '0')}";
                // Shortens "Zone" to "Zn" anywhere in the region name, e.g. "North Zone" becomes
                // "North Zn".
                vh.regionText.Text = item.dregiao.Replace("Zone", "Zn");
                vh.avalaibleAreaText.Text = $"{item.area_util_total} m²";
                vh.buildAreaText.Text = $"{item.area_util_construida} m²";
                vh.sellerNameText.Text = item.dvendedor;
                // Property mode reads vr_venda.Value without a check, so each asset shown in this
                // mode needs a sale value.
                vh.propertyValueText.Text = MaskHelper.ToMoney(item.vr_venda.Value, 100000, false, "$ ");

                // Each card gets its own two-column grid of the asset's estruturas.
                BuildingsStructuresListAdapter structureAdapter = new BuildingsStructuresListAdapter(context, item.estruturas);

                vh.structuresList.SetLayoutManager(new GridLayoutManager(context, 2));
                vh.structuresList.SetAdapter(structureAdapter);

                var pl = (LinearLayout.LayoutParams)vh.card.LayoutParameters;
                // ItemCount is items.Count + 1, so position items.Count is the last card and gets
                // a 300-pixel bottom margin, the others 39; the cast needs the card's parent to be
                // a LinearLayout.
                pl.BottomMargin = (position == items.Count ? 300 : 39);
                vh.card.LayoutParameters = pl;

            }else if(holder is RealestateBuyOfferVh)
            {
                RealestateBuyOfferVh vh = holder as RealestateBuyOfferVh;
                // Offer mode uses the same header offset but shows bid and time fields instead of
                // seller and sale value.
                AtivoImobiliarioLeilao item = items[position - 1];

                vh.buildingNameText.Text = $"{(item.tipo == 'I' ? "Property #" : "Lot #")}{item.id_ativo.ToString().PadLeft(5, '0')}";
                vh.regionText.Text = item.dregiao.Replace("Zone", "Zn");
                vh.avalaibleAreaText.Text = $"{item.area_util_total} m²";
                vh.buildAreaText.Text = $"{item.area_util_construida} m²";
                vh.firstBidText.Text = MaskHelper.ToMoney(item.vr_lance_inicial, 100000, false, "$ ");
                vh.timeLeftText.Text = item.tempo_restante;

                BuildingsStructuresListAdapter structureAdapter = new BuildingsStructuresListAdapter(context, item.estruturas);

                vh.structuresList.SetLayoutManager(new GridLayoutManager(context, 2));
                vh.structuresList.SetAdapter(structureAdapter);

                // A missing amount shows a grey dash and a present one shows in green;
                // vr_seu_lance below follows the same rule in its own field.
                if (!item.vr_ultimo_lance.HasValue)
                {
                    vh.lastBidText.Text = $"-";
                    vh.lastBidText.SetTextColor(Color.Rgb(204, 204, 204));
                }
                else
                {
                    vh.lastBidText.Text = MaskHelper.ToMoney(item.vr_ultimo_lance.Value, 100000, false, "$ ");
                    vh.lastBidText.SetTextColor(Color.ParseColor("#02C51C"));
                }

                if (!item.vr_seu_lance.HasValue)
                {
                    vh.yourBidText.Text = $"-";
                    vh.yourBidText.SetTextColor(Color.Rgb(204, 204, 204));
                }
                else
                {
                    vh.yourBidText.Text = MaskHelper.ToMoney(item.vr_seu_lance.Value, 100000, false, "$ ");
                    vh.yourBidText.SetTextColor(Color.ParseColor("#02C51C"));
                }


                var pl = (LinearLayout.LayoutParams)vh.card.LayoutParameters;
                pl.BottomMargin = (position == items.Count ? 300 : 39);
                vh.card.LayoutParameters = pl;
            }
        }

        /// <summary>
        /// The header type gets both button callbacks, PROPERTY_VIEW gets the property layout, and
        /// ROW_VIEW or any other code gets the offer layout.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == HEADER_VIEW)
            {
                View itemView = inflater.Inflate(Resource.Layout.adaptor_realestate_offers_header, parent, false);
                RealestateBuyHeaderVh vh = new RealestateBuyHeaderVh(itemView, OnMarketBtnClick, OnPropertiesBtnClick);
                return vh;
            }else if(viewType == PROPERTY_VIEW)
            {
                View itemView = inflater.Inflate(Resource.Layout.adaptor_realestate_offer_property, parent, false);
                RealestateBuyOfferPropertyVh vh = new RealestateBuyOfferPropertyVh(itemView, OnCardClick);
                return vh;
            }
            View itemView2 = inflater.Inflate(Resource.Layout.adaptor_realestate_offer, parent, false);
            RealestateBuyOfferVh vh2 = new RealestateBuyOfferVh(itemView2, OnCardClick);
            return vh2;
        }

        /// <summary>
        /// Position 0 is always the header; every other position follows the mode, so all asset
        /// rows share one layout at a time.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == 0)
                return HEADER_VIEW;
            if (propriedadesPersonagem != 0)
                return PROPERTY_VIEW;
            return ROW_VIEW;
        }

        public override int ItemCount
        {
            // One extra slot for the header, so an empty list still shows the buttons and filters.
            get { return items.Count + 1; }
        }
    }

    /// <summary>
    /// Holds the header's mode buttons and its two filter lists.
    /// </summary>
    internal class RealestateBuyHeaderVh : RecyclerView.ViewHolder
    {
        public Button marketBtn { get; set; }
        public Button propertiesBtn { get; set; }
        public RecyclerView filterList { get; set; }
        public RecyclerView filterList2 { get; set; }

        public RealestateBuyHeaderVh(View itemView, Action marketBtnClickListener, Action propertiesBtnClickListener) : base(itemView)
        {
            this.marketBtn = itemView.FindViewById<Button>(Resource.Id.marketBtn);
            this.propertiesBtn = itemView.FindViewById<Button>(Resource.Id.propertiesBtn);
            this.filterList = base.ItemView.FindViewById<RecyclerView>(Resource.Id.filterList);
            this.filterList2 = base.ItemView.FindViewById<RecyclerView>(Resource.Id.filterList2);
            // Each button is wired only if the layout contains it, so a layout without one still
            // binds.
            if(this.marketBtn != null)
            {
                this.marketBtn.Click += (e, i) =>
                {
                    this.marketBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                    // Calls the delegate captured at creation; assigning OnMarketBtnClick later
                    // does not reach this holder.
                    marketBtnClickListener();
                };
            }
            if(this.propertiesBtn != null)
            {
                this.propertiesBtn.Click += (e, i) =>
                {
                    this.propertiesBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));
                    propertiesBtnClickListener();
                };
            }

        }
    }
}
