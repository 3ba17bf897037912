// Stand-in for Mono.Android's Java.Util.Calendar, GregorianCalendar, CalendarField and Date, on the
// device clock.
using System;

namespace Java.Util
{
    public enum CalendarField
    {
        Year = 1,
    }

    public class Date : Java.Lang.Object
    {
        public Date(long date)
        {
            Time = date;
        }

        public long Time { get; }
    }

    public abstract class Calendar : Java.Lang.Object
    {
        protected DateTimeOffset time = Android.Host.Device.Now;

        public virtual void Add(CalendarField field, int amount)
        {
            // Fields other than Year throw NotSupportedException here, while Java's Calendar adds
            // to any field.
            if (field != CalendarField.Year)
                throw new NotSupportedException(field.ToString());
            time = time.AddYears(amount);
        }

        public Date Time => new Date(time.ToUnixTimeMilliseconds());
    }

    public class GregorianCalendar : Calendar
    {
        public GregorianCalendar()
        {
        }
    }
}
