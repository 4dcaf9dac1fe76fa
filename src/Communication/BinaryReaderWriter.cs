using System;
using System.Collections.Generic;

namespace TorteDex.Communication
{
    /// <summary>
    ///     BinaryReaderWriter wraps an ISimpleStream and can read and process binary commands from the VN-100/VN-200.
    ///     Note that the BinaryReaderWriter does not support sending binary messages directly so attempting to call
    ///     Send(byte[] toSend, DateTime timestamp) will cause a NotImplemented exception to be thrown.
    /// </summary>
    public class BinaryReaderWriter : ISimpleStream
    {
        private const byte SyncChar1 = 0xB5;
        private const byte SyncChar2 = 0x62;
        private readonly List<byte> _packetBuf = new List<byte>();
        private readonly ISimpleStream _stream;
        private bool _lastByteWasFirstSyncChar;
        private bool _startOfPacketFound;
        private int _completePacketLength;

        /// <summary>
        ///     The constructor creates a new BinaryReaderWriter around a given Stream
        /// </summary>
        /// <param name="stream">The Stream that should be wrapped by the BinaryReaderWriter</param>
        public BinaryReaderWriter(ISimpleStream stream)
        {
            _stream = stream;
            _stream.DataReceived += StreamDataReceived;
        }

        /// <summary>
        ///     When data is returned to the application the DataReceived event is used.
        /// </summary>
        public event EventHandler<StreamDataEventArgs> DataReceived;

        /// <summary>
        ///     When data is sent to the sensor the DataSent event is used.
        /// </summary>
        public event EventHandler<StreamDataEventArgs> DataSent;

        /// <summary>
        ///     The Send method cannot be exercised with the BinaryReaderWriter and will throw a NotImplementedException if it is
        ///     called.
        /// </summary>
        public void Send(byte[] toSend, DateTime timestamp)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        ///     The Send method cannot be exercised with the BinaryReaderWriter and will throw a NotImplementedException if it is
        ///     called.
        /// </summary>
        public void Send(byte[] toSend, int numOfBytes, DateTime timestamp)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        ///     The Send method cannot be exercised with the BinaryReaderWriter and will throw a NotImplementedException if it is
        ///     called.
        /// </summary>
        public void Send(char[] toSend, int numOfBytes, DateTime timestamp)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Raised payloads keep the two header bytes and the length field but leave out the
        /// checksum.
        /// </summary>
        private void StreamDataReceived(object sender, StreamDataEventArgs e)
        {
            foreach (var b in e.Data)
            {
                if (_startOfPacketFound)
                {
                    // The two sync bytes are never stored, so the buffer starts at the byte after
                    // 0x62.
                    _packetBuf.Add(b);

                    // Bytes 2 and 3 hold a little-endian payload length; the 6 adds the two header
                    // bytes after the sync pair and the two checksum bytes, so a length field of
                    // 0x0010 gives 22.
                    if (_packetBuf.Count == 4) _completePacketLength = _packetBuf[3] * 256 + _packetBuf[2] + 6;

                    if (_packetBuf.Count == _completePacketLength)
                    {
                        // A packet that fails the checksum is dropped silently, with no event
                        // raised.
                        if (IsPacketCorrect(_packetBuf))
                            OnDataReceived(e.TimeStamp, _packetBuf.GetRange(0, _packetBuf.Count - 2).ToArray());

                        // The packet is done, so the bytes after it are searched for the next
                        // 0xB5 0x62 pair.
                        _packetBuf.Clear();
                        _startOfPacketFound = false;
                    }

                    // Bytes inside a packet are not searched for the sync pair, so a payload that
                    // holds 0xB5 0x62 is kept whole.
                    continue;
                }

                if (_lastByteWasFirstSyncChar)
                {
                    if (b == SyncChar2)
                    {
                        _startOfPacketFound = true;
                        _packetBuf.Clear();
                    }
                }

                // Only the byte just before is remembered, so a sync pair split across two
                // DataReceived calls is still found.
                _lastByteWasFirstSyncChar = b == SyncChar1;
            }
        }

        /// <summary>
        /// The two running sums wrap at 256 because they are bytes, and cover every byte except the
        /// last two, which hold the expected ck0 and ck1.
        /// </summary>
        private static bool IsPacketCorrect(List<byte> packet)
        {
            byte ck0 = 0;
            byte ck1 = 0;

            for (var i = 0; i < packet.Count - 2; i++)
            {
                ck0 += packet[i];
                ck1 += ck0;
            }

            return ck0 == packet[packet.Count - 2] && ck1 == packet[packet.Count - 1];
        }

        private void OnDataReceived(DateTime timestamp, byte[] dataReceived)
        {
            if (DataReceived == null) return;
            var e = new StreamDataEventArgs(timestamp, dataReceived);
            DataReceived(this, e);
        }
    }
}
