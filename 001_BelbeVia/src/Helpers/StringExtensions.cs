/*
 * Turns a timestamp into a compact age label relative to the current UTC time, in a short form
 * that drops to hours and minutes and a long form that stops at days.
 */
using System;

namespace BelbeVia.Helpers
{
	public static class StringExtensions
	{
        public static string FormatPostedBeforeText(this DateTime dateTime)
        {
            // Counts calendar-date differences, so a time late yesterday is 1 day even if under 24
            // hours ago; a future date gives a negative count.
            var days = (DateTime.UtcNow.Date - dateTime.Date).Days;
            // Years and months use fixed 365- and 31-day lengths with integer division: 400 days
            // gives 1Y, 62 days gives 2M.
            if (days > 365)
            {
                return $"{days / 365}Y";
            }
            if (days > 31)
            {
                return $"{days / 31}M";
            }
            if (days > 7)
            {
                return $"{days / 7}W";
            }
            if (days > 0)
            {
                return $"{days}d";
            }
            // Reached only on the same date or a future one; Hours is the span's hour component,
            // so 3h20m ago shows 3h.
            if ((DateTime.UtcNow - dateTime).Hours > 0)
            {
                return $"{(DateTime.UtcNow - dateTime).Hours}h";
            }
            if ((DateTime.UtcNow - dateTime).Minutes > 0)
            {
                return $"{(DateTime.UtcNow - dateTime).Minutes}m";
            }
            
            return "0m";
        }
        
        /// <summary>
        /// Same thresholds with lowercase units but no hour or minute step, so any same-day time
        /// reads 0d.
        /// </summary>
        public static string FormatPostedBeforeLongText(this DateTime dateTime)
        {
            var days = (DateTime.UtcNow.Date - dateTime.Date).Days;
            if (days > 365)
            {
                return $"{days / 365}y";
            }
            if (days > 31)
            {
                return $"{days / 31}m";
            }
            if (days > 7)
            {
                return $"{days / 7}w";
            }
            return $"{days}d";
        }
    }
}
