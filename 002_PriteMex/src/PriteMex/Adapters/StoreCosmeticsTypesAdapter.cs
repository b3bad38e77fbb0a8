/*
 * Lists cosmetic categories as cards, each with a name, a description and a Glide-loaded image.
 * There is one card per entry and no header, so positions are indexes into items. Tapping a card
 * passes that index to OnCardClick.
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
using static AndroidX.ConstraintLayout.Widget.ConstraintSet;
using static Android.Gms.Common.Apis.GoogleApiClient;

namespace PriteMex.Adapters
{
    class StoreCosmeticsTypesAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Captured by each holder when it is created, so it must be set before the list is first
        /// shown.
        /// </summary>
        public Action<int> OnCardClick;
        protected LayoutInflater inflater;

        Context context;
        List<TipoCosmetico> items;

        public StoreCosmeticsTypesAdapter(Context context, List<TipoCosmetico> items)
        {
            this.context = context;
            this.items = items;

            inflater = LayoutInflater.FromContext(context);
        }

        public override void OnBindViewHolder(ViewHolder holder, int position)
        {
            // The cast needs no check because OnCreateViewHolder only creates StoreCosmeticTypeVh.
            StoreCosmeticTypeVh vh = holder as StoreCosmeticTypeVh;
            TipoCosmetico item = items[position];

            vh.cosmeticTypeNameText.Text = item.dtipo_cosmetico;
            vh.cosmeticTypeDescriptionText.Text = item.descricao_tipo_cosmetico;
            // The URL is nome_foto on a fixed store upload base, followed by the query "?v=5".
            // Glide requests the whole string, query included, and keys its cache on it.
            // RoundedCorners(10) rounds the corners with a 10 pixel radius.
            Glide.With(context).Load("https://uploads.example/loja/" + item.nome_foto + "?v=5").Transform(new RoundedCorners(10)).Into(vh.cosmeticTypeImg);
        }

        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new StoreCosmeticTypeVh(inflater.Inflate(Resource.Layout.store_cosmetics_types_row, parent, false), OnCardClick);
        }


        /// <summary>
        /// Every position uses the same single view type.
        /// </summary>
        public override int GetItemViewType(int position)
        {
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

    class StoreCosmeticTypeVh : RecyclerView.ViewHolder
    {
        public CardView cosmeticTypeCard;
        public ImageView cosmeticTypeImg;
        public TextView cosmeticTypeNameText;
        public TextView cosmeticTypeDescriptionText;

        public StoreCosmeticTypeVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            cosmeticTypeCard = ItemView.FindViewById<CardView>(Resource.Id.cosmetic_type_card);
            cosmeticTypeImg = ItemView.FindViewById<ImageView>(Resource.Id.cosmetic_type_img);
            cosmeticTypeNameText = ItemView.FindViewById<TextView>(Resource.Id.cosmetic_type_name);
            cosmeticTypeDescriptionText = ItemView.FindViewById<TextView>(Resource.Id.cosmetic_type_description);


            // Reads LayoutPosition at tap time and gives the same brief fade as the other store
            // lists.
            cosmeticTypeCard.Click += (e, i) => {
                cosmeticTypeCard.StartAnimation(new AlphaAnimation(1f, 0.8f));
                cardClickListener(LayoutPosition);
            };
        }
    }
}
