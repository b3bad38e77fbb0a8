/*
 * Lists residence offers below a header that holds a horizontal filter strip. Position 0 is the
 * header, built from filters and selectedFilter, and each later position shows items[position - 1]
 * as an offer card. Both callbacks report indexes: OnFilterClick gets the tapped filter's index
 * from the inner list, and OnCardClick gets the offer's index in items. UpdateItems swaps the
 * offers and the selected filter together, so the next header bind shows the new choice and
 * scrolls to it.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text.Style;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;
using PriteMex.Helpers;
using PriteMex.Models;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Java.Lang;
using static Android.Icu.Text.ListFormatter;
using static Android.Icu.Text.IDNA;
using static Android.Telecom.Call;
using static Android.Graphics.ColorMatrixColorFilter;
using static Android.Icu.Text.MessagePattern;
using static Android.Text.InputMethodRequest;
using static Android.Views.InputMethods.EditorInfo;
using static AndroidX.RecyclerView.Widget.RecyclerView;
using Activity = Android.App.Activity;
using Android.Graphics.Drawables.Shapes;
using static Android.Graphics.Canvas;
using AndroidX.RecyclerView.Widget;
using static AndroidX.RecyclerView.Widget.RecyclerView;
using AndroidX.RecyclerView.Widget.Helper;
using Android.Media;
using Android.Support.V4.Media;
using Fragment = AndroidX.Fragment.App.Fragment;


namespace PriteMex.Adapters
{
    class RealestateCaptationOffersAdapter : RecyclerView.Adapter
    {
        private static readonly int HEADER_VIEW = 0;
        private static readonly int ROW_VIEW = 1;

        /// <summary>
        /// Receives the tapped offer's index in items. Each offer holder captures it when created,
        /// so it must be assigned before the list is first shown.
        /// </summary>
        public Action<int> OnCardClick;

        /// <summary>
        /// Receives the filter position reported by FilterListAdapter's ItemClick.
        /// </summary>
        public Action<int> OnFilterClick;

        protected LayoutInflater inflater;

        Context context;
        List<ResidenciaImobiliaria> items;
        List<Filtro> filters;

        /// <summary>
        /// Passed to a new FilterListAdapter on every header bind. Its id_filtro also decides
        /// whether and where the strip scrolls.
        /// </summary>
        Filtro selectedFilter;

        public RealestateCaptationOffersAdapter(Context context, List<ResidenciaImobiliaria> items, List<Filtro> filters, Filtro selectedFilter)
        {
            this.context = context;
            this.items = items;
            this.filters = filters;
            this.selectedFilter = selectedFilter;

            inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Replaces both references without notifying the RecyclerView. A notify call is still
        /// needed before the header and rows rebind.
        /// </summary>
        public void UpdateItems(List<ResidenciaImobiliaria> items, Filtro selectedFilter)
        {
            this.items = items;
            this.selectedFilter = selectedFilter;
        }

        public override void OnBindViewHolder(ViewHolder holder, int position)
        {
            if (holder is RealestateCaptationHeaderVh)
            {
                RealestateCaptationHeaderVh vh = holder as RealestateCaptationHeaderVh;

                // A new inner adapter and layout manager are built on each header bind, so the
                // strip always reflects the current selectedFilter. The lambda reads OnFilterClick
                // at tap time, so the field must be set by then.
                var adapter = new FilterListAdapter((Activity) context, filters, selectedFilter);
                adapter.ItemClick += (object s, int pos) => { OnFilterClick(pos); };

                vh.filterList.SetLayoutManager(new LinearLayoutManager(context, (int)Orientation.Horizontal, false));
                vh.filterList.SetAdapter(adapter);

                // Only an id above zero counts as a selection. The strip then scrolls to the chip
                // before the selected one so that neighbour stays in view: a selection at index 3
                // scrolls to 2, and index 0 falls back to 0.
                if (selectedFilter.id_filtro > 0)
                {
                    int filterPos = filters.FindIndex(x => x.id_filtro == selectedFilter.id_filtro);
                    int scrollPos = filterPos - 1 > -1 ? filterPos - 1 : filterPos;
                    vh.filterList.ScrollToPosition(scrollPos);
                }
                
            }
            else
            {
                RealestateCaptationOfferVh vh = holder as RealestateCaptationOfferVh;
                // Minus one skips the header at position 0.
                ResidenciaImobiliaria item = items[position - 1];

                // Same five-digit zero padding as the header text elsewhere: id 7 shows "Residence
                // #00007".
                vh.buildingNameText.Text = "Residence #" + item.id_residencia.ToString().PadLeft(5, '0');
                vh.buildingTypeText.Text = item.dtipo_residencia;
                // dregiao must not be null here. Every "Zona" in it is shortened to "Zn", so "Zona
                // Sul" becomes "Zn Sul".
                vh.regionText.Text = item.dregiao.Replace("Zona", "Zn");
                vh.buildAreaText.Text = item.area_util_construida.ToString() + " m²";
                // Uses the singular for counts of 1 or less: 1 gives "1 bed" and 3 gives "3 beds".
                // Baths follow the same rule.
                vh.buildBedsText.Text = item.qtde_quartos.ToString() + (item.qtde_quartos > 1 ? " beds" : " bed");
                vh.buildBathsText.Text = item.qtde_banheiros.ToString() + (item.qtde_banheiros > 1 ? " baths" : " bath");
                // A null suggested price shows "-" instead of a formatted amount.
                vh.suggestedPriceText.Text = item.preco_sugerido == null ? "-" : MaskHelper.ToMoney((double)item.preco_sugerido, 1e5, false, "$ ");

                // Each branch sets all three views, so a recycled card never mixes a rating with
                // the "undefined" label. A rating shows one decimal, e.g. 4 becomes "4.0".
                if(item.pontuacao == null)
                {
                    vh.buildConditionUndefinedText.Visibility = ViewStates.Visible;
                    vh.ratingImg.Visibility = ViewStates.Gone;
                    vh.ratingText.Visibility = ViewStates.Gone;
                }
                else
                {
                    vh.buildConditionUndefinedText.Visibility = ViewStates.Gone;
                    vh.ratingImg.Visibility = ViewStates.Visible;
                    vh.ratingText.Visibility = ViewStates.Visible;
                    vh.ratingText.Text = item.pontuacao.Value.ToString("N1");
                }
            }
        }

        /// <summary>
        /// Any type other than HEADER_VIEW gets an offer card wired to the current OnCardClick.
        /// </summary>
        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == HEADER_VIEW)
            {
                return new RealestateCaptationHeaderVh(inflater.Inflate(Resource.Layout.elimobiliaria_captation_header, parent, false));
            }
            return new RealestateCaptationOfferVh(inflater.Inflate(Resource.Layout.elimobiliaria_captation_offer, parent, false), OnCardClick);
        }


        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                return HEADER_VIEW;
            }
            else
            {
                return ROW_VIEW;
            }
        }


        public override int ItemCount
        {
            get
            {
                // Always one more than the offer count, so an empty list shows only the header.
                return items.Count + 1;
            }
        }

    }

    class RealestateCaptationHeaderVh : RecyclerView.ViewHolder
    {
        public RecyclerView filterList;

        public RealestateCaptationHeaderVh(View itemView) : base(itemView)
        {
            filterList = ItemView.FindViewById<RecyclerView>(Resource.Id.filter_list);
        }

    }

    class RealestateCaptationOfferVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView buildingNameText;
        public TextView buildingTypeText;
        public TextView regionText;
        public TextView buildAreaText;
        public TextView buildBedsText;
        public TextView buildBathsText;
        public TextView buildConditionUndefinedText;
        public ImageView ratingImg;
        public TextView ratingText;
        public TextView suggestedPriceText;

        public RealestateCaptationOfferVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            buildingNameText = ItemView.FindViewById<TextView>(Resource.Id.building_name);
            buildingTypeText = ItemView.FindViewById<TextView>(Resource.Id.building_type);
            regionText = ItemView.FindViewById<TextView>(Resource.Id.region);
            buildAreaText = ItemView.FindViewById<TextView>(Resource.Id.building_area);
            buildBedsText = ItemView.FindViewById<TextView>(Resource.Id.qtd_beds);
            buildBathsText = ItemView.FindViewById<TextView>(Resource.Id.qtd_bath);
            buildConditionUndefinedText = ItemView.FindViewById<TextView>(Resource.Id.building_condition_undefined);
            ratingImg = ItemView.FindViewById<ImageView>(Resource.Id.rating_img);
            ratingText = ItemView.FindViewById<TextView>(Resource.Id.rating);
            suggestedPriceText = ItemView.FindViewById<TextView>(Resource.Id.suggested_price);


            // Position is read at tap time and reduced by one for the header, which gives the
            // items index passed to the listener.
            card.Click += (e, i) => {
                card.StartAnimation(new AlphaAnimation(1f, 0.8f));
                cardClickListener(Position - 1);
            };
        }
    }
}
