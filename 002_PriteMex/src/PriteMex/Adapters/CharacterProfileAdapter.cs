/*
 * Shows a character's profile as a RecyclerView list: position 0 is a header with the character's
 * patrimony, money, both ranks and the business count, and each later position shows one Empresa
 * from items, shifted by one. GetItemViewType and OnCreateViewHolder pick the header or the
 * business-row holder, and OnBindViewHolder fills it. Business rows load an avatar and a border
 * through Glide from the business's equipped cosmetics. Row clicks reach OnRowClick as an index
 * into items, not as an adapter position.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Load.Resource.Bitmap;
using PriteMex.Helpers;
using PriteMex.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriteMex.Adapters
{
	internal class CharacterProfileAdapter : RecyclerView.Adapter
	{
		protected LayoutInflater inflater;
		private Context context;
		private Personagem personagem;
		/// <summary>
		/// Businesses shown after the header; items[i] appears at adapter position i + 1.
		/// </summary>
		private List<Empresa> items;

		/// <summary>
		/// View-type codes returned by GetItemViewType and matched in OnCreateViewHolder.
		/// </summary>
		static readonly int HEADER_VIEW = 1;
		static readonly int BUSINESS_VIEW = 2;

		/// <summary>
		/// Receives the clicked business's index into items. It is handed to each holder when the
		/// holder is created, so it must be assigned before the first rows are created; a later
		/// assignment does not reach existing holders.
		/// </summary>
		public Action<int> OnRowClick;

        public CharacterProfileAdapter(Context context, Personagem personagem, List<Empresa> items)
        {
            this.context = context;
            this.personagem = personagem;
            this.items = items;

            this.inflater = LayoutInflater.FromContext(context);
        }

		/// <summary>
		/// Replaces the list without notifying the RecyclerView, so the caller must call
		/// NotifyDataSetChanged afterwards for the rows and the header's business count to refresh.
		/// </summary>
		public void UpdateItems(List<Empresa> items)
		{
			this.items = items;
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			if (holder is CharacterProfileHeaderVh)
			{
				var vh = (holder as CharacterProfileHeaderVh);

				vh.patrimonyText.Text = MaskHelper.ToMoney(personagem.patrimonio, 99999, showCents: false, symbol: "$ ");
				vh.moneyText.Text = MaskHelper.ToMoney(personagem.dinheiro, 99999, showCents: false, symbol: "$ ");

                vh.patrimonyRankText.Text = "Rank #" + personagem.rank_patrimonio.ToString();
                vh.moneyRankText.Text = "Rank #" + personagem.rank_dinheiro.ToString();

                vh.businessCountText.Text = items.Count.ToString() + " business";
            }
			else
			{
				var vh = (holder as CharacterProfileBusinessRowVh);
				// Adapter position 1 maps to items[0], because the header occupies position 0.
				var item = items[position - 1];

				vh.businessNameText.Text = item.nome_fantasia;
				vh.segmentText.Text = item.dramo_atividade;
				vh.valuationText.Text = MaskHelper.ToMoney(item.valuation, 1000, showCents: false, symbol: "$ ");

				// The first equipped cosmetic of each kind wins; when none is equipped the result
				// is null, which selects the fallbacks below.
				var itemAvatar = item.inventario.FirstOrDefault(x => x.equipped == 1 && x.item.dtipo_cosmetico == "Avatars");
				var itemBorder = item.inventario.FirstOrDefault(x => x.equipped == 1 && x.item.dtipo_cosmetico == "Borders");

				if (itemAvatar == null)
				{
					// The fallback avatar is keyed by the first two lowercase letters of the name,
					// e.g. "Acme" gives "ac"; a name shorter than two characters makes Substring
					// throw.
					var usernameLower = item.nome_fantasia.ToLower().Substring(0, 2);

					Glide.With(context).Load("https://i0.wp.com/cdn.auth0.com/avatars/" + usernameLower + ".png?ssl=1")
						.Transform(new RoundedCorners(15))
						.Into(vh.businessImg);
				}
				else
				{
					Glide.With(context).Load("https://game-uploads.example/cosmeticos/" + itemAvatar.item.valor_efeito)
						.Transform(new RoundedCorners(15))
						.Into(vh.businessImg);
				}

				// Holders are recycled, so each branch resets what the other branches set: with no
				// border, the border image is cleared and the default avatar background is
				// restored.
				if (itemBorder == null)
				{
					vh.businessBorderImg.SetImageResource(0);
					vh.businessImg.SetBackgroundResource(Resource.Drawable.default_avatar_bg);

					return;
				}
				else
				{
					// An "img" border is an image drawn in the border view, so the avatar
					// background is cleared; a "hex" border is a color string for
					// Color.ParseColor, such as "#FF0000", painted as the avatar background while
					// the border image is cleared. Any other tipo_efeito changes neither view.
					if (itemBorder.item.tipo_efeito == "img")
					{
						vh.businessImg.SetBackgroundResource(0);
                        
						Glide.With(context).Load("https://game-uploads.example/cosmeticos/" + itemBorder.item.valor_efeito)
							.Into(vh.businessBorderImg);
					}
					else if (itemBorder.item.tipo_efeito == "hex")
					{
						vh.businessBorderImg.SetImageResource(0);

						vh.businessImg.SetBackgroundResource(Resource.Drawable.default_avatar_bg);
						vh.businessImg.SetBackgroundColor(Color.ParseColor(itemBorder.item.valor_efeito));
					}
				}
			}
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			if (viewType == HEADER_VIEW)
			{
				return new CharacterProfileHeaderVh(inflater.Inflate(Resource.Layout.profile_top_view, parent, false));
			}
			else
			{
				return new CharacterProfileBusinessRowVh(inflater.Inflate(Resource.Layout.home_empresa_view, parent, false), OnRowClick);
			}
		}

		/// <summary>
		/// One extra slot for the header, so an empty list still shows the header with "0
		/// business".
		/// </summary>
		public override int ItemCount => items.Count + 1;

		public override int GetItemViewType(int position)
		{
			if (position == 0)
				return HEADER_VIEW;
			else
				return BUSINESS_VIEW;
		}
	}

	/// <summary>
	/// Holder for the position-0 header; it looks up its text views once, when it is created.
	/// </summary>
	internal class CharacterProfileHeaderVh : RecyclerView.ViewHolder
	{
		public TextView patrimonyText { get; set; }
		public TextView patrimonyRankText { get; set; }
		public TextView moneyText { get; set; }
		public TextView moneyRankText { get; set; }
		public TextView businessCountText { get; set; }

		public CharacterProfileHeaderVh(View itemView) : base(itemView)
		{
			patrimonyText = itemView.FindViewById<TextView>(Resource.Id.patrimony_text);
			patrimonyRankText = itemView.FindViewById<TextView>(Resource.Id.patrimony_rank_text);
			moneyText = itemView.FindViewById<TextView>(Resource.Id.money_text);
			moneyRankText = itemView.FindViewById<TextView>(Resource.Id.money_rank_text);
			businessCountText = itemView.FindViewById<TextView>(Resource.Id.business_count_text);
		}
	}

	internal class CharacterProfileBusinessRowVh : RecyclerView.ViewHolder
	{
		public ImageView businessImg { get; set; }
		public ImageView businessBorderImg { get; set; }

		public TextView businessNameText { get; set; }
		public TextView segmentText { get; set; }
		public TextView valuationText { get; set; }

		public CharacterProfileBusinessRowVh(View itemView, Action<int> OnRowClickListener) : base(itemView)
		{
			businessImg = itemView.FindViewById<ImageView>(Resource.Id.business_image);
			businessBorderImg = itemView.FindViewById<ImageView>(Resource.Id.business_border_image);
			businessNameText = itemView.FindViewById<TextView>(Resource.Id.business_name_text);
			segmentText = itemView.FindViewById<TextView>(Resource.Id.business_segment_text);
			valuationText = itemView.FindViewById<TextView>(Resource.Id.valuation_text);

			itemView.Click += (e, i) => {
				itemView.StartAnimation(new AlphaAnimation(1f, 0.8f));

				// Subtracts one for the header so the callback gets an index into items; the fade
				// starts before the callback runs.
				OnRowClickListener(base.LayoutPosition - 1);
			};
		}
	}
}
