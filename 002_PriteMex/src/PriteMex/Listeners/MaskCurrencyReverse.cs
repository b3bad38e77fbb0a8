/*
 * Keeps an EditText in a two-decimal format filled from the right, as on a till: each typed digit
 * enters at the cents end and each deletion shifts digits back. Whether text grew or shrank is
 * judged only by its length against the last recorded text. Setting Text re-enters OnTextChanged,
 * and a flag turns that nested call into bookkeeping.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Widget;
using Java.Lang;
using System;
using System.Text.RegularExpressions;

namespace PriteMex.Listeners
{
    public class MaskCurrencyReverse : Java.Lang.Object, ITextWatcher, INoCopySpan
    {
        private readonly EditText _editText;
        /// <summary>
        /// True between writing the reformatted text and the re-entrant OnTextChanged that the
        /// write causes; that call only records the text and clears the flag.
        /// </summary>
        bool isUpdating;
        /// <summary>
        /// The last text seen, used only for its length; an empty value is treated as "0.00".
        /// </summary>
        string old;

        public MaskCurrencyReverse(EditText editText, string old = "")
        {
            _editText = editText;
            this.old = old;
        }

        public void AfterTextChanged(IEditable s)
        {

        }

        public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
        {
            
        }

        public void OnTextChanged(ICharSequence s, int start, int before, int count)
        {
            string str = s.ToString();
            string cleanString = "";

            if (isUpdating)
            {
                old = str;
                isUpdating = false;
                return;
            }

            if (old.Length == 0)
                old = "0.00";

            isUpdating = true;

            try
            {
                // Insertion examples: "0.001"→"0.01", "0.015"→"0.15", "0.152"→"1.52". Deletion
                // examples: "0.0"→"0.00", "0.1"→"0.01", "1.5"→"0.15", "12.3"→"1.23".
                if (str.Length > old.Length)
                {
                    // inserção de digitos
                    if (Regex.IsMatch(str, @"^0\.00\d{1}$"))
                        cleanString = "0.0" + str.Substring(str.Length - 1);
                    else if (Regex.IsMatch(str, @"^0\.0\d{2}$"))
                        cleanString = "0." + str.Substring(str.Length - 2);
                    else if (Regex.IsMatch(str, @"^0\.\d{3}$"))
                        cleanString = str.Substring(2, 1) + "." + str.Substring(3);
                    else
                    {
                        // Moves the first digit after the point to before it: "1.234" becomes "1"
                        // + "2" + "." + "34" = "12.34".
                        cleanString = str.Substring(0, str.LastIndexOf('.')) + str.Substring(str.LastIndexOf('.') + 1, 1) + "." + str.Substring(str.LastIndexOf('.') + 2);
                    }
                }
                else
                {
                    // remoção de digitos
                    if (Regex.IsMatch(str, @"^0\.0$"))
                        cleanString = "0.00";
                    else if (Regex.IsMatch(str, @"^0\.\d{1}$"))
                        cleanString = "0.0" + str.Substring(str.Length - 1, 1);
                    else if (Regex.IsMatch(str, @"^\d{1}\.\d{1}$"))
                        cleanString = "0." + str.Substring(str.LastIndexOf('.') - 1, 1) + str.Substring(str.LastIndexOf('.') + 1);
                    else
                        cleanString = str.Substring(0, str.LastIndexOf('.') - 1) + "." + str.Substring(str.LastIndexOf('.') - 1, 1) + str.Substring(str.LastIndexOf('.') + 1);
                }
                _editText.Text = cleanString;
                // Puts the cursor back at the end, since new digits are always taken from the
                // right.
                _editText.SetSelection(cleanString.Length);
            }
            catch (System.ArgumentOutOfRangeException)
            {
                // Text the patterns cannot handle, such as text with no point where LastIndexOf
                // gives -1, is left unchanged and simply recorded.
                old = str;
                isUpdating = false;
            }
        }
    }
}
