/*
 * An EditText that keeps the cursor pinned at the end of its text. Any other selection is replaced
 * by a caret at the end.
 */
using Android.Content;

namespace PriteMex.Helpers
{
    public class NonSelectableEditText : Android.Widget.EditText
    {
        public NonSelectableEditText(Context context) : base(context)
        {
        }

        protected override void OnSelectionChanged(int selStart, int selEnd)
        {
            if (Text != null && (selStart != Text.Length || selEnd != Text.Length))
            {
                // SetSelection calls back into this method with end positions, which then pass
                // through to the base.
                SetSelection(Text.Length, Text.Length);
                return;
            }

            base.OnSelectionChanged(selStart, selEnd);
        }
    }
}
