/*
 * Pager adapter that gives each ContasAReceber entry its own page: a ListView of that entry's
 * receivables, titled by its due round. Each page view is itself the key object the ViewPager
 * keeps. That is why IsViewFromObject compares by reference and DestroyItem removes the same
 * object.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using PriteMex.Models;
using Java.Lang;
using System.Collections.Generic;

namespace PriteMex.Adapters
{
    class ChainFinancesPaymentsViewerPageAdapter : PagerAdapter
    {
        Activity mContext;
        List<ContasAReceber> mContasAReceber;

        public ChainFinancesPaymentsViewerPageAdapter(Activity context, List<ContasAReceber> contasAReceber)
        {
            mContext = context;
            mContasAReceber = contasAReceber;
        }

        public override int Count => mContasAReceber.Count;

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            ListView receivableBillsList = new ListView(mContext);

            FinancesReceivableBillsAdapter adapter = new FinancesReceivableBillsAdapter(mContext, mContasAReceber[position].contas_a_receber);
            receivableBillsList.Adapter = adapter;
            // SetPadding is in pixels. 300 at the bottom with clipping turned off lets the last
            // rows scroll up above the bottom edge.
            receivableBillsList.SetPadding(0, 0, 0, 300);
            receivableBillsList.SetClipToPadding(false);
            receivableBillsList.VerticalScrollBarEnabled = false;

            (container as ViewPager).AddView(receivableBillsList);

            return receivableBillsList;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            (container as ViewPager).RemoveView(@object as View);
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            // InstantiateItem returns the ListView itself, so a page matches its key only when the
            // two are the same instance.
            return view == @object;
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            // Titles come from the entry's due round. For example, rodada_vencto 4 gives "Round
            // 4".
            return new Java.Lang.String("Round " + mContasAReceber[position].rodada_vencto.ToString());
        }
    }
}
