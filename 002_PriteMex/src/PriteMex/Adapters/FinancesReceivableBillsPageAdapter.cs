/*
 * Pages receivable bills by due round in a ViewPager, one page per ContasAReceber group, each
 * titled "Round" plus its round number. Each page is a new ListView over a
 * FinancesReceivableBillsAdapter for that group's bills. Unlike the payable pager it relays no
 * clicks and sets no tag. The ListView doubles as the page's key object, which IsViewFromObject
 * relies on.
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
    class FinancesReceivableBillsPageAdapter : PagerAdapter
    {
        Activity mContext;
        List<ContasAReceber> mContasAReceber;

        public FinancesReceivableBillsPageAdapter(Activity context, List<ContasAReceber> contasAReceber)
        {
            mContext = context;
            mContasAReceber = contasAReceber;
        }

        public override int Count
        {
            get {
                return mContasAReceber.Count; 
            }
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            ListView listView = new ListView(mContext);

            IListAdapter adapter = new FinancesReceivableBillsAdapter(mContext, mContasAReceber[position].contas_a_receber);
            listView.Adapter = adapter;
            // A 300-pixel bottom padding with clip-to-padding off lets the last rows scroll up
            // past the padding rather than being hidden under it.
            listView.SetPadding(0, 0, 0, 300);
            listView.SetClipToPadding(false);
            listView.VerticalScrollBarEnabled = false;

            (container as ViewPager).AddView(listView);

            return listView;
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
            return new Java.Lang.String("Round " + mContasAReceber[position].rodada_vencto.ToString());
        }
    }
}
