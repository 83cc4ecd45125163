// A calendar date packed into one number; a month or day of 0 is unknown.
namespace TaldaTor.Shared
{
    using System;
    using TaldaTor.Shared.Interfaces;

    public class SDNDate : IDate
    {
        public SDNDate(int value)
        {
            Value = value;
        }

        public int Value { get; }
        /// <summary>
        /// Day is the low 5 bits, month the next 4, and year the rest, so Encode(1901, 5, 3) =
        /// 1901*512 + 5*32 + 3 = 973475.
        /// </summary>
        public int Year => Value >> 9;
        public int Month => (Value >> 5) & 0xF;
        public int Day => Value & 0x1F;

        public static int Encode(int year, int month, int day)
        {
            // Clamps month to 0–12 and day to 0–31, so each stays in its own bits. A larger
            // encoded value is then always a later year, month and day.
            return (year << 9) | (Math.Max(0, Math.Min(month, 12)) << 5) | Math.Max(0, Math.Min(day, 31));
        }

        public int CompareTo(IDate other)
        {
            // Re-encodes both sides so that any IDate can be compared. A null other counts as
            // earlier, which gives 1.
            return other == null ? 1 : Encode(Year, Month, Day).CompareTo(Encode(other.Year, other.Month, other.Day));
        }

        public override string ToString()
        {
            // Shows as much of the date as is known, and a month of 0 gives the year alone.
            return Day > 0 && Month > 0 ? new DateTime(Year, Month, Day).ToString("d MMM yyyy")
                : Month > 0 ? new DateTime(Year, Month, 1).ToString("MMM yyyy") : Year.ToString();
        }
    }

    public static class Date
    {
        /// <summary>
        /// Wraps an already packed value. Use SDNDate.Encode to build that value from its parts.
        /// </summary>
        public static IDate CreateInstance(int value)
        {
            return new SDNDate(value);
        }
    }

    public class Age
    {
        private readonly int _years;

        public Age(SDNDate from, SDNDate to)
        {
            // Counts whole years: the difference of years, less one if the end date's month and
            // day fall earlier in the year. For example, 10 Jun 1900 to 9 Jun 1950 gives 49.
            _years = to.Year - from.Year - ((to.Month, to.Day).CompareTo((from.Month, from.Day)) < 0 ? 1 : 0);
        }

        public override string ToString()
        {
            return _years.ToString();
        }
    }

    public static class DataChecker
    {
        public const int DeathAgeQuestionable = 120;
    }
}
