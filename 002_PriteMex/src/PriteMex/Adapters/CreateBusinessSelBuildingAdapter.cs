/*
 * Lists AtivoImobiliario buildings for a selection screen. The first row is a header that also
 * hosts two horizontal filter lists, one for area and one for region, plus market and properties
 * toggle buttons. GetItemViewType picks an empty view when there are no items, the header for
 * position 0 and a plain row otherwise, and OnCreateViewHolder inflates the matching layout and
 * passes the callbacks in. The host swaps data and filter selections through UpdateItems. The
 * propriedadesPersonagem flag switches the list between market offers with prices and the
 * character's own properties shown as Paid.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Load.Resource.Bitmap;
using PriteMex.Activities;
using PriteMex.Helpers;
using PriteMex.Models;
using System;
using System.Collections.Generic;

namespace PriteMex.Adapters
{
    class CreateBusinessSelBuildingAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Back, market, properties, card and region callbacks are copied into holders at creation,
        /// so they must be set first; the filter callbacks are read only when a filter is clicked.
        /// </summary>
        public Action OnBackBtnClick;
        public Action OnMarketBtnClick;
        public Action OnPropertiesBtnClick;
        public Action<int> OnCardClick;
        public Action<int> OnFilterClick;
        public Action<int> OnFilter2Click;
        public Action<int> OnRegionClick;

        protected LayoutInflater inflater;
        private Context context;
        private List<AtivoImobiliario> items;
        /// <summary>
        /// Floor for the displayed built area: each row shows whichever is larger, this value or
        /// the item's own area_util_construida.
        /// </summary>
        private int area_util_construida;

        private List<Filtro> areaFilters;
        private Filtro selectedArea;
        private List<Filtro> regionFilters;
        private Filtro selectedRegion;
        private Regiao regiaoPadrao;
        /// <summary>
        /// 0 marks market mode, with prices shown and the market button bold; any other value bolds
        /// the properties button and shows Paid, and a value of exactly 1 also hides the
        /// real-estate section.
        /// </summary>
        private int propriedadesPersonagem;

        /// <summary>
        /// EMPTY_VIEW is used only at position 0 when there are no items, HEADER_VIEW at position 0
        /// otherwise, and ROW_VIEW everywhere else.
        /// </summary>
        private static readonly int EMPTY_VIEW = 0;
        private static readonly int HEADER_VIEW = 1;
        private static readonly int ROW_VIEW = 2;

        public CreateBusinessSelBuildingAdapter(Context context, List<AtivoImobiliario> items, List<Filtro> areaFilters, Filtro selectedArea, List<Filtro> regionFilters, Filtro selectedRegion, Regiao regiaoPadrao = null, int propriedadesPersonagem = 0, int area_util_construida = 0)
        {
            this.context = context;
            this.items = items;
            this.areaFilters = areaFilters;
            this.selectedArea = selectedArea;
            this.regionFilters = regionFilters;
            this.selectedRegion = selectedRegion;
            this.regiaoPadrao = regiaoPadrao;
            this.propriedadesPersonagem = propriedadesPersonagem;
            this.area_util_construida = area_util_construida;
            inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Only replaces the fields, so nothing redraws until the RecyclerView is notified of a
        /// change; area_util_construida keeps its constructor value.
        /// </summary>
        public void UpdateItems(List<AtivoImobiliario> items, Filtro selectedArea, Filtro selectedRegion, List<Filtro> areaFilters, List<Filtro> regionFilters, Regiao regiaoPadrao = null, int propriedadesPersonagem = 0)
        {
            this.items = items;
            this.selectedArea = selectedArea;
            this.selectedRegion = selectedRegion;
            this.areaFilters = areaFilters;
            this.regionFilters = regionFilters;
            this.regiaoPadrao = regiaoPadrao;
            this.propriedadesPersonagem = propriedadesPersonagem;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // In the empty state only the button styling is applied, and no item is read because
            // the list is empty.
            if (holder is StructuresSelBuildingEmptyVh)
            {
                var evh = holder as StructuresSelBuildingEmptyVh;
                // Inside PropertiesSelBuildingActivity the market and properties buttons are
                // hidden; on other screens their bold state marks the active mode.
                if (context is PropertiesSelBuildingActivity)
                {
                    evh.marketBtn.Visibility = ViewStates.Gone;
                    evh.propertiesBtn.Visibility = ViewStates.Gone;
                }
                else
                {
                    // Bold marks the active tab: 0 highlights market, and any other value
                    // highlights properties.
                    switch (propriedadesPersonagem)
                    {
                        case 0:
                            evh.marketBtn.SetTypeface(null, TypefaceStyle.Bold);
                            evh.propertiesBtn.SetTypeface(null, TypefaceStyle.Normal);
                            break;
                        default:
                            evh.marketBtn.SetTypeface(null, TypefaceStyle.Normal);
                            evh.propertiesBtn.SetTypeface(null, TypefaceStyle.Bold);
                            break;
                    }
                }
                return;
            }

            var vh = holder as CreateBusinessSelBuildingVh;

            // The header also displays items[0], so positions index the list directly.
            AtivoImobiliario item = items[position];

            if (position == 0)
            {
                if (context is PropertiesSelBuildingActivity)
                {
                    vh.marketBtn.Visibility = ViewStates.Gone;
                    vh.propertiesBtn.Visibility = ViewStates.Gone;
                }
                else
                {
                    switch (propriedadesPersonagem)
                    {
                        case 0:
                            vh.marketBtn.SetTypeface(null, TypefaceStyle.Bold);
                            vh.propertiesBtn.SetTypeface(null, TypefaceStyle.Normal);
                            break;
                        default:
                            vh.marketBtn.SetTypeface(null, TypefaceStyle.Normal);
                            vh.propertiesBtn.SetTypeface(null, TypefaceStyle.Bold);
                            break;
                    }
                }

                // Both filter adapters are rebuilt on every header bind so they show the
                // selections last passed in. The context must be an Activity for this cast.
                var afAdapter = new FilterListAdapter((Activity)context, areaFilters, selectedArea);
                // The lambda reads OnFilterClick when a chip is clicked, so the host's handler at
                // that moment is the one used.
                afAdapter.ItemClick += (s, pos) => OnFilterClick.Invoke(pos);
                vh.filterList.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));
                vh.filterList.SetAdapter(afAdapter);

                // Scrolls so that one neighbour stays visible before the selected chip: a
                // selection at index 4 scrolls to 3, and one at index 0 stays at 0. An id_filtro
                // of 0 or less skips scrolling.
                if (selectedArea.id_filtro > 0)
                {
                    int idx = areaFilters.FindIndex(x => x.id_filtro == selectedArea.id_filtro);
                    int scrollPos = idx - 1 > -1 ? idx - 1 : idx;
                    vh.filterList.ScrollToPosition(scrollPos);
                }

                var rfAdapter = new FilterListAdapter((Activity)context, regionFilters, selectedRegion);
                rfAdapter.ItemClick += (s, pos) => OnFilter2Click.Invoke(pos);
                vh.filterList2.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));
                vh.filterList2.SetAdapter(rfAdapter);

                if (selectedRegion.id_filtro > 0)
                {
                    int idx = regionFilters.FindIndex(x => x.id_filtro == selectedRegion.id_filtro);
                    int scrollPos = idx - 1 > -1 ? idx - 1 : idx;
                    vh.filterList2.ScrollToPosition(scrollPos);
                }
            }

            // Real assets get a six-digit zero-padded label, so id 42 becomes Property #000042; an
            // id of 0 or less marks the default entry.
            vh.buildingNameText.Text = item.id_ativo > 0 ? "Property #" + item.id_ativo.ToString().PadLeft(6, '0') : "Default";
            vh.usefulAreaText.Text = item.area_util_total + " m²";
            // Shows the larger of the two built areas: an adapter value of 120 and an item value
            // of 80 gives 120 m².
            vh.buildAreaText.Text = area_util_construida > item.area_util_construida ? area_util_construida + " m²" : item.area_util_construida + " m²";

            if (propriedadesPersonagem == 0)
            {
                // In market mode real assets show their sale price through MaskHelper.ToMoney, and
                // the default entry shows Included.
                vh.valueText.Text = item.id_ativo > 0 ? MaskHelper.ToMoney((double)item.vr_venda, 999999) : "Included";
            }
            else
            {
                vh.valueText.Text = "Paid";
            }

            // Only real assets show a two-column grid of their structures and the property type
            // texts; otherwise these views are hidden again, because a recycled holder may still
            // show them.
            if (item.id_ativo > 0)
            {
                var adapter = new BuildingsStructuresListAdapter(context, item.estruturas);
                vh.structuresList.SetLayoutManager(new GridLayoutManager(context, 2));
                vh.structuresList.SetAdapter(adapter);
                vh.structuresList.Visibility = ViewStates.Visible;

                vh.buildingTypeText.Text = item.tipo_imovel.dtipo_imovel;
                vh.buildingTypeDescText.Text = item.tipo_imovel.descricao;
                vh.divider2.Visibility = ViewStates.Visible;
                vh.buildingTypeText.Visibility = ViewStates.Visible;
                vh.buildingTypeDescText.Visibility = ViewStates.Visible;
            }
            else
            {
                vh.structuresList.Visibility = ViewStates.Gone;
                vh.divider2.Visibility = ViewStates.Gone;
                vh.buildingTypeText.Visibility = ViewStates.Gone;
                vh.buildingTypeDescText.Visibility = ViewStates.Gone;
            }

            // The real-estate section is hidden for the default entry at the top, or for any row
            // when propriedadesPersonagem is 1. In market mode the region name then comes from
            // regiaoPadrao, which must be non-null in that case.
            if ((position == 0 && item.id_ativo == 0) || propriedadesPersonagem == 1)
            {
                vh.divider.Visibility = ViewStates.Gone;
                vh.realestateLayout.Visibility = ViewStates.Gone;
                vh.regionaNameText.Text = propriedadesPersonagem == 0 ? regiaoPadrao.dregiao : item.dregiao;
            }
            else
            {
                vh.regionaNameText.Text = item.dregiao;

                vh.realestateNameText.Text = item.dimobiliaria;
                // Glide loads the agency's avatar image, keyed by the first two lowercased letters
                // of dimobiliaria, with corners rounded by 12.
                Glide.With(context).Load("https://i0.wp.com/cdn.auth0.com/avatars/" + item.dimobiliaria.ToLower().Substring(0, 2) + ".png?ssl=1").Transform(new RoundedCorners(12)).Into(vh.realestateIconImg);
                vh.divider.Visibility = ViewStates.Visible;
                vh.realestateLayout.Visibility = ViewStates.Visible;
            }

            var layout = vh.card.LayoutParameters as Android.Widget.LinearLayout.LayoutParams;
            // The last card gets a bottom margin of 300 and every other card 39. The margin is set
            // on every bind so that a recycled card that was last does not keep the larger margin.
            layout.BottomMargin = position == items.Count - 1 ? 300 : 39;
            vh.card.LayoutParameters = layout;
        }


        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Header and empty holders receive the back, market and properties callbacks; plain
            // rows get null for those and keep only the card and region callbacks.
            if (viewType == HEADER_VIEW)
                return new CreateBusinessSelBuildingVh(inflater.Inflate(Resource.Layout.adapter_create_business_building, parent, false), OnBackBtnClick, OnMarketBtnClick, OnPropertiesBtnClick, OnCardClick, OnRegionClick);
            else if (viewType == EMPTY_VIEW)
                return new StructuresSelBuildingEmptyVh(inflater.Inflate(Resource.Layout.adapter_create_business_building_empty, parent, false), OnBackBtnClick, OnMarketBtnClick, OnPropertiesBtnClick);

            return new CreateBusinessSelBuildingVh(inflater.Inflate(Resource.Layout.adapter_create_business_structure, parent, false), null, null, null, OnCardClick, OnRegionClick);
        }

        public override int GetItemViewType(int position)
        {
            if (position == 0)
                return items.Count == 0 ? EMPTY_VIEW : HEADER_VIEW;
            return ROW_VIEW;
        }

        /// <summary>
        /// Never zero, so the empty view can appear: 0 items yields 1 row.
        /// </summary>
        public override int ItemCount => items.Count == 0 ? 1 : items.Count;
    }

    /// <summary>
    /// Holds the empty-state layout, which has only back, market and properties buttons, each wired
    /// to its callback when the view is found.
    /// </summary>
    class StructuresSelBuildingEmptyVh : RecyclerView.ViewHolder
    {
        public ImageView backBtn { get; set; }
        public Button marketBtn { get; set; }
        public Button propertiesBtn { get; set; }

        public StructuresSelBuildingEmptyVh(View itemView, Action backBtnClickListener, Action marketBtnClickListener, Action propertiesBtnClickListener) : base(itemView)
        {
            backBtn = itemView.FindViewById<ImageView>(Resource.Id.backBtn);
            marketBtn = itemView.FindViewById<Button>(Resource.Id.marketBtn);
            propertiesBtn = itemView.FindViewById<Button>(Resource.Id.propertiesBtn);

            if (backBtn != null)
            {
                backBtn.Click += (s, e) => {
                    backBtn.StartAnimation(new AlphaAnimation(1, 0.8f));
                    backBtnClickListener();
                };
            }

            if (marketBtn != null)
            {
                marketBtn.Click += (s, e) => {
                    marketBtn.StartAnimation(new AlphaAnimation(1, 0.8f));
                    marketBtnClickListener();
                };
            }

            if (propertiesBtn != null)
            {
                propertiesBtn.Click += (s, e) => {
                    propertiesBtn.StartAnimation(new AlphaAnimation(1, 0.8f));
                    propertiesBtnClickListener();
                };
            }
        }
    }
}
