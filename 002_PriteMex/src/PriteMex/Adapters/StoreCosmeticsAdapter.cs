/*
 * Shows cosmetic store items as cards, one per item, with positions equal to indexes into items.
 * The preview depends on tipo_efeito: "hex" items show a solid color parsed from valor_efeito, and
 * "img" items load a picture with Glide. Items with user_has == 1 are grayed out and labelled as
 * purchased. Card taps report the item index through OnCardClick.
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
using Android.Graphics.Drawables;

namespace PriteMex.Adapters
{
    class StoreCosmeticsAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Captured by each holder when it is created, so it must be set before the list is first
        /// shown.
        /// </summary>
        public Action<int> OnCardClick;
        protected LayoutInflater inflater;

        Context context;
        List<ItemCosmetico> items;

        public StoreCosmeticsAdapter(Context context, List<ItemCosmetico> items)
        {
            this.context = context;
            this.items = items;

            inflater = LayoutInflater.FromContext(context);
        }

        public override void OnBindViewHolder(ViewHolder holder, int position)
        {
            if (holder is StoreCosmeticVh)
            {
                StoreCosmeticVh vh = holder as StoreCosmeticVh;
                ItemCosmetico item = items[position];

                vh.itemNameText.Text = item.dcosmetico;
                // Prices are whole numbers of diamonds, e.g. 250 shows as "250 diamantes".
                vh.diamondsCostText.Text = item.preco.ToString("N0") + " diamantes";

                // The "hex" path first cancels any Glide request on this view, so an image
                // requested while the holder showed another item cannot land over the color.
                // Color.ParseColor throws on text it cannot parse, so valor_efeito must be a valid
                // color string such as "#FF8800".
                if (item.tipo_efeito == "hex")
                {
                    Glide.With(context).Clear(vh.itemImg);
                    vh.itemImg.SetBackgroundResource(Resource.Drawable.bg_border2);
                    vh.itemImg.SetBackgroundColor(Color.ParseColor(item.valor_efeito));
                }
                else if (item.tipo_efeito == "img")
                {
                    // Borders are scaled to fit whole inside the view, and other image types are
                    // cropped to fill it.
                    if(item.dtipo_cosmetico == "Borders")
                    {
                        vh.itemImg.SetScaleType(ImageView.ScaleType.FitCenter);
                    }
                    else
                    {
                        vh.itemImg.SetScaleType(ImageView.ScaleType.CenterCrop);
                    }
                    
                    // The preview path is dfoto_preview appended to a fixed cosmetics upload base.
                    // A tipo_efeito other than "hex" or "img" leaves the image view as it was
                    // after its previous bind.
                    Glide.With(context).Load("https://uploads.example/cosmeticos/" + item.dfoto_preview).Transform(new RoundedCorners(10)).Into(vh.itemImg);
                }

                // Saturation 0 renders the preview in grayscale for owned items. The else branch
                // clears the filter and hides the label, because a recycled holder would otherwise
                // keep the gray look.
                if (item.user_has == 1)
                {
                    ColorMatrix matrix = new ColorMatrix();
                    matrix.SetSaturation(0);

                    vh.itemImg.SetColorFilter(new ColorMatrixColorFilter(matrix));
                    vh.purchasedInfoText.Visibility = ViewStates.Visible;
                }
                else
                {
                    vh.purchasedInfoText.Visibility = ViewStates.Gone;
                    vh.itemImg.SetColorFilter(null);
                }
            }
        }

        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // One layout and one holder type serve every item.
            return new StoreCosmeticVh(inflater.Inflate(Resource.Layout.store_cosmetics_row, parent, false), OnCardClick);
        }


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

    class StoreCosmeticVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public ImageView itemImg;
        public TextView itemNameText;
        public TextView diamondsCostText;
        public TextView purchasedInfoText;

        public StoreCosmeticVh(View itemView, Action<int> cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            itemImg = ItemView.FindViewById<ImageView>(Resource.Id.item_img);
            itemNameText = ItemView.FindViewById<TextView>(Resource.Id.item_name);
            diamondsCostText = ItemView.FindViewById<TextView>(Resource.Id.diamonds_cost);

            purchasedInfoText = ItemView.FindViewById<TextView>(Resource.Id.purchased_info);

            // LayoutPosition is read at tap time, which gives the index of the item the holder
            // shows now.
            card.Click += (e, i) => {
                card.StartAnimation(new AlphaAnimation(1f, 0.8f));
                cardClickListener(LayoutPosition);
            };
        }
    }
}
