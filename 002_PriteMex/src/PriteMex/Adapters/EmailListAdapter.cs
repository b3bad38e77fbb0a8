/*
 * Drives a recycler list of emails with a header row at position 0 and one row per email after it,
 * so item index is always adapter position minus one. A null selectedItems means browse mode,
 * which shows the total count and hides checkboxes. A non-null list means selection mode, which
 * shows the selected count, Select all and Remove, and checks rows by key. The header and row
 * holders take the adapter's public callbacks when they are created and report clicks back through
 * them, with row indexes already shifted to item indexes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Load.Resource.Bitmap;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    class EmailListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Header type id; email rows use the base type returned by GetItemViewType, so the two
        /// never share holders.
        /// </summary>
        private static readonly int HEADER_VIEW = 1;

        /// <summary>
        /// These callbacks are passed to holders in OnCreateViewHolder, so they must be assigned
        /// before the first holders are built. Reassigning one later does not reach holders already
        /// created.
        /// </summary>
        public Action OnBackBtnClick;
        public Action OnRemoveBtnClick;
        public Action OnSelectBtnClick;
        public Action OnSelectAllBtnClick;
        public Action<int> OnCardClick;
        public Action<int, bool> OnCheckedChanged;

        protected LayoutInflater inflater;

        Context context;
        List<Email> items;
        List<Email> selectedItems;

        public EmailListAdapter(Context context, List<Email> items, List<Email> selectedItems) : base()
        {
            this.context = context;
            this.items = items;
            this.selectedItems = selectedItems;
            inflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// Only the reference is swapped; nothing here triggers a rebind, so the list changes on
        /// screen only after the adapter is notified.
        /// </summary>
        public void UpdateItems(List<Email> items)
        {
            this.items = items;
        }

        /// <summary>
        /// Passing null leaves selection mode and passing a list enters it. As with UpdateItems,
        /// the views follow only on the next bind.
        /// </summary>
        public void UpdateSelected(List<Email> selectedItems)
        {
            this.selectedItems = selectedItems;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is EmailHeaderVh)
            {
                var headerViewHolder = holder as EmailHeaderVh;
                if (selectedItems == null)
                {
                    // The count is singular only for exactly one: 1 gives "1 email", while 0 or 3
                    // give "0 emails" and "3 emails".
                    headerViewHolder.emailCountText.Text = items.Count + (items.Count == 1 ? " email" : " emails");
                    headerViewHolder.selectBtn.Text = "Select emails";
                    headerViewHolder.selectAllBtn.Visibility = ViewStates.Gone;
                    headerViewHolder.removeBtn.Visibility = ViewStates.Gone;
                }
                else
                {
                    headerViewHolder.emailCountText.Text = selectedItems.Count + " selected";
                    headerViewHolder.selectBtn.Text = "Cancel";
                    headerViewHolder.selectAllBtn.Visibility = ViewStates.Visible;
                    headerViewHolder.removeBtn.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                var viewHolder = holder as EmailRowVh;
                // Position 0 is the header, so position 1 reads items[0].
                var item = items[position - 1];
                viewHolder.senderText.Text = item.remetente;
                // lido == 0 marks an unread email: bold subject and a visible "new" label; any
                // other value shows it as read.
                viewHolder.subjectText.SetTypeface((Typeface)null, item.lido == 0 ? TypefaceStyle.Bold : TypefaceStyle.Normal);
                viewHolder.subjectText.Text = item.assunto;
                viewHolder.registryText.Text = item.datareg.ToString("MM/dd/yy, HH:mm");
                viewHolder.newText.Visibility = item.lido == 0 ? ViewStates.Visible : ViewStates.Gone;
                if (selectedItems == null)
                {
                    // The checkbox is also unchecked here, so a recycled holder never carries a
                    // checked state into browse mode.
                    viewHolder.checkBox.Visibility = ViewStates.Gone;
                    viewHolder.checkBox.Checked = false;
                }
                else
                {
                    viewHolder.checkBox.Visibility = ViewStates.Visible;
                    // Selection is matched by the triple id_email, id_personagem and id_empresa,
                    // not by reference, so equal emails from a reloaded list still show as
                    // checked. Setting Checked raises the row's CheckedChange handler whenever the
                    // state changes, so OnCheckedChanged can be called during binding as well as
                    // on a tap.
                    viewHolder.checkBox.Checked = selectedItems.Any(x => x.id_email == item.id_email &&
                                                                        x.id_personagem == item.id_personagem &&
                                                                        x.id_empresa == item.id_empresa);
                }

                // The avatar URL is built from the first two lowercased characters of the sender,
                // so remetente needs at least two characters or Substring throws.
                Glide.With(context)
                     .Load($"https://i0.wp.com/cdn.auth0.com/avatars/{item.remetente.ToLower().Substring(0, 2)}.png?ssl=1")
                     .Transform(new RoundedCorners(12))
                     .Into(viewHolder.senderImg);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == HEADER_VIEW)
            {
                var itemView = inflater.Inflate(Resource.Layout.email_header, parent, false);
                return new EmailHeaderVh(itemView, OnBackBtnClick, OnRemoveBtnClick, OnSelectBtnClick, OnSelectAllBtnClick);
            }
            else
            {
                var itemView = inflater.Inflate(Resource.Layout.email_row, parent, false);
                return new EmailRowVh(itemView, OnCardClick, OnCheckedChanged);
            }
        }

        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                return HEADER_VIEW;
            }
            else
            {
                return base.GetItemViewType(position);
            }
        }

        public override int ItemCount
        {
            get
            {
                // The extra slot is the header; with no emails the list still shows the header
                // with "0 emails".
                return items.Count + 1;
            }
        }
    }

    /// <summary>
    /// Holds the header's controls and routes each of its four taps to one adapter callback after a
    /// short fade.
    /// </summary>
    class EmailHeaderVh : RecyclerView.ViewHolder
    {
        // Campos da Célula
        public ImageView closeBtn { get; set; }
        public ImageView removeBtn { get; set; }
        public Button selectBtn { get; set; }
        public Button selectAllBtn { get; set; }
        public TextView emailCountText { get; set; }

        public EmailHeaderVh(View itemView, Action backBtnClickListener, Action removeBtnListener, Action selectBtnListener, Action selectAllBtnListener) : base(itemView)
        {
            closeBtn = itemView.FindViewById<ImageView>(Resource.Id.emailHeaderCloseImg);
            removeBtn = itemView.FindViewById<ImageView>(Resource.Id.emailHeaderDeleteImg);
            selectBtn = itemView.FindViewById<Button>(Resource.Id.emailHeaderSelectBtn);
            selectAllBtn = itemView.FindViewById<Button>(Resource.Id.emailHeaderSelectAllBtn);
            emailCountText = itemView.FindViewById<TextView>(Resource.Id.emailHeaderNumberEmailsText);

            closeBtn.Click += (sender, e) =>
            {
                var animation = new AlphaAnimation(1.0f, 0.8f);
                closeBtn.StartAnimation(animation);
                // The close icon reports through the back callback.
                backBtnClickListener.Invoke();
            };

            removeBtn.Click += (sender, e) =>
            {
                var animation = new AlphaAnimation(1.0f, 0.8f);
                removeBtn.StartAnimation(animation);
                removeBtnListener.Invoke();
            };

            selectBtn.Click += (sender, e) =>
            {
                var animation = new AlphaAnimation(1.0f, 0.8f);
                selectBtn.StartAnimation(animation);
                selectBtnListener.Invoke();
            };

            selectAllBtn.Click += (sender, e) =>
            {
                var animation = new AlphaAnimation(1.0f, 0.8f);
                selectAllBtn.StartAnimation(animation);
                selectAllBtnListener.Invoke();
            };
        }
    }

    /// <summary>
    /// Holds one email row. Card taps and checkbox changes report the item index, which is
    /// LayoutPosition minus one for the header.
    /// </summary>
    class EmailRowVh : RecyclerView.ViewHolder
    {
        // Campos da Célula
        public AndroidX.CardView.Widget.CardView card { get; set; }
        public ImageView senderImg { get; set; }
        public TextView senderText { get; set; }
        public TextView subjectText { get; set; }
        public TextView registryText { get; set; }
        public TextView newText { get; set; }
        public CheckBox checkBox { get; set; }

        public EmailRowVh(View itemView, Action<int> cardClickListener, Action<int, bool> checkedChangeListener) : base(itemView)
        {
            card = itemView.FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.emailRowCard);
            senderImg = itemView.FindViewById<ImageView>(Resource.Id.emailRowImg);
            senderText = itemView.FindViewById<TextView>(Resource.Id.emailRowSenderText);
            subjectText = itemView.FindViewById<TextView>(Resource.Id.emailRowSubjectText);
            registryText = itemView.FindViewById<TextView>(Resource.Id.emailRowRegistryText);
            newText = itemView.FindViewById<TextView>(Resource.Id.emailRowUnreadText);
            checkBox = itemView.FindViewById<CheckBox>(Resource.Id.emailRowCheckbox);

            card.Click += (sender, e) =>
            {
                var animation = new AlphaAnimation(1.0f, 0.8f);
                card.StartAnimation(animation);

                // This invoke is not null-checked, unlike the checkbox callback below, so
                // OnCardClick must be set before holders are created.
                cardClickListener.Invoke(LayoutPosition - 1);
            };

            checkBox.CheckedChange += (s, e) =>
            {
                checkedChangeListener?.Invoke(LayoutPosition - 1, e.IsChecked);
            };
        }
    }
}
