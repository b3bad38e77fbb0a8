/*
 * Makes a LinearLayoutManager report no support for predictive item animations, so RecyclerView
 * skips its pre-layout pass; everything else comes from the base class.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;

namespace PriteMex.Helpers
{
    public class LinearLayoutManagerWrapper : LinearLayoutManager
    {
        public LinearLayoutManagerWrapper(Context context, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout)
        {

        }

        public override bool SupportsPredictiveItemAnimations()
        {
            return false;
        }
    }
}
