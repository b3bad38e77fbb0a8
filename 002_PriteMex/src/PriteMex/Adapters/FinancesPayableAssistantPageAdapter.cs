/*
 * Pages accounts payable in a ViewPager, one page per entry of the ContasAPagar list titled
 * "Round" plus its rodada_vencto. Each page is a ListView whose FinancesPayableAssistantAdapter
 * gets the page index, that entry's accounts and the current selection list. Checkbox changes from
 * any page are forwarded through CheckboxChecked.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PriteMex.Models;
using Java.Lang;
using System.Collections.Generic;
using AndroidX.ViewPager.Widget;
using AndroidX.AppCompat.Widget;

namespace PriteMex.Adapters
{
    class FinancesPayableAssistantPageAdapter : PagerAdapter
    {
        Activity mContext;
        List<ContasAPagar> mContasAPagar;
        List<KeyValuePair<int, int>> mContasSelecionadas;

        public Action<bool, int> CheckboxChecked;

        public FinancesPayableAssistantPageAdapter(Activity context, List<ContasAPagar> contasAPagar)
        {
            mContext = context;
            mContasAPagar = contasAPagar;
        }

        /// <summary>
        /// Pages built after this call get the new list; pages already instantiated keep the list
        /// reference they were given.
        /// </summary>
        public void UpdateSelected(List<KeyValuePair<int, int>> contasSelecionadas)
        {
            mContasSelecionadas = contasSelecionadas;
        }

        public override int Count => mContasAPagar.Count;

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var listView = new ListView(mContext);
            // mContasSelecionadas stays null until UpdateSelected is called, and that null is what
            // gets passed to pages created before then.
            var adapter = new FinancesPayableAssistantAdapter(mContext, position, mContasAPagar[position].contas_a_pagar, mContasSelecionadas);
            listView.Adapter = adapter;
            // A 600-pixel bottom padding with clipping turned off lets the last rows scroll up
            // clear of the padding area.
            listView.SetPadding(0, 0, 0, 600);
            listView.SetClipToPadding(false);
            listView.VerticalScrollBarEnabled = false;
            listView.Tag = position;

            adapter.CheckboxChecked += (isChecked, id_tipo_conta) =>
            {
                // Invoked without a null check, so CheckboxChecked must be assigned before a
                // checkbox on any page changes.
                CheckboxChecked.Invoke(isChecked, id_tipo_conta);
            };


            (container as ViewPager).AddView(listView);
            // The ListView is both the page view and the key object, which is why IsViewFromObject
            // can compare them by identity.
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

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String("Round " + mContasAPagar[position].rodada_vencto.ToString());
        }
    }
}
