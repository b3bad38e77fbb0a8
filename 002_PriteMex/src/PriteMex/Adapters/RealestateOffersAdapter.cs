/*
 * Shows summary cards for the kinds of real estate offers. An auctions card appears first only
 * when disputingCount is above zero, followed by the captation, brokerage, buy and sell cards.
 * GetItemViewType shifts every position by one when the auctions card is present.
 * OnCreateViewHolder inflates the layout for each type and passes OnCardClick, and
 * OnBindViewHolder writes the matching count. Clicks report the view type constant, so listeners
 * receive a card kind rather than a position.
 */
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using System;

namespace PriteMex.Adapters
{
    class RealestateOffersAdapter : RecyclerView.Adapter
    {
        public Action<int> OnCardClick;

        /// <summary>
        /// The values follow display order, so when the auctions card is shown each position equals
        /// its view type.
        /// </summary>
        public static readonly int DISPUTING_CARD_VIEW = 0;
        public static readonly int CAPTATION_CARD_VIEW = 1;
        public static readonly int BROKERAGE_CARD_VIEW = 2;
        public static readonly int BUY_CARD_VIEW = 3;
        public static readonly int SELL_CARD_VIEW = 4;

        protected LayoutInflater inflater;
        private Context context;
        int disputingCount;
        int captationCount;
        int brokingCount;
        int buyCount;
        int sellCount;


        /// <summary>
        /// disputingCount is the last constructor argument even though its card comes first.
        /// </summary>
        public RealestateOffersAdapter(Context context, int captationCount, int brokingCount, int buyCount, int sellCount, int disputingCount)
        {
            this.context = context;
            this.disputingCount = disputingCount;
            this.captationCount = captationCount;
            this.brokingCount = brokingCount;
            this.buyCount = buyCount;
            this.sellCount = sellCount;
            this.inflater = LayoutInflater.FromContext(context);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The type is recomputed from the position. It matches the holder's layout because the
            // counts never change after construction.
            RealestateOffersVh itemHolder = holder as RealestateOffersVh;
            int viewType = GetItemViewType(position);

            if (viewType == DISPUTING_CARD_VIEW)
            {
                // For example, 1 gives "1 auction" and 0 gives "0 auctions".
                itemHolder.offersText.Text = disputingCount.ToString() + (disputingCount == 1 ? " auction" : " auctions");
            }
            else if (viewType == CAPTATION_CARD_VIEW)
            {
                itemHolder.offersText.Text = captationCount.ToString() + (captationCount == 1 ? " offer" : " offers");
            }
            else if (viewType == BROKERAGE_CARD_VIEW)
            {
                itemHolder.offersText.Text = brokingCount.ToString() + (brokingCount == 1 ? " offer" : " offers");
            }
            else if (viewType == BUY_CARD_VIEW)
            {
                itemHolder.offersText.Text = buyCount.ToString() + (buyCount == 1 ? " offer" : " offers");
            }
            else
            {
                // The remaining type is SELL_CARD_VIEW.
                itemHolder.offersText.Text = sellCount.ToString() + (sellCount == 1 ? " offer" : " offers");

            }

        }

        // Create new views (invoked by the layout manager)
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent,
                int viewType)
        {
            View view;

            if (viewType == DISPUTING_CARD_VIEW)
            {
                view = inflater.Inflate(Resource.Layout.realestate_disputing_card_view, parent, false);
            }
            else if (viewType == CAPTATION_CARD_VIEW)
            {
                view = inflater.Inflate(Resource.Layout.realestate_captation_card_view, parent, false);
            }
            else if (viewType == BROKERAGE_CARD_VIEW)
            {
                view = inflater.Inflate(Resource.Layout.realestate_brokerage_card_view, parent, false);
            }
            else if (viewType == BUY_CARD_VIEW)
            {
                view = inflater.Inflate(Resource.Layout.realestate_buy_card_view, parent, false);
            }
            else
            {
                // SELL_CARD_VIEW and any unknown type both get the sell layout.
                view = inflater.Inflate(Resource.Layout.realestate_sell_card_view, parent, false);
            }


            return new RealestateOffersVh(view, viewType, OnCardClick);
        }

        /// <summary>
        /// With disputingCount 0, positions 0 to 3 map to types 1 to 4. With disputingCount 2,
        /// positions 0 to 4 map to types 0 to 4. ItemCount keeps the position below 4 when there
        /// are no auctions.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                if (disputingCount <= 0)
                {
                    return CAPTATION_CARD_VIEW;
                }
                else
                {
                    return DISPUTING_CARD_VIEW;
                }
            }
            else if (position == 1)
            {
                if (disputingCount <= 0)
                {
                    return BROKERAGE_CARD_VIEW;
                }
                else
                {
                    return CAPTATION_CARD_VIEW;
                }
            }
            else if (position == 2)
            {
                if (disputingCount <= 0)
                {
                    return BUY_CARD_VIEW;
                }
                else
                {
                    return BROKERAGE_CARD_VIEW;
                }

            }
            else if (position == 3)
            {
                if (disputingCount <= 0)
                {
                    return SELL_CARD_VIEW;
                }
                else
                {
                    return BUY_CARD_VIEW;
                }
            }
            else
            {
                // Position 4 exists only when auctions are shown, and it is the sell card.
                return SELL_CARD_VIEW;
            }

        }

        public override int ItemCount
        {
            get
            {
                // Zero or negative counts both hide the auctions card, leaving four cards.
                if (disputingCount <= 0)
                {
                    return 4;
                }

                return 5;
            }
        }
    }
}
