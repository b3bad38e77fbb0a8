/*
 * Shows a ranking list in which position 0 is always the signed-in user's own entry, labeled with
 * currentPosition as its rank, and positions 1 onward are the characters in items, ranked by their
 * position. isPatrimony chooses whether patrimonio or dinheiro is shown as the ranked value on
 * every row. Both kinds of row use the same RankingRowVh layout: OnBindViewHolder first gathers
 * the name, rank, value, avatar key and equipped cosmetics from whichever source applies, then
 * applies the avatar and border the same way for both. Row clicks report an index into items.
 */
using PriteMex.Models;
using System;
using System.Collections.Generic;

using AndroidX.RecyclerView.Widget;
using AndroidX.CardView.Widget;
using Android.Widget;
using Bumptech.Glide;
using Android.Content;
using Android.Views;
using PriteMex.Helpers;
using Android.Views.Animations;
using System.Linq;
using Android.Graphics;

namespace PriteMex.Adapters
{
    internal class RankingsListAdapter : RecyclerView.Adapter
    {

        protected LayoutInflater inflater;
        private Context context;
        private List<Personagem> items;
        /// <summary>
        /// Source of the pinned row at position 0, read through usuario.personagem.
        /// </summary>
        private Usuario usuario;

        /// <summary>
        /// Rank label for the user's pinned row; it is shown as given and not checked against
        /// items.
        /// </summary>
        private int currentPosition;
        /// <summary>
        /// True shows patrimonio and false, the default, shows dinheiro, for the pinned row and all
        /// ranked rows alike.
        /// </summary>
        private bool isPatrimony;

        public Action<int> OnRowClick;

        public RankingsListAdapter(Context context, List<Personagem> items, Usuario usuario, int currentPosition, bool isPatrimony = false)
        {
            this.context = context;
            this.items = items;
            this.usuario = usuario;

            this.currentPosition = currentPosition;
            this.isPatrimony = isPatrimony;

            this.inflater = LayoutInflater.FromContext(context);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = (holder as RankingRowVh);
            // Both are reassigned by FirstOrDefault in each branch below, where null means nothing
            // of that kind is equipped.
            InventarioItem itemAvatar = new InventarioItem(), itemBorder = new InventarioItem();
            string usernameLower;

            // Position 0 is bound from the user's own character rather than from items.
            if (position == 0)
            {
                vh.rankNumberText.Text = "#" + currentPosition.ToString();
                vh.characterNameText.Text = usuario.personagem.nome + " " + usuario.personagem.sobrenome;
                vh.usernameText.Text = usuario.usuario;
                vh.rankValueText.Text = isPatrimony ? MaskHelper.ToMoney(usuario.personagem.patrimonio, 99999, showCents: false, symbol: "$ ") : MaskHelper.ToMoney(usuario.personagem.dinheiro, 99999, showCents: false, symbol: "$ ");

                // The avatar fallback key is the first two lowercase letters of the first name,
                // e.g. "Maria" gives "ma"; a name under two characters makes Substring throw.
                usernameLower = usuario.personagem.nome.ToLower().Substring(0, 2);
                itemAvatar = usuario.personagem.inventario.FirstOrDefault(x => x.equipped == 1 && x.item.dtipo_cosmetico == "Avatars");
                itemBorder = usuario.personagem.inventario.FirstOrDefault(x => x.equipped == 1 && x.item.dtipo_cosmetico == "Borders");
            }
            else
            {
                // Position p shows items[p - 1] as rank #p, e.g. position 1 shows items[0] as
                // "#1", so items must already be in ranking order.
                var item = items[position - 1];
                vh.rankNumberText.Text = "#" + position.ToString();
                vh.characterNameText.Text = item.nome + " " + item.sobrenome;
                vh.usernameText.Text = item.usuario;
                vh.rankValueText.Text = isPatrimony ? MaskHelper.ToMoney(item.patrimonio, 99999, showCents: false, symbol: "$ ") : MaskHelper.ToMoney(item.dinheiro, 99999, showCents: false, symbol: "$ ");

                usernameLower = item.nome.ToLower().Substring(0, 2);
                itemAvatar = item.inventario.FirstOrDefault(x => x.equipped == 1 && x.item.dtipo_cosmetico == "Avatars");
                itemBorder = item.inventario.FirstOrDefault(x => x.equipped == 1 && x.item.dtipo_cosmetico == "Borders");
            }




            // With no equipped avatar, a generic image keyed by the two letters is loaded;
            // otherwise the cosmetic's file from valor_efeito is loaded. Both get rounded corners
            // of 15.
            if (itemAvatar == null)
            {
                Glide.With(context).Load("https://i0.wp.com/cdn.auth0.com/avatars/" + usernameLower + ".png?ssl=1")
                    .Transform(new Bumptech.Glide.Load.Resource.Bitmap.RoundedCorners(15))
                    .Into(vh.rankImg);
            }
            else
            {
                Glide.With(context).Load("https://game-uploads.example/cosmeticos/" + itemAvatar.item.valor_efeito)
                    .Transform(new Bumptech.Glide.Load.Resource.Bitmap.RoundedCorners(15))
                    .Into(vh.rankImg);
            }

            // Rows are recycled between users, so each border branch resets what the others set;
            // with no border, the border image is cleared and the default background is restored.
            if (itemBorder == null)
            {
                vh.rankBorderImg.SetImageResource(0);
                vh.rankImg.SetBackgroundResource(Resource.Drawable.default_avatar_bg);

                return;
            }
            else
            {
                // An "img" border loads an image into the border view and clears the avatar
                // background; a "hex" border clears the border image and paints valor_efeito as
                // the avatar background through Color.ParseColor. Other tipo_efeito values leave
                // both views as they were.
                if (itemBorder.item.tipo_efeito == "img")
                {
                    vh.rankImg.SetBackgroundResource(0);
                    Glide.With(context).Load("https://game-uploads.example/cosmeticos/" + itemBorder.item.valor_efeito)
                        .Into(vh.rankBorderImg);

                }
                else if (itemBorder.item.tipo_efeito == "hex")
                {
                    vh.rankBorderImg.SetImageResource(0);

                    vh.rankImg.SetBackgroundResource(Resource.Drawable.default_avatar_bg);
                    vh.rankImg.SetBackgroundColor(Color.ParseColor(itemBorder.item.valor_efeito));
                }
            }

        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // One layout serves both the pinned user row and the ranked rows.
            return new RankingRowVh(inflater.Inflate(Resource.Layout.rankings_row, parent, false), OnRowClick);
        }

        /// <summary>
        /// The extra slot is the pinned user row, so the list has at least one row even when items
        /// is empty.
        /// </summary>
        public override int ItemCount => items.Count + 1;

        public override int GetItemViewType(int position)
        {
            // Every row shares one view type, so holders are recycled freely between the user row
            // and the ranked rows.
            return 1;
        }
    }

    internal class RankingRowVh : RecyclerView.ViewHolder
    {
        public ImageView rankImg { get; set; }
        public ImageView rankBorderImg { get; set; }
        public TextView rankNumberText { get; set; }
        public TextView characterNameText { get; set; }
        public TextView usernameText { get; set; }
        public TextView rankValueText { get; set; }

        public RankingRowVh(View itemView, Action<int> OnRowClickListener) : base(itemView)
        {
            rankImg = itemView.FindViewById<ImageView>(Resource.Id.rank_image);
            rankBorderImg = itemView.FindViewById<ImageView>(Resource.Id.rank_border_image);
            rankNumberText = itemView.FindViewById<TextView>(Resource.Id.rank_number);
            characterNameText = itemView.FindViewById<TextView>(Resource.Id.character_name);
            usernameText = itemView.FindViewById<TextView>(Resource.Id.username_text);
            rankValueText = itemView.FindViewById<TextView>(Resource.Id.rank_value);


            itemView.Click += (e, i) => {
                itemView.StartAnimation(new AlphaAnimation(1f, 0.8f));

                // Subtracts one so items[0] reports 0 and the pinned user row reports -1. The
                // listener is captured when the holder is created, so OnRowClick must be set
                // before the list first lays out.
                OnRowClickListener.Invoke(base.LayoutPosition - 1);
            };
        }
    }
}
