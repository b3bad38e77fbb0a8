/*
 * Extension method that formats a number as money text. Numbers of at least minValueToFormat and
 * beyond 999 in size are shortened to K, M, B or T with up to two decimals. Other numbers get
 * thousands separators, with or without cents.
 */
using System.Globalization;

namespace PriteMex.Helpers
{
    public static class MaskHelper
    {
        /// <summary>
        /// Each trailing comma in the custom formats divides by 1000, so 1,234,567 with "0,,.##M"
        /// gives "$ 1.23M". A value below minValueToFormat always falls through to the plain
        /// format.
        /// </summary>
        public static string ToMoney(this double num, double minValueToFormat = 0, bool showCents = false, string symbol = "$ ")
        {
            // acima de 1 trilhão -> T
            if (num >= minValueToFormat && (num > 999999999999.0 || num < -999999999999.0))
                return symbol + num.ToString("0,,,,.##T", CultureInfo.InvariantCulture);

            // acima de 1 bilhão -> B
            if (num >= minValueToFormat && (num > 999999999.0 || num < -999999999.0))
                return symbol + num.ToString("0,,,.##B", CultureInfo.InvariantCulture);

            // acima de 1 milhão -> M
            if (num >= minValueToFormat && (num > 999999.0 || num < -999999.0))
                return symbol + num.ToString("0,,.##M", CultureInfo.InvariantCulture);

            // acima de 1 mil -> K
            if (num >= minValueToFormat && (num > 999.0 || num < -999.0))
                return symbol + num.ToString("0,.##K", CultureInfo.InvariantCulture);

            // N2 and N0 use the current culture, while the shortened forms use the invariant
            // culture.
            if (showCents)
                return symbol + num.ToString("N2");

            return symbol + num.ToString("N0");
        }
    }
}
