/*
 * Shows store consumables as cards, one per item and with no header, so adapter positions equal
 * indexes into items. Each card shows the name, a price in either currency or diamonds depending
 * on is_real_money, an optional struck-through original price, and an image loaded with Glide.
 * Card taps go to OnCardClick with that index.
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
using Bumptech.Glide.Load.Resource.Bitmap;
using static Java.Util.Jar.Attributes;
using Bumptech.Glide.Load;
using Android.Media.TV;

namespace PriteMex.Adapters
{
    class StoreConsumablesAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Handed to each holder when it is created, so it must be assigned before the list is
        /// first laid out.
        /// </summary>
        public Action<int> OnCardClick;
        protected LayoutInflater inflater;

        Context context;
        List<ItemConsumivel> items;

        public StoreConsumablesAdapter(Context context, List<ItemConsumivel> items)
        {
            this.context = context;
            this.items = items;

            inflater = LayoutInflater.FromContext(context);
        }

        public override void OnBindViewHolder(ViewHolder holder, int position)
        {
            // Always true, because OnCreateViewHolder only creates StoreDiamondVh.
            if (holder is StoreDiamondVh)
            {
                StoreDiamondVh vh = holder as StoreDiamondVh;
                ItemConsumivel item = items[position];

                vh.itemNameText.Text = item.ditem;

                // The struck-through price appears whenever preco_original is above zero, whatever
                // the value of is_real_money. is_real_money == 1 shows the currency price, and any
                // other value shows the diamond count.
                vh.moneyCostStrikeText.Visibility = item.preco_original > 0 ? ViewStates.Visible : ViewStates.Gone;
                vh.moneyCostText.Visibility = item.is_real_money == 1 ? ViewStates.Visible : ViewStates.Gone;
                vh.diamondsCostText.Visibility = item.is_real_money == 1 ? ViewStates.Gone : ViewStates.Visible;

                // All texts are filled even when hidden. "C2" uses the current culture's currency
                // format, and "N0" drops decimals, so 1500 shows as "1,500 diamonds" under an
                // English culture.
                vh.moneyCostStrikeText.Text = item.preco_original.ToString("C2");
                // This assignment replaces the view's paint flags with strikethrough alone; it
                // does not add to flags already set.
                vh.moneyCostStrikeText.PaintFlags = PaintFlags.StrikeThruText;
                vh.moneyCostText.Text = item.preco.ToString("C2");
                vh.diamondsCostText.Text = item.preco.ToString("N0") + " diamonds";
                // The image path is nome_foto appended to a fixed store upload base.
                // RoundedCorners(10) rounds the corners with a 10 pixel radius.
                Glide.With(context).Load("https://uploads.example/loja/" + item.nome_foto).Transform(new RoundedCorners(10)).Into(vh.itemImg);
            }
        }

        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new StoreDiamondVh(inflater.Inflate(Resource.Layout.store_consumables_row, parent, false), OnCardClick);
        }


        public override int GetItemViewType(int position)
        {
            // Every position uses the same single view type.
            return 0;
        }


        public override int ItemCount
        {
            get
            {
                return items.Count;
            }
        }

    }

    class StoreDiamondVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public ImageView itemImg;
        public TextView itemNameText;
        public TextView diamondsCostText;
        public TextView moneyCostText;
        public TextView moneyCostStrikeText;

        public StoreDiamondVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            itemImg = ItemView.FindViewById<ImageView>(Resource.Id.item_img);
            itemNameText = ItemView.FindViewById<TextView>(Resource.Id.item_name);
            diamondsCostText = ItemView.FindViewById<TextView>(Resource.Id.diamonds_cost);

            moneyCostText = ItemView.FindViewById<TextView>(Resource.Id.money_cost);
            moneyCostStrikeText = ItemView.FindViewById<TextView>(Resource.Id.money_cost_strike);

            // LayoutPosition is read at tap time, so a recycled holder reports the row it
            // currently shows.
            card.Click += (e, i) => {
                card.StartAnimation(new AlphaAnimation(1f, 0.8f));
                cardClickListener(LayoutPosition);
            };
        }
    }
}
