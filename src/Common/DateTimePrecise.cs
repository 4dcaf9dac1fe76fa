using System;

namespace TorteDex.Common
{
    /// <summary>
    /// Supplies the timestamps given to sent and received data.
    /// </summary>
    public static class DateTimePrecise
    {
        /// <summary>
        /// Gets the current local date and time.
        /// </summary>
        public static DateTime Now
        {
            get { return DateTime.Now; }
        }
    }
}
