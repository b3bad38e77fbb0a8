/*
 * Parses date strings and converts them to device-local time; ConvertStrDate returns the current
 * UTC time instead of throwing when parsing fails.
 */
using System;

namespace PriteMex.Helpers
{
    public static class DateTimeHelper
    {
        public static DateTime ConvertStrDate(string pdate)
        {
            DateTime now;
            if (!DateTime.TryParse(pdate, out now))
            {
                now = DateTime.UtcNow;
            }

            return now;
        }


        public static DateTime AdjustTimeZone(DateTime pdate)
        {
            //From Brazil time zone (UTC-3) to local time
            pdate = pdate.AddHours(3);
            pdate = DateTime.SpecifyKind(pdate, DateTimeKind.Utc);
            pdate = pdate.ToLocalTime();
            return pdate;
        }
    }
}
