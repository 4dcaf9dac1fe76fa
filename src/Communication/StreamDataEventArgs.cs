using System;

namespace TorteDex.Communication
{
    /// <summary>
    /// Event arguments for any <see cref="ISimpleStream"/> data event.
    /// </summary>
    public class StreamDataEventArgs : EventArgs
    {
        /// <summary>
        /// The time that the data event occurred.
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// An array of all bytes that were involved with the data event.
        /// </summary>
        public byte[] Data { get; set; }

        public StreamDataEventArgs() { }

        public StreamDataEventArgs(DateTime timestamp, byte[] data)
        {
            TimeStamp = timestamp;
            // Data is stored as given, so a handler that changes the array changes it for every
            // other handler of the same event.
            Data = data;
        }
    }
}
