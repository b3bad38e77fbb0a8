/*
 * Chart formatters that turn numeric chart positions into labels from a list of integer keys and
 * strings. Both return an empty string when no key matches.
 */
using Android.Util;
using MikePhil.Charting.Formatter;
using System.Collections.Generic;
using System.Linq;

namespace PriteMex.Helpers
{
    class DefaultValueFormmater : ValueFormatter
    {
        private List<KeyValuePair<int, string>> keysValues;

        public DefaultValueFormmater(List<KeyValuePair<int, string>> keysValues)
        {
            this.keysValues = keysValues;
        }

        public override string GetFormattedValue(float value)
        {
            // The float is compared exactly to the int key, so 2.0 finds key 2 but 2.5 finds no
            // label.
            var index = keysValues.FindIndex(x => x.Key == value);

            if(index > -1)
                return keysValues[index].Value;
            else
                return "";
        }
    }

    /// <summary>
    /// Labels axis ticks rather than values, truncating each value to an integer before lookup.
    /// </summary>
    class CashFlowValueFormmater : ValueFormatter
    {
        private List<KeyValuePair<int, string>> keysValues;

        public CashFlowValueFormmater(List<KeyValuePair<int, string>> keysValues)
        {
            this.keysValues = keysValues;
        }

        public override string GetAxisLabel(float value, MikePhil.Charting.Components.AxisBase axis)
        {
            // Truncation means 2.7 uses key 2's label; with duplicate keys, the first entry wins.
            if(keysValues.Any(x => x.Key == (int)value))
            {
                return keysValues.Find(x => x.Key == (int)value).Value;
            }               
            else
                return "";
        }
    }
}
