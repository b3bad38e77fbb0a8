/*
 * Shows a single summary card in a RecyclerView with the number of buildings. ItemCount is 1 and
 * every position maps to BUILDINGS_CARD_VIEW. OnCreateViewHolder therefore always inflates the
 * buildings card and hands it the parameterless OnCardClick, which must be set before the card is
 * created.
 */
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using System;

namespace PriteMex.Adapters
{
    class RealestateAssetsAdapter : RecyclerView.Adapter
    {
        public Action OnCardClick;

        public static readonly int BUILDINGS_CARD_VIEW = 1;

        protected LayoutInflater inflater;
        private Context context;

        int buildingsCount;


        public RealestateAssetsAdapter(Context context, int buildingsCount)
        {
            this.context = context;
            this.buildingsCount = buildingsCount;
            this.inflater = LayoutInflater.FromContext(context);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Only a buildings holder gets text; the type check keeps other holders from being
            // cast.
            if (holder is RealestateAssetsBuildingsVh)
            {
                (holder as RealestateAssetsBuildingsVh).buildingText.Text = buildingsCount.ToString()+ (buildingsCount == 1 ? " property" : " properties");
            }


        }

        // Create new views (invoked by the layout manager)
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent,
                int viewType)
        {
            var view = inflater.Inflate(Resource.Layout.realestate_assets_buildings_card_view, parent, false);
            return new RealestateAssetsBuildingsVh(view, OnCardClick);            

        }

        public override int GetItemViewType(int position)
        {
            return BUILDINGS_CARD_VIEW;
        }

        public override int ItemCount
        {
            get
            {
                return 1;
            }
        }
    }
}
