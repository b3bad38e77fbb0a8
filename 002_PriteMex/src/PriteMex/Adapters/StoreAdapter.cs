/*
 * Builds the store screen as five fixed sections stacked vertically: a VIP banner, three
 * horizontal lists of consumable items (diamonds, turns and cash) and a horizontal list of
 * cosmetic types. GetItemViewType ties each position to one section id. OnCreateViewHolder picks a
 * layout by that id, with the three consumable sections sharing one layout and holder class.
 * OnBindViewHolder builds a fresh child adapter and layout manager for the nested list on every
 * bind. Taps in a nested list come back through that child adapter's OnCardClick and are forwarded
 * with the section id, while the VIP card calls OnVipCardClick directly.
 */
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Load;
using Bumptech.Glide.Load.Resource.Bitmap;
using Bumptech.Glide.Request.Target;
using PriteMex.Helpers;
using PriteMex.Models;
using Google.Android.Material.Card;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Threading.Tasks;

namespace PriteMex.Adapters
{
    #region View Holders
    // TYPE 0
    class StoreVipVh : RecyclerView.ViewHolder
    {
        public CardView card;
        public Android.Widget.ImageView vipImg;

        /// <summary>
        /// Finds the card and image once. A tap dims the card and calls the listener with no
        /// arguments, since there is only one VIP card.
        /// </summary>
        public StoreVipVh(View itemView, Action cardClickListener) : base(itemView)
        {
            card = ItemView.FindViewById<CardView>(Resource.Id.card);
            vipImg = ItemView.FindViewById<Android.Widget.ImageView>(Resource.Id.vipImg);

            card.Click += (e, i) =>
            {
                this.card.StartAnimation(new Android.Views.Animations.AlphaAnimation(1.0f, 0.8f));
                cardClickListener();
            };
        }
    }

    // TYPE 1, 2, 3
    class StoreConsumableSectionVh : RecyclerView.ViewHolder
    {
        /// <summary>
        /// One holder class serves the diamonds, turns and cash sections; which of them it shows is
        /// decided entirely at bind time.
        /// </summary>
        public Android.Widget.TextView consumableTitleText;

        // Diamond balance
        public Android.Widget.LinearLayout diamondsBalanceLayout;
        public Android.Widget.TextView diamondsBalanceText;

        /// <summary>
        /// The nested horizontal list of the section's items receives a new adapter at every bind.
        /// </summary>
        public RecyclerView consumableRv;

        public StoreConsumableSectionVh(View itemView) : base(itemView)
        {
            consumableTitleText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.consumableTitleText);
            diamondsBalanceLayout = ItemView.FindViewById<Android.Widget.LinearLayout>(Resource.Id.diamondsBalanceLayout);
            diamondsBalanceText = ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.diamondsBalanceText);
            consumableRv = ItemView.FindViewById<RecyclerView>(Resource.Id.consumableRv);
        }
    }

    // TYPE 4
    class StoreCosmeticsSectionVh : RecyclerView.ViewHolder
    {
        /// <summary>
        /// The nested horizontal list of cosmetic types also receives a new adapter at every bind.
        /// </summary>
        public RecyclerView cosmeticsTypesRv;

        public StoreCosmeticsSectionVh(View itemView) : base(itemView)
        {
            cosmeticsTypesRv = ItemView.FindViewById<RecyclerView>(Resource.Id.cosmeticsTypesRv);
        }
    }
    #endregion

    internal class StoreAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// These values serve both as view type ids and, through GetItemViewType, as section
        /// positions, from VIP at 0 to cosmetics at 4.
        /// </summary>
        public static readonly int VIP_SECTION = 0;
        public static readonly int DIAMONDS_SECTION = 1;
        public static readonly int TURNS_SECTION = 2;
        public static readonly int MONEY_SECTION = 3;
        public static readonly int COSMETICS_SECTION = 4;

        /// <summary>
        /// OnVipCardClick is copied into the VIP holder when it is created, so it must be set
        /// before the list is laid out. The other two are read when a nested card is tapped and
        /// receive the section id and the item's position within that section.
        /// </summary>
        public Action OnVipCardClick;
        public Action<int, int> OnCosmeticsTypeCardClick;
        public Action<int, int> OnConsumableCardClick;

        protected LayoutInflater inflater;
        Android.Content.Context context;

        private List<ItemConsumivel> diamantes;
        private List<ItemConsumivel> dinheiro;
        private List<ItemConsumivel> turnos;
        private List<TipoCosmetico> tiposCosmeticos;

        /// <summary>
        /// Shown only in the diamonds section and never updated after construction.
        /// </summary>
        private int saldoDiamantes;

        public StoreAdapter(Android.Content.Context context, List<ItemConsumivel> diamantes, List<ItemConsumivel> dinheiro, List<ItemConsumivel> turnos, List<TipoCosmetico> tiposCosmeticos, int saldoDiamantes)
        {
            this.context = context;
            this.diamantes = diamantes;
            this.dinheiro = dinheiro;
            this.turnos = turnos;
            this.tiposCosmeticos = tiposCosmeticos;
            this.saldoDiamantes = saldoDiamantes;

            inflater = Android.Views.LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Each branch casts the holder to the class that OnCreateViewHolder made for that type.
        /// Rebinding a section replaces its nested adapter, so the click subscription made on the
        /// old adapter stops firing along with it.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (GetItemViewType(position) == VIP_SECTION)
            {
                // Glide then loads the VIP banner image into the holder's ImageView with its
                // corners rounded by a 10 pixel radius.
                StoreVipVh vh = (holder as StoreVipVh);

                // Image
                Glide.With(context).Load("https://assets.example/loja/vip.png").Transform(new RoundedCorners(10)).Into(vh.vipImg);
            }

            if (GetItemViewType(position) == DIAMONDS_SECTION)
            {
                StoreConsumableSectionVh vh = (holder as StoreConsumableSectionVh);

                // Adapter
                StoreConsumablesAdapter consumablesAdapter = new StoreConsumablesAdapter(context, diamantes);
                // The horizontal layout manager lets the items scroll sideways inside the vertical
                // store list.
                vh.consumableRv.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));
                vh.consumableRv.SetAdapter(consumablesAdapter);

                // Textos
                vh.consumableTitleText.Text = "Diamonds";
                // Only this section fills in and shows the balance row.
                vh.diamondsBalanceText.Text = saldoDiamantes.ToString() + " diamonds";
                vh.diamondsBalanceLayout.Visibility = ViewStates.Visible;

                // Desloca a lista pra dar a dica da rolagem
                vh.consumableRv.SmoothScrollBy(250, 0);

                // After the list is scrolled 250 pixels right, this waits 300 ms on a pool thread
                // and then posts the reverse scroll of -250 to the UI thread's synchronization
                // context, since views must be touched on the UI thread. The short back-and-forth
                // hints that the row scrolls.
                _ = Task.Run(async () =>
                {
                    await Task.Delay(300);
                    Android.App.Application.SynchronizationContext.Post(_ => vh.consumableRv.SmoothScrollBy(-250, 0), null);
                });

                // Forwards the nested position tagged with DIAMONDS_SECTION, so tapping the third
                // diamond pack calls OnConsumableCardClick(1, 2).
                consumablesAdapter.OnCardClick += (pos) =>
                {
                    OnConsumableCardClick(DIAMONDS_SECTION, pos);
                };
            }

            if (GetItemViewType(position) == TURNS_SECTION)
            {
                StoreConsumableSectionVh vh = (holder as StoreConsumableSectionVh);

                // Adapter
                StoreConsumablesAdapter consumablesAdapter = new StoreConsumablesAdapter(context, turnos);
                vh.consumableRv.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));
                vh.consumableRv.SetAdapter(consumablesAdapter);

                // Textos
                vh.consumableTitleText.Text = "Turns";
                // The balance row must be hidden explicitly because the three consumable sections
                // share one holder class, and a holder recycled from the diamonds section would
                // otherwise still show it. Invisible keeps the row's space, so titles line up the
                // same way across sections.
                vh.diamondsBalanceLayout.Visibility = ViewStates.Invisible;

                // Desloca a lista pra dar a dica da rolagem
                vh.consumableRv.SmoothScrollBy(250, 0);

                _ = Task.Run(async () =>
                {
                    await Task.Delay(300);
                    Android.App.Application.SynchronizationContext.Post(_ => vh.consumableRv.SmoothScrollBy(-250, 0), null);
                });

                // Uses the same forwarding, tagged TURNS_SECTION (2).
                consumablesAdapter.OnCardClick += (pos) =>
                {
                    OnConsumableCardClick(TURNS_SECTION, pos);
                };
            }

            if (GetItemViewType(position) == MONEY_SECTION)
            {
                StoreConsumableSectionVh vh = (holder as StoreConsumableSectionVh);

                // Adapter
                StoreConsumablesAdapter consumablesAdapter = new StoreConsumablesAdapter(context, dinheiro);
                vh.consumableRv.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));
                vh.consumableRv.SetAdapter(consumablesAdapter);

                // Textos
                vh.consumableTitleText.Text = "Cash";
                vh.diamondsBalanceLayout.Visibility = ViewStates.Invisible;

                // Desloca a lista pra dar a dica da rolagem
                vh.consumableRv.SmoothScrollBy(250, 0);

                _ = Task.Run(async () =>
                {
                    await Task.Delay(300);
                    Android.App.Application.SynchronizationContext.Post(_ => vh.consumableRv.SmoothScrollBy(-250, 0), null);
                });

                // Tagged MONEY_SECTION (3), so the caller tells cash from turns by the first
                // argument.
                consumablesAdapter.OnCardClick += (pos) =>
                {
                    OnConsumableCardClick(MONEY_SECTION, pos);
                };
            }

            // This layout has no balance row, so there is nothing to hide here.
            if (GetItemViewType(position) == COSMETICS_SECTION)
            {
                StoreCosmeticsSectionVh vh = (holder as StoreCosmeticsSectionVh);

                // Adapter
                StoreCosmeticsTypesAdapter cosmeticsAdapter = new StoreCosmeticsTypesAdapter(context, tiposCosmeticos);
                vh.cosmeticsTypesRv.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));
                vh.cosmeticsTypesRv.SetAdapter(cosmeticsAdapter);

                // Desloca a lista pra dar a dica da rolagem
                vh.cosmeticsTypesRv.SmoothScrollBy(250, 0);

                _ = Task.Run(async () =>
                {
                    await Task.Delay(300);
                    Android.App.Application.SynchronizationContext.Post(_ => vh.cosmeticsTypesRv.SmoothScrollBy(-250, 0), null);
                });

                // The first argument is always COSMETICS_SECTION; the second is the cosmetic
                // type's position in tiposCosmeticos.
                cosmeticsAdapter.OnCardClick += (pos) =>
                {
                    OnCosmeticsTypeCardClick(COSMETICS_SECTION, pos);
                };
            }
        }

        /// <summary>
        /// View type ids 1, 2 and 3 all fall through to the shared consumable section layout.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(Android.Views.ViewGroup parent, int viewType)
        {
            if(viewType == VIP_SECTION)
            {
                View itemView = inflater.Inflate(Resource.Layout.Adapter_Store_Vip, parent, false);

                // Passes OnVipCardClick's current value, so setting it later does not reach this
                // holder.
                return new StoreVipVh(itemView, OnVipCardClick);
            }
            else if (viewType == COSMETICS_SECTION)
            {
                View itemView = inflater.Inflate(Resource.Layout.Adapter_Store_CosmeticsSection, parent, false);

                return new StoreCosmeticsSectionVh(itemView);
            }
            else
            {
                View itemView = inflater.Inflate(Resource.Layout.Adapter_Store_ConsumableSection, parent, false);

                return new StoreConsumableSectionVh(itemView);
            }
        }

        /// <summary>
        /// Positions 1 to 4 map to their sections in order; position 0, and any other value, maps
        /// to VIP.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == 1)
            {
                return DIAMONDS_SECTION;
            }
            else if (position == 2)
            {
                return TURNS_SECTION;
            }
            else if (position == 3)
            {
                return MONEY_SECTION;
            }
            else if (position == 4)
            {
                return COSMETICS_SECTION;
            }
            else
            {
                return VIP_SECTION;
            }
        }

        /// <summary>
        /// There are always five sections, whatever the lengths of the item lists.
        /// </summary>
        public override int ItemCount => 5;
    }
}
