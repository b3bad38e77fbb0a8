/*
 * Builds the chains screen. Position 0 is always a header with back and add buttons, followed
 * either by an empty-state row or by one card per RedeEmpresa. Each chain card shows name,
 * segment, company count and balance, and hosts a nested RecyclerView driven by a fresh
 * ChainBusinessListAdapter over that chain's companies. Because of the header, adapter positions
 * run one ahead of item indices, both when binding and in the position a card click reports to
 * OnCardClick. Tapping the nested add row starts ChainAddBusinessActivity with the chain's id and
 * the chain serialized to JSON.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Activities;
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
namespace PriteMex.Adapters
{
    class ChainListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Codes for the header and the empty state. Chain rows use the base class's default view
        /// type, which matches neither code.
        /// </summary>
        private static readonly int HEADER_VIEW = 1;
        private static readonly int EMPTY_LIST_VIEW = 2;

        /// <summary>
        /// These three delegates are read in OnCreateViewHolder and captured by the holders, so
        /// they need to be set before the list first creates its rows.
        /// </summary>
        public Action OnBackBtnClick;
        public Action OnAddBtnClick;
        public Action<int> OnCardClick;

        protected LayoutInflater inflater;
        
        private Context context;
        private List<RedeEmpresa> items;

        public ChainListAdapter(Context context, List<RedeEmpresa> items)
        {
            this.context = context;
            this.items = items;

            inflater = LayoutInflater.From(context);
        }

        /// <summary>
        /// Swaps the list reference. ItemCount and binding use the new list once the RecyclerView
        /// rebinds.
        /// </summary>
        public void UpdateItems(List<RedeEmpresa> items)
        {
            this.items = items;
        }

        #region "ADAPTER/VIEW HOLDER VIRTUAL METHODS"

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is ChainsListHeaderVh)
            {
                // O header não possui nenhum setData
            }
            else if (holder is ChainsListRowVh)
            {
                var vh = holder as ChainsListRowVh;

                // Offset by the header: position 1 binds items[0].
                var item = items[position - 1];

                // Only the first chain card shows the header background. On the other cards it is
                // Invisible, which still occupies its layout space.
                vh.headerBg.Visibility = position == 1 ? ViewStates.Visible : ViewStates.Invisible;
                vh.card.Visibility = ViewStates.Visible;

                vh.nameText.Text = item.drede;
                vh.segmentText.Text = "Chain / " + item.dramo_atividade;
                // Singular for exactly one company: 1 gives "1 company", while 0 and 2 give "0
                // companies" and "2 companies".
                vh.companiesCountText.Text = item.empresas.Count.ToString() + " compan" + (item.empresas.Count != 1 ? "ies" : "y");
                vh.chainBalanceText.Text = MaskHelper.ToMoney(item.dinheiro, 1000, false, "$ ");

                // A new nested adapter and layout manager are built on each bind, so a recycled
                // card always shows the companies of the chain now bound to it.
                var adapter = new ChainBusinessListAdapter(context, item.empresas);

                // The handler captures this chain's item, so the activity receives the chain that
                // the add row belongs to.
                adapter.OnAddBusinessClick += () =>
                {
                    var intent = new Intent(context, typeof(ChainAddBusinessActivity));
                    intent.PutExtra("id_rede", item.id_rede);
                    intent.PutExtra("json", JsonConvert.SerializeObject(item));
                    context.StartActivity(intent);
                };

                vh.businessList.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Vertical, false));
            
                vh.businessList.SetAdapter(adapter);

                // The last chain card gets a 300 bottom margin and the others 39; e.g. with 3
                // chains, position 3 is last. The cast requires the card's layout params to be
                // FrameLayout params.
                var layout = (FrameLayout.LayoutParams) vh.card.LayoutParameters;
                layout.BottomMargin = position == items.Count ? 300 : 39;
                vh.card.LayoutParameters = layout;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == HEADER_VIEW)
            {
                return new ChainsListHeaderVh(inflater.Inflate(Resource.Layout.view_chain_list_header, parent, false), OnBackBtnClick, OnAddBtnClick);
            }
            else if (viewType == EMPTY_LIST_VIEW)
            {
                return new ChainsListEmptyVh(inflater.Inflate(Resource.Layout.view_chain_list_empty_row, parent, false));
            }

            return new ChainsListRowVh(inflater.Inflate(Resource.Layout.view_chain_list_row, parent, false), OnCardClick);
        }

        public override int GetItemViewType(int position)
        {
            // Header first, then the empty row when there are no chains. When chains exist, every
            // other position falls to the base view type.
            if (position == 0) return HEADER_VIEW;
            else if (items.Count == 0) return EMPTY_LIST_VIEW;
            else return base.GetItemViewType(position);
        }

        /// <summary>
        /// An empty list gives 2 rows (header and empty state). Otherwise the count is chains plus
        /// the header, e.g. 3 chains give 4 rows.
        /// </summary>
        public override int ItemCount => items.Count == 0 ? 2 : items.Count + 1;
        #endregion
    }

    class ChainsListEmptyVh : RecyclerView.ViewHolder
    {
        public ChainsListEmptyVh(View itemView) : base(itemView) { }
    }

    class ChainsListHeaderVh : RecyclerView.ViewHolder
    {
        public ImageView backBtn { get; set; }
        public ImageView addBtn { get; set; }

        public ChainsListHeaderVh(View itemView, Action backBtnClickListener, Action addBtnClickListener) : base(itemView)
        {
            backBtn = itemView.FindViewById<ImageView>(Resource.Id.backBtn);
            addBtn = itemView.FindViewById<ImageView>(Resource.Id.addtBtn);

            // Each button is wired only when the inflated header layout contains it.
            if (backBtn != null)
            {
                backBtn.Click += (e, i) =>
                {
                    // Animação de clique no botão
                    backBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));

                    backBtnClickListener();
                };
            }

            if (addBtn != null)
            {
                addBtn.Click += (e, i) =>
                {
                    // Animação de clique no botão
                    addBtn.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));

                    addBtnClickListener();
                };
            }
        }
    }

    class ChainsListRowVh : RecyclerView.ViewHolder
    {
        public CardView card { get; set; }
        public View headerBg { get; set; }

        public TextView nameText { get; set; }
        public TextView segmentText { get; set; }
        public TextView companiesCountText { get; set; }
        public TextView chainBalanceText { get; set; }

        public RecyclerView businessList { get; set; }

        public ChainsListRowVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = itemView.FindViewById<CardView>(Resource.Id.card);
            headerBg = itemView.FindViewById<View>(Resource.Id.headerBg);

            nameText = itemView.FindViewById<TextView>(Resource.Id.nameText);
            segmentText = itemView.FindViewById<TextView>(Resource.Id.segmentText);

            companiesCountText = itemView.FindViewById<TextView>(Resource.Id.companiesCountText);
            chainBalanceText = itemView.FindViewById<TextView>(Resource.Id.chainBalanceText);

            businessList = itemView.FindViewById<RecyclerView>(Resource.Id.businessList);

            // LayoutPosition counts the header, so the listener gets 1 for the first chain.
            card.Click += (e, i) =>
            {
                // Animação de clique no botão
                card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));

                cardClickListener(LayoutPosition);
            };
        }
    }
}
