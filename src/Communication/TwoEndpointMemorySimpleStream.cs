/*
 * Connects two in-memory endpoints so that bytes sent on one are raised as DataReceived on the
 * other. The constructor links each endpoint to its peer; Send calls the peer's BackdoorData,
 * which copies the bytes and raises the event on the sender's thread, stamped with the receive
 * time.
 */
using System;
using TorteDex.Common;

namespace TorteDex.Communication
{
    public class TwoEndpointMemorySimpleStream
    {
        private class SimpleStream : ISimpleStream
        {
            public TwoEndpointMemorySimpleStream.SimpleStream OtherStreamEnd { get; set; }

            /// <summary>
            /// The timestamp argument is not passed on; the receiving end stamps data with
            /// DateTimePrecise.Now.
            /// </summary>
            public void Send(byte[] toSend, DateTime timestamp)
            {
                OtherStreamEnd.BackdoorData(toSend);
            }

            public void Send(byte[] toSend, int numOfBytes, DateTime timestamp)
            {
                OtherStreamEnd.BackdoorData(toSend, numOfBytes);
            }

            /// <summary>
            /// Private, yet callable from the peer, because C# access is checked per type, not per
            /// instance.
            /// </summary>
            private void BackdoorData(byte[] data)
            {
                OnDataReceived(data, DateTimePrecise.Now);
            }

            private void BackdoorData(byte[] byteBuffer, int numOfBytes)
            {
                OnDataReceived(byteBuffer, numOfBytes, DateTimePrecise.Now);
            }

            #region ISimpleStream Implementation

            public event EventHandler<StreamDataEventArgs> DataReceived;
            public event EventHandler<StreamDataEventArgs> DataSent;

            #endregion

            private void OnDataReceived(byte[] data, DateTime timestamp)
            {
                OnDataReceived(data, data.Length, timestamp);
            }

            private void OnDataReceived(byte[] byteBuffer, int byteCount, DateTime timestamp)
            {
                // With no subscriber the data is dropped, not buffered for later.
                if (DataReceived == null)
                {
                    return;
                }

                // Create a copy of the data.
                byte[] data = new byte[byteCount];
                // Copies only the valid bytes: a 64-byte buffer with byteCount 5 yields a 5-byte
                // array, independent of later changes to the sender's buffer.
                Array.Copy(byteBuffer, data, byteCount);

                var args = new StreamDataEventArgs
                               {
                                   Data = data,
                                   TimeStamp = timestamp
                               };

                DataReceived(this, args);
            }
        }


        private readonly SimpleStream _ss1 = new SimpleStream();

        public ISimpleStream SimpleStream1
        {
            get { return _ss1; }
        }

        private readonly SimpleStream _ss2 = new SimpleStream();

        public ISimpleStream SimpleStream2
        {
            get { return _ss2; }
        }


        /// <summary>
        /// Each end must point at the other before any Send, or OtherStreamEnd would be null.
        /// </summary>
        public TwoEndpointMemorySimpleStream()
        {
            _ss1.OtherStreamEnd = _ss2;
            _ss2.OtherStreamEnd = _ss1;
        }
    }
}
