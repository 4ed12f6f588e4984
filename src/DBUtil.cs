/*
 * Reads numbers and flags from Firebase DataSnapshot or MutableData children through Convert, so a
 * value stored as long or as double reads the same way. A missing child (null Value) reads as 0 or
 * false. AddValue and CountUp read a child and then write the sum back to the same MutableData.
 */
using System;
using Firebase.Database;

namespace GameDB
{
    // Reads and counters on DB values (Firebase hands numbers as long or double).
    public static class DBUtil
    {
        public static void AddValue(MutableData mutableData, string key, int nValue)
        {
            // A missing child counts as 0, so the first CountUp writes 1; the sum is written as an
            // int.
            mutableData.Child(key).Value = GetIntValue(mutableData, key) + nValue;
        }

        public static void CountUp(MutableData mutableData, string key)
        {
            AddValue(mutableData, key, 1);
        }

        public static void UpdateValue(MutableData mutableData, string key, int nValue)
        {
            mutableData.Child(key).Value = nValue;
        }

        public static int GetIntValue(MutableData mutableData, string key)
        {
            // The long is cast to int unchecked, so values beyond the int range wrap.
            return (int)ParseLong(mutableData.Child(key).Value);
        }

        public static int GetIntValue(DataSnapshot snap, string key)
        {
            return (int)ParseLong(snap.Child(key).Value);
        }

        public static long GetLongValue(MutableData mutableData, string key)
        {
            return ParseLong(mutableData.Child(key).Value);
        }

        public static double GetDoubleValue(MutableData mutableData, string key)
        {
            object value = mutableData.Child(key).Value;
            return value == null ? 0 : Convert.ToDouble(value);
        }

        // ms since 1970 (UTC) -> local time
        public static DateTime Get_DateTime(long timeStamp)
        {
            // For example, 0 is 1970-01-01 00:00 UTC, returned in the device's local time zone.
            return DateTimeOffset.FromUnixTimeMilliseconds(timeStamp).LocalDateTime;
        }

        public static long ParseLong(object value)
        {
            // Convert.ToInt64 rounds a double to the nearest even integer, so 2.5 gives 2 and 3.5
            // gives 4; a non-numeric string throws.
            return value == null ? 0 : Convert.ToInt64(value);
        }

        public static bool ParseBool(object value)
        {
            // A number converts to true when it is nonzero; a string must read "True" or "False".
            return value == null ? false : Convert.ToBoolean(value);
        }
    }
}
