using System;

namespace TorteDex.Communication
{
    /// <summary>
    /// Declares the functionality for stream data reception and sending.
    /// </summary>
    public interface ISimpleStream 
    {
        /// <summary>
        /// Occurs when new byte data is available for reading.
        /// </summary>
        event EventHandler<StreamDataEventArgs> DataReceived;

        /// <summary>
        /// Occurs when data has been sent on the stream.
        /// </summary>
        event EventHandler<StreamDataEventArgs> DataSent;



        /// <summary>
        /// Sends data along the stream.
        /// </summary>
        /// <param name="toSend">Data to send along the stream.</param>
        /// <param name="timestamp">Timestamp corresponding to data send time.</param>
        void Send(byte[] toSend, DateTime timestamp);

        /// <summary>
        /// Sends a portion of data along the stream.
        /// </summary>
        /// <param name="toSend">Data to send along the stream.</param>
        /// <param name="numOfBytes">How much of the sent data is valid.</param>
        /// <param name="timestamp">Timestamp corresponding to data send time.</param>
        void Send(byte[] toSend, int numOfBytes, DateTime timestamp);
    }
}
