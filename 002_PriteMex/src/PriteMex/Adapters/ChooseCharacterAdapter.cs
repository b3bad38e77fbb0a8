/*
 * Shows a list of Personagem records in a RecyclerView, using a header layout for the first row
 * that also carries back and add buttons. The host's callbacks sit in public Action fields.
 * OnCreateViewHolder copies their current values into each ChooseCharacterAdapterVh, so they must
 * be assigned before rows are created. The holder wires card, back, add and delete clicks to those
 * callbacks, and card and delete report the row's layout position. When the list is empty a single
 * row is still shown, and it switches to its empty layout instead of character data.
 */
using Android.Content;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Helpers;
using PriteMex.Models;
using System;
using System.Collections.Generic;

namespace PriteMex.Adapters
{
    class ChooseCharacterAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Each callback is captured by value when a holder is created, so assigning a new delegate
        /// later does not reach rows that already exist.
        /// </summary>
        public Action OnBackBtnClick;
        public Action OnAddBtnClick;
        public Action<int> OnCardClick;
        public Action<int> OnDelBtnClick;

        protected LayoutInflater inflater;
        private Context context;
        private List<Personagem> items;
        /// <summary>
        /// When true, binding position 0 sets the visibility of the header's back and add buttons;
        /// when false their visibility is left as the layout defines it.
        /// </summary>
        private bool showBtns;

        /// <summary>
        /// View type for position 0; every other position uses the base view type, which
        /// OnCreateViewHolder maps to the plain row layout.
        /// </summary>
        private static readonly int HEADER_VIEW = 1;

        public ChooseCharacterAdapter(Context context, List<Personagem> items, bool showBtns)
        {
            this.context = context;
            this.items = items;
            this.showBtns = showBtns;
            inflater = LayoutInflater.FromContext(context);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as ChooseCharacterAdapterVh;
            // Back becomes Invisible, keeping its space, when there are no characters, while add
            // stays visible so one can still be created.
            if (showBtns && position == 0)
            {
                vh.backBtn.Visibility = items.Count > 0 ? ViewStates.Visible : ViewStates.Invisible;
                vh.addBtn.Visibility = ViewStates.Visible;
            }

            // With no items ItemCount is 1, so position 0 lands here, shows the empty layout and
            // returns before items is indexed.
            if (items.Count == 0)
            {
                vh.emptyLayout.Visibility = ViewStates.Visible;
                vh.rowLayout.Visibility = ViewStates.Gone;
                return;
            }

            // A recycled header may still show the empty layout from an earlier bind, so it is
            // switched back once items exist.
            if (position == 0)
            {
                vh.emptyLayout.Visibility = ViewStates.Gone;
                vh.rowLayout.Visibility = ViewStates.Visible;
            }

            // The header at position 0 also shows items[0], so positions index the list directly
            // with no offset.
            Personagem item = items[position];
            vh.nameText.Text = item.nome + " " + item.sobrenome;
            vh.patrimonyText.Text = MaskHelper.ToMoney(item.patrimonio, 100000);
            vh.moneyText.Text = MaskHelper.ToMoney(item.dinheiro, 100000);
            vh.turnsText.Text = item.turnos.ToString();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            int resourceId = viewType == HEADER_VIEW ? Resource.Layout.adapter_choose_character_header : Resource.Layout.adapter_choose_character;
            // Back and add callbacks go only to header holders; row holders get null, and the
            // holder wires a button only if it is found in the inflated layout.
            return new ChooseCharacterAdapterVh(inflater.Inflate(resourceId, parent, false), OnCardClick, viewType == HEADER_VIEW ? OnBackBtnClick : null, viewType == HEADER_VIEW ? OnAddBtnClick : null, OnDelBtnClick);
        }

        public override int GetItemViewType(int position)
        {
            return position == 0 ? HEADER_VIEW : base.GetItemViewType(position);
        }

        /// <summary>
        /// Never zero, so the header row with its empty state is always present: 0 items gives 1
        /// row, 3 items give 3.
        /// </summary>
        public override int ItemCount => items.Count == 0 ? 1 : items.Count;
    }

    class ChooseCharacterAdapterVh : RecyclerView.ViewHolder
    {
        public ImageView backBtn { get; set; }
        public ImageView addBtn { get; set; }
        public ImageView delBtn { get; set; }
        public LinearLayout emptyLayout { get; set; }
        public LinearLayout rowLayout { get; set; }
        public CardView card { get; set; }
        public Android.Widget.TextView nameText { get; set; }
        public Android.Widget.TextView patrimonyText { get; set; }
        public Android.Widget.TextView moneyText { get; set; }
        public Android.Widget.TextView turnsText { get; set; }

        public ChooseCharacterAdapterVh(View itemView, Action<int> cardClickListener,
                                        Action backBtnClickListener, Action addBtnClickListener, Action<int> delBtnClickListener) : base(itemView)
        {

            backBtn = itemView.FindViewById<ImageView>(Resource.Id.backBtn);
            addBtn = itemView.FindViewById<ImageView>(Resource.Id.addBtn);
            delBtn = itemView.FindViewById<ImageView>(Resource.Id.delBtn);
            emptyLayout = itemView.FindViewById<LinearLayout>(Resource.Id.emptyLayout);
            rowLayout = itemView.FindViewById<LinearLayout>(Resource.Id.rowLayout);
            card = itemView.FindViewById<CardView>(Resource.Id.cardView);
            nameText = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.nameText);
            patrimonyText = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.patrimonyText);
            moneyText = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.moneyText);
            turnsText = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.turnsText);

            // LayoutPosition is read at click time, so the index passed on is the row's current
            // place rather than its place when the holder was created.
            card.Click += (s, e) => {
                card.StartAnimation(new AlphaAnimation(1, 0.8f));
                cardClickListener(base.LayoutPosition);
            };

            // These null checks let one holder class serve both the header and the row layouts,
            // because only the views present in a layout get handlers.
            if (backBtn != null)
            {
                backBtn.Click += (s, e) => {
                    backBtn.StartAnimation(new AlphaAnimation(1, 0.8f));
                    backBtnClickListener();
                };
            }

            if (addBtn != null)
            {
                addBtn.Click += (s, e) => {
                    addBtn.StartAnimation(new AlphaAnimation(1, 0.8f));
                    addBtnClickListener();
                };
            }

            if (delBtn != null)
            {
                delBtn.Click += (s, e) => {
                    delBtn.StartAnimation(new AlphaAnimation(1, 0.8f));
                    delBtnClickListener(base.LayoutPosition);
                };
            }
        }
    }
}
