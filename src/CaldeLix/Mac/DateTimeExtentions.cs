using System;
using Foundation;

namespace CaldeLix.Mac
{
    public static class DateTimeExtentions
    {
        /// <summary>
        /// Converts a DateTime for a date picker; an unspecified kind is taken as local time.
        /// </summary>
        public static NSDate DateTimeToNSDate(this DateTime date)
        {
            if (date.Kind == DateTimeKind.Unspecified)
            {
                date = DateTime.SpecifyKind(date, DateTimeKind.Local);
            }

            return (NSDate)date;
        }
    }
}
