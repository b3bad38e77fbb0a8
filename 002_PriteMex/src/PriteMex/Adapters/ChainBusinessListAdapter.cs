/*
 * Renders the companies of one chain as rows. While the chain has fewer than four companies, an
 * add-company row is appended; when it has none, an empty-state row comes first, followed by the
 * add row. GetItemViewType and ItemCount together decide which of the three holders each position
 * gets. Company rows show name, segment and balance, and load an avatar and a border through Glide
 * from the company's equipped inventory cosmetics. The add row's click calls OnAddBusinessClick,
 * whose value is captured when that holder is created, so it must be set before then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Load.Resource.Bitmap;
using PriteMex.Activities;
using PriteMex.Helpers;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    class ChainBusinessListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// View type codes shared by GetItemViewType and OnCreateViewHolder. A new row kind needs a
        /// code here and a branch in both methods.
        /// </summary>
        static readonly int EMPTY_LIST_VIEW = 1;
        static readonly int BUSINESS_VIEW = 2;
        static readonly int BUSINESS_ADD = 3;

        public Action OnAddBusinessClick;

        private Context context;
        private List<Empresa> items;
        protected LayoutInflater inflater;

        public ChainBusinessListAdapter(Context context, List<Empresa> items)
        {
            this.context = context;
            this.items = items;

            inflater = LayoutInflater.From(context);
        }

        /// <summary>
        /// An empty list gives 2 rows (empty state and add). One to three companies get one
        /// trailing add row, e.g. 3 companies give 4 rows. Four or more show only the companies,
        /// e.g. 4 give 4 rows.
        /// </summary>
        public override int ItemCount => items.Count == 0 ? 2 : items.Count + (items.Count >= 4 ? 0 : 1);

        public override long GetItemId(int position) => position;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is ChainBusinessRowVh)
            {
                var vh = holder as ChainBusinessRowVh;

                var item = items[position];

                vh.businessNameText.Text = item.nome_fantasia;
                vh.segmentText.Text = item.dramo_atividade;
                vh.companyBalanceText.Text = MaskHelper.ToMoney(item.dinheiro, 1000, false, "$ ");

                // Only cosmetics with equipped == 1 count, and the first match of each kind wins.
                // inventario must be non-null for these lookups.
                var avatar = item.inventario.FirstOrDefault(x => x.equipped == 1 && x.item.dtipo_cosmetico == "Avatars");
                var border = item.inventario.FirstOrDefault(x => x.equipped == 1 && x.item.dtipo_cosmetico == "Borders");

                // Se não tiver avatar, define o padrão. Caso contrário joga o custom
                if (avatar == null)
                {
                    // The default avatar file name is the first two lowercase letters of the trade
                    // name, e.g. "Acme" gives "ac". A name shorter than two characters makes
                    // Substring throw.
                    var url = item.nome_fantasia.ToLower().Substring(0, 2);

                    Glide.With(context).Load("https://i0.wp.com/cdn.auth0.com/avatars/" + url + ".png?ssl=1").Transform(new RoundedCorners(15)).Into(vh.businessImg);
                }
                else
                {
                    // Custom avatars are fetched from the cosmetics asset path, using valor_efeito
                    // as the file name, with corners rounded by a 15 pixel radius.
                    Glide.With(context).Load("https://cdn.assets.example/cosmeticos/" + avatar.item.valor_efeito).Transform(new RoundedCorners(15)).Into(vh.businessImg);
                }

                // Se não tiver borda, remove a borda atual
                if (border == null)
                {
                    // Both views are reset because holders are recycled. Without this, a border
                    // from a previously bound company would remain.
                    vh.businessBorderImg.SetImageResource(0);
                    vh.businessImg.SetBackgroundResource(Resource.Drawable.border);
                }
                else
                {
                    // An img effect clears the avatar's background and draws the border image on
                    // the overlay view. A hex effect clears the overlay and colours the avatar's
                    // background with the parsed value, e.g. "#FF8800". A string Color.ParseColor
                    // cannot read throws.
                    if (border.item.tipo_efeito == "img")
                    {
                        vh.businessImg.SetBackgroundResource(0);
                        Glide.With(context).Load("https://cdn.assets.example/cosmeticos/" + border.item.valor_efeito).Into(vh.businessBorderImg);
                    }
                    else if (border.item.tipo_efeito == "hex")
                    {
                        vh.businessBorderImg.SetImageResource(0);
                        vh.businessImg.SetBackgroundResource(Resource.Drawable.border);
                        vh.businessImg.SetBackgroundColor(Color.ParseColor(border.item.valor_efeito));
                    }
                }
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == EMPTY_LIST_VIEW)
            {
                return new ChainBusinessEmptyListRowVh(inflater.Inflate(Resource.Layout.view_chain_business_list_empty_row, parent, false));
            }
            else if (viewType == BUSINESS_ADD)
            {
                return new ChainBusinessEmptyListAddVh(inflater.Inflate(Resource.Layout.view_chain_business_list_add_row, parent, false), OnAddBusinessClick);
            }

            return new ChainBusinessRowVh(inflater.Inflate(Resource.Layout.view_chain_business_list_row, parent, false));
        }

        public override int GetItemViewType(int position)
        {
            // Position 0 of an empty list is the empty state, positions inside the list are
            // companies, and anything past the end is the add row. For example, position 1 of an
            // empty list, or position 3 of a three-company list, is the add row.
            if (position == 0 && items.Count == 0) return EMPTY_LIST_VIEW;
            else if (position < items.Count) return BUSINESS_VIEW;
            else return BUSINESS_ADD;
        }

        class ChainBusinessEmptyListRowVh : RecyclerView.ViewHolder
        {
            public ChainBusinessEmptyListRowVh(View itemView) : base(itemView)
            {

            }
        }

        class ChainBusinessEmptyListAddVh : RecyclerView.ViewHolder
        {
            public TextView addBusinessText { get; set; }

            /// <summary>
            /// The click fades the text to 0.8 alpha and then calls the listener captured at
            /// construction.
            /// </summary>
            public ChainBusinessEmptyListAddVh(View itemView, Action addBusinessListener) : base(itemView)
            {
                addBusinessText = itemView.FindViewById<TextView>(Resource.Id.addBusinessText);

                addBusinessText.Click += (e, i) =>
                {
                    // Animação de clique no botão
                    addBusinessText.StartAnimation(new Android.Views.Animations.AlphaAnimation(1f, 0.8f));

                    addBusinessListener();
                };
            }
        }
        class ChainBusinessRowVh : RecyclerView.ViewHolder
        {
            public ImageView businessImg { get; set; }
            public ImageView businessBorderImg { get; set; }

            public TextView businessNameText { get; set; }
            public TextView segmentText { get; set; }
            public TextView companyBalanceText { get; set; }

            public ChainBusinessRowVh(View itemView) : base(itemView)
            {
                businessImg = itemView.FindViewById<ImageView>(Resource.Id.businessImg);
                businessBorderImg = itemView.FindViewById<ImageView>(Resource.Id.businessBorderImg);

                businessNameText = itemView.FindViewById<TextView>(Resource.Id.businessNameText);
                segmentText = itemView.FindViewById<TextView>(Resource.Id.segmentText);
                companyBalanceText = itemView.FindViewById<TextView>(Resource.Id.companyBalanceText);
            }
        }
    }
}
