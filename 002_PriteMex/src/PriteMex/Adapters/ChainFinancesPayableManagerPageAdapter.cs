/*
 * Builds one ViewPager page for each entry in the payables list. Each page is a ListView backed by
 * a ChainFinancesPayableManagerAdapter, which receives that entry's contas_a_pagar plus the shared
 * selection list, the unpaid-manager flag and the per-chain assistant flags. Checkbox changes from
 * every page are forwarded through the single CheckboxChecked action. The hosting screen therefore
 * sees one stream of (checked, id_tipo_conta, ordem_rede) events, whichever page the change came
 * from.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    class ChainFinancesPayableManagerPageAdapter : PagerAdapter
    {
        private Activity mContext;
        private List<ContasAPagar> mContasAPagar;
        /// <summary>
        /// This stays null until UpdateSelected is called, so pages instantiated before that call
        /// receive null.
        /// </summary>
        private List<KeyValuePair<int, string>> mContasSelecionadas;
        public Action<bool, int, string> CheckboxChecked;
        private bool mIsManagerNotPaid;
        private List<bool> mHasAssistant;

        public ChainFinancesPayableManagerPageAdapter(Activity context,
            List<ContasAPagar> contasAPagar,
            bool isManagerNotPaid,
            List<bool> hasAssistant)
        {
            mContext = context;
            mContasAPagar = contasAPagar;
            mIsManagerNotPaid = isManagerNotPaid;
            mHasAssistant = hasAssistant;
        }

        /// <summary>
        /// This only swaps the stored reference. The list is read when a page is instantiated, so
        /// pages that are already built are not rebuilt here.
        /// </summary>
        public void UpdateSelected(List<KeyValuePair<int, string>> contasSelecionadas)
        {
            mContasSelecionadas = contasSelecionadas;
        }

        public override int Count => mContasAPagar.Count;

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            ListView list = new ListView(mContext);
            ChainFinancesPayableManagerAdapter adapter = new ChainFinancesPayableManagerAdapter(
                mContext,
                position,
                mContasAPagar[position].contas_a_pagar,
                mContasSelecionadas,
                mIsManagerNotPaid,
                mHasAssistant);
            list.Adapter = adapter;
            // The 600-pixel bottom padding, with clipping turned off, lets rows scroll into the
            // padded area instead of stopping above it.
            list.SetPadding(0, 0, 0, 600);
            list.SetClipToPadding(false);
            list.VerticalScrollBarEnabled = false;
            list.Tag = position;
            // The CheckboxChecked field is read when the event fires, so it may be assigned after
            // pages exist. It must be set before any checkbox changes.
            adapter.CheckboxChecked += (isChecked, id_tipo_conta, ordem_rede) =>
            {
                CheckboxChecked(isChecked, id_tipo_conta, ordem_rede);
            };

            (container as ViewPager).AddView(list);

            // The ListView itself serves as the page key. That is why IsViewFromObject compares by
            // identity and DestroyItem removes the object directly as a view.
            return list;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            (container as ViewPager).RemoveView(@object as View);
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            return view == @object;
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            // For example, rodada_vencto 3 gives the tab title "Round 3".
            return new Java.Lang.String("Round " + mContasAPagar[position].rodada_vencto);
        }
    }
}
