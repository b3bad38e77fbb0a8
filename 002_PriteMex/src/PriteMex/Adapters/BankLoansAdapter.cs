/*
 * Shows three fixed summary cards for bank loans, one each for credit lines, proposals and
 * contracts, and each card tells how many of that kind exist. The position decides the card type.
 * The type decides which layout is inflated and which wording is bound. A tap reports the card
 * type, not the position, through OnCardClick. The three counts are set only by the constructor,
 * and no method changes them later.
 */
using System;

using Android.Content;
using Android.Graphics;
using AndroidX.CardView.Widget;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using Android.App;

namespace PriteMex.Adapters
{
    class BankLoansAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// View type ids. Each one equals the position where GetItemViewType places that card.
        /// </summary>
        public static readonly int CREDIT_LINES_CARD_VIEW = 0;
        public static readonly int PROPOSALS_CARD_VIEW = 1;
        public static readonly int CONTRACTS_CARD_VIEW = 2;

        /// <summary>
        /// OnCreateViewHolder reads this and hands it to each new holder, so it must be assigned
        /// before the RecyclerView creates holders. A holder made earlier keeps the delegate it was
        /// given.
        /// </summary>
        public Action<int> OnCardClick;
        protected LayoutInflater inflater;
        Context context;
        int creditLinesCount;
        int proposalsCount;
        int contractsCount;

        
        public BankLoansAdapter(Context context, int creditLinesCount, int proposalsCount, int contractsCount)
        {
            this.context = context;
            this.creditLinesCount = creditLinesCount;
            this.proposalsCount = proposalsCount;
            this.contractsCount = contractsCount;

            inflater = LayoutInflater.FromContext(context);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is BankLoansVh)
            {
                var vh = holder as BankLoansVh;

                var viewType = this.GetItemViewType(position);

                // The singular form is used only for exactly one: 1 gives "1 credit line", and 0
                // gives "0 credit lines".
                if (viewType == CREDIT_LINES_CARD_VIEW)
                    vh.offersText.Text = this.creditLinesCount.ToString() + (this.creditLinesCount == 1 ? " credit line" : " credit lines");

                else if (viewType == PROPOSALS_CARD_VIEW)
                    vh.offersText.Text = this.proposalsCount.ToString() + (this.proposalsCount == 1 ? " proposal" : " proposals");
                else
                    vh.offersText.Text = this.contractsCount.ToString() + (this.contractsCount == 1 ? " contract" : " contracts");
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView;
            if (viewType == CREDIT_LINES_CARD_VIEW)
                itemView = inflater.Inflate(Resource.Layout.bank_loans_card_view, parent, false);
            else if (viewType == PROPOSALS_CARD_VIEW)
                itemView = inflater.Inflate(Resource.Layout.bank_loans_proposals_card_view, parent, false);
            else
                itemView = inflater.Inflate(Resource.Layout.bank_loans_contracts_card_view, parent, false);

            // The view type is passed along so a tap reports which kind of card was touched.
            return new BankLoansVh(itemView, viewType, OnCardClick);
        }

        public override int GetItemViewType(int position)
        {
            // Position 0 is credit lines and position 1 is proposals. Every later position is
            // contracts.
            if (position == 0)
                return CREDIT_LINES_CARD_VIEW;
            else if (position == 1)
                return PROPOSALS_CARD_VIEW;
            else
                return CONTRACTS_CARD_VIEW;
        }

        /// <summary>
        /// With no credit lines there are only two items, at positions 0 and 1. So the credit-lines
        /// and proposals cards are shown, and the contracts card is not.
        /// </summary>
        public override int ItemCount => this.creditLinesCount > 0 ? 3 : 2;
    }

    class BankLoansVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public TextView offersText;

        public BankLoansVh(View itemView, int viewType, Action<int> cardClickListener) : base(itemView)
        {
            card = this.ItemView.FindViewById<CardView>(Resource.Id.card_view);
            offersText = this.ItemView.FindViewById<TextView>(Resource.Id.bank_loans_offers_textView);

            card.Click += (e, i) =>
            {
                // Fades the card from full opacity to 0.8 as tap feedback, then runs the callback.
                card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1, (float)0.8));
                cardClickListener(viewType);
            };
        }
    }
}
