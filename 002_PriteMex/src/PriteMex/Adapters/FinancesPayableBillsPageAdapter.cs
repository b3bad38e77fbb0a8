/*
 * Pages payable bills by due round in a ViewPager, one page per ContasAPagar group, each titled
 * with its round. Each page is a fresh ListView backed by a FinancesPayableBillsAdapter over that
 * group's bills. The page's pay and assistant-card clicks are relayed to PayBtnClick and
 * CardAssistantClick. Pages are added to and removed from the pager directly, and the ListView
 * itself serves as the page's key object.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Widget;
using Android.Views;
using AndroidX.ViewPager.Widget;
using PriteMex.Helpers;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    class FinancesPayableBillsPageAdapter : PagerAdapter
    {
        Activity mContext;
        List<ContasAPagar> mContasAPagar;
        public Action<ContaAPagar> PayBtnClick;

        bool mAssistenteFinanceiro;
        public Action CardAssistantClick;

        public FinancesPayableBillsPageAdapter(Activity context, List<ContasAPagar> contasAPagar, bool assistenteFinanceiro)
        {
            mContext = context;
            mContasAPagar = contasAPagar;
            mAssistenteFinanceiro = assistenteFinanceiro;
        }

        /// <summary>
        /// Replaces the groups without notifying the pager; Count and any page created afterwards
        /// read the new list.
        /// </summary>
        public void UpdateItems(List<ContasAPagar> contasAPagar)
        {
            mContasAPagar = contasAPagar;
        }

        public override int Count
        {
            get {
                return mContasAPagar.Count; 
            }
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            ListView listView = new ListView(mContext);

            FinancesPayableBillsAdapter adapter = new FinancesPayableBillsAdapter(mContext, mContasAPagar[position].contas_a_pagar, mAssistenteFinanceiro);
            listView.Adapter = adapter;
            // A 300-pixel bottom padding with clip-to-padding off lets the last rows scroll up
            // past the padding instead of being cut off under it.
            listView.SetPadding(0, 0, 0, 300);
            listView.SetClipToPadding(false);
            listView.VerticalScrollBarEnabled = false;
            listView.Tag = position;

            adapter.BtnClick += (conta) =>
            {
                PayBtnClick(conta);
            };

            adapter.CardAssitantClick += () =>
            {
                CardAssistantClick();
            };

            (container as ViewPager).AddView(listView);

            return listView;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            (container as ViewPager).RemoveView(@object as View);
        }

        /// <summary>
        /// This comparison works because InstantiateItem returns the ListView itself as the key
        /// object.
        /// </summary>
        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            return view == @object;
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String("Round " + mContasAPagar[position].rodada_vencto.ToString());
        }
    }
}
