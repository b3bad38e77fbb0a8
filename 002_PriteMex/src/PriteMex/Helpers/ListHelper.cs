/*
 * Extension method that sets a ListView's fixed height to the measured height of every row plus
 * the dividers between them. It builds and measures each row through the adapter, then requests a
 * new layout.
 */
using Android.Widget;

namespace PriteMex.Helpers
{
    static class ListHelper
    {
        public static void SetDynamicHeight(this Android.Widget.ListView mListView)
        {

            var mListAdapter = mListView.Adapter;

            if (mListAdapter == null)
            {
                // when adapter is null
                return;
            }
            int height = 0;
            // In Unspecified mode each row reports its natural size rather than fitting the list's
            // current bounds.
            int desiredWidth = Android.Views.View.MeasureSpec.MakeMeasureSpec(mListView.Width, Android.Views.MeasureSpecMode.Unspecified);

            int desiredHeight = Android.Views.View.MeasureSpec.MakeMeasureSpec(mListView.Height, Android.Views.MeasureSpecMode.Unspecified);

            for (int i = 0; i < mListAdapter.Count; i++)
            {
                // With no convertView, one new row view is built and measured for each item.
                var listItem = mListAdapter.GetView(i, null, mListView);
                listItem.Measure(desiredWidth, desiredHeight);

                height += listItem.MeasuredHeight;
            }

            var ph = mListView.LayoutParameters;

            // Dividers sit only between rows, so there is one fewer divider than rows; 3 rows of
            // 100 with a divider of 2 give 304.
            ph.Height = height + (mListView.DividerHeight * (mListAdapter.Count - 1));

            mListView.LayoutParameters = ph;
            mListView.RequestLayout();
        }
    }
}
