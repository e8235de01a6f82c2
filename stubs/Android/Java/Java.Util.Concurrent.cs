// Stand-in for java.util.concurrent.TimeUnit of Mono.Android (a Java enum, bound as a class).
using System;

namespace Java.Util.Concurrent
{
    public sealed class TimeUnit : Java.Lang.Object
    {
        public static readonly TimeUnit Milliseconds = new TimeUnit(TimeSpan.FromMilliseconds(1));

        private readonly TimeSpan unit;

        private TimeUnit(TimeSpan unit)
        {
            this.unit = unit;
        }

        internal TimeSpan ToTimeSpan(long duration)
        {
            return TimeSpan.FromTicks(unit.Ticks * duration);
        }
    }
}
