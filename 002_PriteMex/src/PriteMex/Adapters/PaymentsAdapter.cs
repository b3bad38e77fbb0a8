/*
 * Shows exactly two summary cards in a RecyclerView: position 0 is the payment methods card and
 * position 1 is the checkouts card. GetItemViewType maps each position to a view type.
 * OnCreateViewHolder picks the layout by that type and passes OnCardClick to PaymentsVh, and
 * OnBindViewHolder writes the matching count. The counts are fixed at construction. The holder
 * captures the OnCardClick value that exists when it is created, so the action must be assigned
 * before the list lays out its cards.
 */
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using PriteMex.Models;
using System;

namespace PriteMex.Adapters
{
    class PaymentsAdapter : RecyclerView.Adapter
    {
        public Action<int> OnCardClick;

        /// <summary>
        /// These two values decide which layout is inflated, and they are also what OnCardClick
        /// receives when a card is tapped.
        /// </summary>
        public static readonly int METHODS_CARD_VIEW = 1;
        public static readonly int CHECKOUTS_CARD_VIEW = 2;

        protected LayoutInflater inflater;
        private Context context;

        int methodsCount;
        int checkoutsCount;

        public PaymentsAdapter(Context context, int methodsCount, int checkoutsCount)
        {
            this.context = context;
            this.methodsCount = methodsCount;
            this.checkoutsCount = checkoutsCount;
            this.inflater = LayoutInflater.FromContext(context);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            PaymentsVh itemHolder = holder as PaymentsVh;
            int viewType = GetItemViewType(position);

            if (viewType == METHODS_CARD_VIEW)
            {
                // For example, 1 gives "1 method" and 0 gives "0 methods".
                itemHolder.countText.Text = methodsCount.ToString() + (methodsCount == 1 ? " method" : " methods");
            }
            else if (viewType == CHECKOUTS_CARD_VIEW)
            {
                itemHolder.countText.Text = checkoutsCount.ToString() + (checkoutsCount == 1 ? " checkout" : " checkouts");
            }

        }

        // Create new views (invoked by the layout manager)
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent,
                int viewType)
        {
            View view;

            if(viewType == METHODS_CARD_VIEW)
            {
                view = inflater.Inflate(Resource.Layout.payments_method_card_view, parent, false);
            }
            else
            {
                // Any view type other than METHODS_CARD_VIEW gets the checkout layout.
                view = inflater.Inflate(Resource.Layout.payments_checkout_card_view, parent, false);
            }


            return new PaymentsVh(view, viewType, OnCardClick);
        }

        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                return METHODS_CARD_VIEW;
            }
            else
            {
                return CHECKOUTS_CARD_VIEW;
            }
        }

        public override int ItemCount
        {
            get
            {
                // The count is fixed at two, so positions 0 and 1 are the only ones ever bound.
                return 2;
            }
        }
    }
}
