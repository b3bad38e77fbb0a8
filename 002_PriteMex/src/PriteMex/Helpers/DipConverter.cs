/*
 * Converts density-independent pixel sizes to physical pixels using the display metrics of the
 * Activity passed to the constructor.
 */
using System;
using Android.App;
using Android.Content;
using Android.Util;

namespace RaltaTor.Helpers
{
    class DipConverter
    {
        public Activity context;

        public DipConverter(Context context)
        {
            // Throws InvalidCastException if the context is not an Activity.
            this.context = (Activity)context;
        }
        public int GetPxFromDp(int input)
        {
            DisplayMetrics displayMetrics = new DisplayMetrics();
            context.WindowManager.DefaultDisplay.GetMetrics(displayMetrics);
            // Convert.ToInt32 rounds to the nearest integer rather than truncating; at density
            // 1.5, 15 dp gives 22.5, which rounds to 22.
            return Convert.ToInt32((TypedValue.ApplyDimension(ComplexUnitType.Dip, input, displayMetrics)));
        }
    }
}
