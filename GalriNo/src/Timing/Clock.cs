using System;

namespace GalriNo.Timing
{
    /// <summary>
    /// The application's clock: every date that crosses a boundary (JSON, storage) is normalised by it.
    /// </summary>
    public static class Clock
    {
        public static DateTimeKind Kind { get; set; } = DateTimeKind.Local;

        public static DateTime Now => Kind == DateTimeKind.Utc ? DateTime.UtcNow : DateTime.Now;

        public static DateTime Normalize(DateTime dateTime)
        {
            if (Kind == DateTimeKind.Unspecified)
                return dateTime;
            if (dateTime.Kind == DateTimeKind.Unspecified)
                return DateTime.SpecifyKind(dateTime, Kind);
            return Kind == DateTimeKind.Utc ? dateTime.ToUniversalTime() : dateTime.ToLocalTime();
        }
    }
}
