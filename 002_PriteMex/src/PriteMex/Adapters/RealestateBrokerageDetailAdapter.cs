/*
 * Shows one residence and its visits in a RecyclerView. Position 0 is a header filled from the
 * residence, and positions 1 and up show items[position - 1]. When the visit list is empty the
 * adapter still reports two positions, so a "not found" row appears under the header.
 * GetItemViewType picks the kind of row from the position and the list size, OnCreateViewHolder
 * inflates the matching layout, and OnBindViewHolder fills it by testing the holder's concrete
 * type. Taps on a visit row's confirm button reach OnConfirmVisitationClick as an index into
 * items, not as an adapter position.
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
using static Android.Icu.Text.ListFormatter;
using static Android.Icu.Text.IDNA;
using static Android.Telecom.Call;
using static Android.Graphics.ColorMatrixColorFilter;
using static Android.Icu.Text.MessagePattern;
using static Android.Text.InputMethodRequest;
using static Android.Views.InputMethods.EditorInfo;
using static AndroidX.RecyclerView.Widget.RecyclerView;
using Activity = Android.App.Activity;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace PriteMex.Adapters
{
    class RealestateBrokerageDetailAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// View type codes returned by GetItemViewType and matched again in OnCreateViewHolder.
        /// </summary>
        private static readonly int HEADER_VIEW = 0;
        private static readonly int ROW_VIEW = 1;
        private static readonly int EMPTY_VIEW = 2;

        /// <summary>
        /// Called with the items index of the row whose confirm button was tapped. Each row holder
        /// receives this delegate when it is created, so it must be assigned before rows are first
        /// created; assigning it later does not reach holders that already exist.
        /// </summary>
        public Action<int> OnConfirmVisitationClick;
        protected LayoutInflater inflater;

        Context context;
        ResidenciaImobiliaria imovel;
        List<ResidenciaImobiliariaVisitacao> items;

        public RealestateBrokerageDetailAdapter(Context context, ResidenciaImobiliaria imovel, List<ResidenciaImobiliariaVisitacao> items)
        {
            this.context = context;
            this.imovel = imovel;
            this.items = items;

            inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Only swaps the list reference and calls no notify method, so the RecyclerView keeps
        /// showing the old rows until the caller triggers a notify such as NotifyDataSetChanged.
        /// </summary>
        public void UpdateItems(List<ResidenciaImobiliariaVisitacao> items)
        {
            this.items = items;
        }

        public override void OnBindViewHolder(ViewHolder holder, int position)
        {
            if (holder is RealestateBrokerageDetailHeaderVh)
            {
                RealestateBrokerageDetailHeaderVh vh = holder as RealestateBrokerageDetailHeaderVh;
                (holder as RealestateBrokerageDetailHeaderVh).buildingNameText.Text = "Residence #" + imovel.id_residencia.ToString().PadLeft(5, '0');
                vh.buildingTypeText.Text = imovel.dtipo_residencia;
                // Two decimals under the current culture, e.g. 5 gives "5.00%" where the decimal
                // separator is a dot.
                vh.realestateComissionText.Text = imovel.perc_comissao_imo.Value.ToString("N2") + "%";
                // A null sale price shows "-" and skips MaskHelper.ToMoney.
                vh.sellPriceText.Text = imovel.vr_venda == null ? "-" : MaskHelper.ToMoney((double)imovel.vr_venda, 1e5, false, "$ ");

                // Set visible on every header bind, whatever the layout's initial state is.
                vh.ratingText.Visibility = ViewStates.Visible;
                vh.ratingText.Text = imovel.pontuacao.Value.ToString("N1");
            }
            else if (holder is RealestateBrokerageDetailRowVh)
            {
                RealestateBrokerageDetailRowVh vh = holder as RealestateBrokerageDetailRowVh;
                // Minus one because the header takes position 0.
                ResidenciaImobiliariaVisitacao visit = items[position - 1];

                // Rows count down: with 3 visits, position 1 shows "03" and position 3 shows "01".
                // The label reads "Schedule" while dt_visitacao is null and "Visitation" once it
                // has a value.
                vh.visitorText.Text = (items.Count - position + 1).ToString().PadLeft(2, '0') + " - " + (visit.dt_visitacao == null ? "Schedule" : "Visitation");

                vh.createdAtText.Text = visit.created_at;
                // Both branches set both views, because holders are recycled and may still carry
                // the other state. Without feedback the confirm button is shown; once feedback
                // exists its text replaces the button.
                if (visit.feedback_msg == null)
                {
                    vh.feedbackText.Visibility = ViewStates.Gone;
                    vh.confirmVisitationBtn.Visibility = ViewStates.Visible;
                }
                else
                {
                    vh.feedbackText.Text = visit.feedback_msg;
                    vh.feedbackText.Visibility = ViewStates.Visible;
                    vh.confirmVisitationBtn.Visibility = ViewStates.Gone;
                }

                // The cast requires the card's parent in the row layout to be a LinearLayout. The
                // last row (position == items.Count) gets a 300 pixel bottom margin and every
                // other row gets 39. The margin is set in both cases so a recycled card does not
                // keep the larger one.
                LinearLayout.LayoutParams lp = (LinearLayout.LayoutParams) vh.card.LayoutParameters;
                lp.BottomMargin = position == items.Count ? 300 : 39;
                vh.card.LayoutParameters = lp;
            }
        }

        /// <summary>
        /// The header and empty layouts need no click wiring. Any other view type gets a visit row
        /// holder that captures the current OnConfirmVisitationClick.
        /// </summary>
        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == HEADER_VIEW)
            {
                return new RealestateBrokerageDetailHeaderVh(inflater.Inflate(Resource.Layout.elimobiliaria_details_header, parent, false));
            } else if (viewType == EMPTY_VIEW)
            {
                return new RealestateBrokerageDetailEmptyRowVh(inflater.Inflate(Resource.Layout.elimobiliaria_details_notfound, parent, false));
            }

            return new RealestateBrokerageDetailRowVh(inflater.Inflate(Resource.Layout.elimobiliaria_details_row, parent, false), OnConfirmVisitationClick);
        }


        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                return HEADER_VIEW;
            }
            else
            {
                // Every non-zero position maps to EMPTY_VIEW when the list is empty. Because
                // ItemCount is 2 in that case, this is only position 1.
                if (items.Count == 0 )
                {
                    return EMPTY_VIEW;
                } else
                {
                    return ROW_VIEW;
                }
            }
        }


        public override int ItemCount
        {
            get
            {
                // One extra position for the header, plus the empty row when there are no visits:
                // 0 visits gives 2, 4 visits gives 5.
                return items.Count == 0 ? 1 + 1 : items.Count + 1;
            }
        }

    }

    /// <summary>
    /// Holds the header's text views, looked up once when the holder is created.
    /// </summary>
    class RealestateBrokerageDetailHeaderVh : RecyclerView.ViewHolder
    {

        public TextView buildingNameText;
        public TextView buildingTypeText;
        public TextView ratingText;
        public TextView realestateComissionText;
        public TextView sellPriceText;

        public RealestateBrokerageDetailHeaderVh(View itemView) : base(itemView)
        {
            buildingNameText = itemView.FindViewById<TextView>(Resource.Id.building_name);
            buildingTypeText = itemView.FindViewById<TextView>(Resource.Id.building_type);
            ratingText = itemView.FindViewById<TextView>(Resource.Id.rating);
            realestateComissionText = itemView.FindViewById<TextView>(Resource.Id.realestate_comission);
            sellPriceText = itemView.FindViewById<TextView>(Resource.Id.sell_price);
        }
    }

    class RealestateBrokerageDetailRowVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView visitorText;
        public TextView feedbackText;
        public TextView createdAtText;
        public Button confirmVisitationBtn;

        /// <summary>
        /// The click handler reads Position when the tap happens, so a recycled holder reports the
        /// row it shows now. Subtracting one turns the adapter position into the items index.
        /// </summary>
        public RealestateBrokerageDetailRowVh(View itemView, Action<int> confirmVisitationClickListener) : base(itemView)
        {
            card = itemView.FindViewById<CardView>(Resource.Id.card);
            visitorText = ItemView.FindViewById<TextView>(Resource.Id.visitor);
            feedbackText = ItemView.FindViewById<TextView>(Resource.Id.feedback);
            createdAtText = ItemView.FindViewById<TextView>(Resource.Id.created_at);
            confirmVisitationBtn = ItemView.FindViewById<Button>(Resource.Id.confirm_visitation_btn);


            confirmVisitationBtn.Click += (e, i) => {
                // AlphaAnimation(1, 0.8f) slightly fades the button as tap feedback. No duration
                // is set here.
                confirmVisitationBtn.StartAnimation(new AlphaAnimation(1, 0.8f));
                confirmVisitationClickListener(Position - 1);
            };
        }
    }

    
    /// <summary>
    /// Only wraps the inflated "not found" layout; nothing is bound into it.
    /// </summary>
    class RealestateBrokerageDetailEmptyRowVh : RecyclerView.ViewHolder
    {
        public RealestateBrokerageDetailEmptyRowVh(View itemView) : base(itemView)
        {
        }
    }

}
