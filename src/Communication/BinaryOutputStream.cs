using System;
using System.Collections.Generic;
using System.Reflection;
using TorteDex.Devices;

namespace TorteDex.Communication
{
    /// <summary>
    ///     Reads the sensor's binary output packets from an ISimpleStream. A packet is the sync byte 0xFA, the groups
    ///     byte, one little-endian option word per group present, the payload, and a CRC-16 sent high byte first.
    /// </summary>
    public class BinaryOutputStream
    {
        private const byte SyncByte = 0xFA;

        /// <summary>
        ///     The option enum of each output group, in the bit order of the groups byte.
        /// </summary>
        private static readonly Type[] GroupOptionTypes =
        {
            typeof(BinaryOutputConfig.CommonGroupOptions),
            typeof(BinaryOutputConfig.TimeGroupOptions),
            typeof(BinaryOutputConfig.ImuGroupOptions),
            typeof(BinaryOutputConfig.GpsGroupOptions),
            typeof(BinaryOutputConfig.AttitudeGroupOptions),
            typeof(BinaryOutputConfig.InsGroupOptions)
        };

        /// <summary>
        ///     For each group, the payload size of each option bit, taken from its BinaryOutputInfo attribute.
        /// </summary>
        private static readonly Dictionary<int, byte>[] FieldSizes = BuildFieldSizes();

        private readonly List<byte> _buffer = new List<byte>();
        private readonly ISimpleStream _stream;
        private EventHandler<StreamDataEventArgs> _dataReceived;

        /// <summary>
        ///     Creates a reader of the binary output arriving on the given stream.
        /// </summary>
        /// <param name="stream">The stream the sensor's output arrives on.</param>
        public BinaryOutputStream(ISimpleStream stream)
        {
            _stream = stream;
        }

        /// <summary>
        ///     Raised once for each packet whose CRC holds, with the packet from its sync byte through its CRC. The
        ///     stream is listened to only while this event has a handler, so a reader left without one can be collected.
        /// </summary>
        public event EventHandler<StreamDataEventArgs> DataReceived
        {
            add
            {
                lock (_buffer)
                {
                    if (_dataReceived == null)
                        _stream.DataReceived += StreamDataReceived;
                    _dataReceived += value;
                }
            }
            remove
            {
                lock (_buffer)
                {
                    _dataReceived -= value;
                    if (_dataReceived == null)
                        _stream.DataReceived -= StreamDataReceived;
                }
            }
        }

        private static Dictionary<int, byte>[] BuildFieldSizes()
        {
            var sizes = new Dictionary<int, byte>[GroupOptionTypes.Length];
            for (var g = 0; g < GroupOptionTypes.Length; g++)
            {
                sizes[g] = new Dictionary<int, byte>();
                foreach (var field in GroupOptionTypes[g].GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    var info = field.GetCustomAttribute<BinaryOutputInfoAttribute>();
                    if (info != null)
                        sizes[g][Convert.ToInt32(field.GetValue(null))] = info.DataSize;
                }
            }
            return sizes;
        }

        private void StreamDataReceived(object sender, StreamDataEventArgs e)
        {
            lock (_buffer)
            {
                _buffer.AddRange(e.Data);

                while (true)
                {
                    var syncIndex = _buffer.IndexOf(SyncByte);
                    if (syncIndex == -1)
                    {
                        // Nothing here can start a packet.
                        _buffer.Clear();
                        return;
                    }
                    _buffer.RemoveRange(0, syncIndex);

                    var length = PacketLength();
                    if (length == 0)
                        // Wait for more bytes.
                        return;

                    if (length > 0 && Crc16(_buffer, 1, length - 1) == 0)
                    {
                        var packet = _buffer.GetRange(0, length).ToArray();
                        _buffer.RemoveRange(0, length);
                        OnDataReceived(packet, e.TimeStamp);
                        continue;
                    }

                    // Not a packet: search again after this sync byte.
                    _buffer.RemoveAt(0);
                }
            }
        }

        /// <summary>
        ///     The length of the packet starting at the front of the buffer, 0 when more bytes are needed to tell,
        ///     or -1 when the header names a group or field of no known size.
        /// </summary>
        private int PacketLength()
        {
            if (_buffer.Count < 2)
                return 0;

            var groups = _buffer[1];
            if (groups >> GroupOptionTypes.Length != 0)
                return -1;

            var length = 2;
            var payload = 0;
            for (var g = 0; g < GroupOptionTypes.Length; g++)
            {
                if ((groups & (1 << g)) == 0)
                    continue;
                if (_buffer.Count < length + 2)
                    return 0;

                var options = _buffer[length] | (_buffer[length + 1] << 8);
                length += 2;
                for (var bit = 0; bit < 16; bit++)
                {
                    if ((options & (1 << bit)) == 0)
                        continue;
                    byte size;
                    if (!FieldSizes[g].TryGetValue(1 << bit, out size))
                        return -1;
                    payload += size;
                }
            }

            length += payload + 2;
            return _buffer.Count < length ? 0 : length;
        }

        /// <summary>
        ///     CRC-CCITT starting at 0, by the steps of VnAsciiPacket's 16-bit CRC.
        /// </summary>
        private static ushort Crc16(List<byte> data, int start, int count)
        {
            var crc = (ushort) 0;
            for (var i = start; i < start + count; i++)
                crc = VnAsciiPacket.UpdateCrc16(crc, data[i]);
            return crc;
        }

        private void OnDataReceived(byte[] packet, DateTime timestamp)
        {
            _dataReceived?.Invoke(this, new StreamDataEventArgs(timestamp, packet));
        }
    }
}
