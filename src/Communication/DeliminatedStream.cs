using System;
using System.Collections.Generic;
using System.Text;

namespace TorteDex.Communication
{
    /// <summary>
    ///     This is a specialized stream wrapper for reading ASCII responses from the VN-100/VN-200 sensor.
    /// </summary>
    public class DeliminatedStream : ISimpleStream
    {
        private const string DefaultEndDelimination = "\r\n";
        private const string DefaultStartDelimination = "";
        private readonly List<byte> _bytesToProcess = new List<byte>();
        private readonly ISimpleStream _ss;
        private EventHandler<StreamDataEventArgs> _dataReceived;

        /// <summary>
        ///     Initializes a new instance of the <see cref="DeliminatedStream" /> class.
        /// </summary>
        /// <param name="ss">
        ///     The ISimpleStream instance that the DeliminatedStream is wrapped around.
        /// </param>
        public DeliminatedStream(ISimpleStream ss)
        {
            _ss = ss;
            StartDelimination = DefaultStartDelimination;
            EndDelimination = DefaultEndDelimination;
        }

        /// <summary>
        ///     Finalizes an instance of the <see cref="DeliminatedStream" /> class.
        /// </summary>
        ~DeliminatedStream()
        {
            _ss.DataReceived -= Ss_DataReceived;
        }

        /// <summary>
        ///     The start delimiter
        /// </summary>
        public string StartDelimination { get; set; }

        /// <summary>
        ///     The end delimiter
        /// </summary>
        public string EndDelimination { get; set; }

        /// <summary>
        ///     When data is returned to the application the DataReceived event is used. The wrapped stream
        ///     is listened to only while this event has a handler, so a wrapper left without one can be
        ///     collected while the wrapped stream lives on.
        /// </summary>
        public event EventHandler<StreamDataEventArgs> DataReceived
        {
            add
            {
                lock (_bytesToProcess)
                {
                    if (_dataReceived == null)
                        _ss.DataReceived += Ss_DataReceived;
                    _dataReceived += value;
                }
            }
            remove
            {
                lock (_bytesToProcess)
                {
                    _dataReceived -= value;
                    if (_dataReceived == null)
                        _ss.DataReceived -= Ss_DataReceived;
                }
            }
        }

        /// <summary>
        ///     When data is sent to the sensor the DataSent event is used.
        /// </summary>
        public event EventHandler<StreamDataEventArgs> DataSent;

        /// <summary>
        ///     Send method is used to send data to the sensor.  The timestamp parameter is assumed to be
        ///     specified in local time.
        /// </summary>
        public void Send(byte[] toSend, DateTime timestamp)
        {
            // An empty StartDelimination adds no bytes, so by default only "\r\n" is appended to
            // the command.
            var toSendDel = new List<byte>();
            toSendDel.AddRange(Encoding.UTF8.GetBytes(StartDelimination));
            toSendDel.AddRange(toSend);
            toSendDel.AddRange(Encoding.UTF8.GetBytes(EndDelimination));
            _ss.Send(toSendDel.ToArray(), timestamp);
        }

        /// <summary>
        ///     This Send method is not implemented
        /// </summary>
        public void Send(byte[] toSend, int numOfBytes, DateTime timestamp)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        ///     This Send method is not implemented
        /// </summary>
        public void Send(char[] toSend, int numOfBytes, DateTime timestamp)
        {
            throw new NotImplementedException();
        }

        private void Ss_DataReceived(object sender, StreamDataEventArgs args)
        {
            // Locking on the buffer keeps concurrent DataReceived calls from interleaving their
            // bytes.
            lock (_bytesToProcess)
                ProcessReadBytes(args.Data, args.TimeStamp);
        }

        private void ProcessReadBytes(IEnumerable<byte> data, DateTime timestamp)
        {
            _bytesToProcess.AddRange(data);

            // The whole buffer is decoded again on each call, so a multibyte UTF-8 character cut
            // at a chunk boundary can decode wrongly before its remaining bytes arrive.
            var strToProcess = Encoding.UTF8.GetString(_bytesToProcess.ToArray());
            while (true)
            {
                // With no start delimiter this stays 0 and every line begins at the start of the
                // remaining text.
                var startDelLength = 0;
                var endDelIndex = 0;

                if (StartDelimination.Length > 0)
                {
                    startDelLength = strToProcess.IndexOf(StartDelimination);
                    if (startDelLength == -1)
                        //Did not find the start delimiter in the string
                        break;

                    startDelLength += StartDelimination.Length;
                }

                endDelIndex = -1;
                // A line ends at the whole EndDelimination, which the Substring below drops; an
                // ending split across two chunks is found once its last part arrives.
                for (var i = startDelLength; i < strToProcess.Length; i++)
                {
                    if (string.CompareOrdinal(strToProcess, i, EndDelimination, 0, EndDelimination.Length) != 0)
                        continue;
                    endDelIndex = i;
                    break;
                }

                if (endDelIndex == -1)
                    //Did not find the end delimiter in the string
                    break;

                //Now we will check to the see if the start delimiter occurs
                //before the end delimiter
                var startDelIndex = StartDelimination.Length > 0
                    ? strToProcess.IndexOf(StartDelimination, startDelLength)
                    : -1;
                // A second start delimiter before the line end means the first one began a line
                // that was never finished, so that partial line is skipped.
                if (startDelIndex > -1 && startDelIndex < endDelIndex)
                {
                    //By shifting so the Start Delimiter becomes index 0, we will not
                    //search unnecessarily on the next loop iteration
                    strToProcess = strToProcess.Substring(startDelLength);
                    continue;
                }

                var str = strToProcess.Substring(startDelLength, endDelIndex - startDelLength);
                strToProcess = strToProcess.Substring(endDelIndex + EndDelimination.Length);
                // Exceptions from subscribers are swallowed so one bad handler cannot stop the
                // rest of the lines from being delivered or leave the buffer unsaved.
                try
                {
                    OnDataReceived(
                        Encoding.UTF8.GetBytes(str),
                        timestamp);
                }
                catch (Exception)
                {
                }
            }

            // Whatever follows the last full line is re-encoded and kept as the start of the next
            // call's buffer.
            _bytesToProcess.Clear();
            _bytesToProcess.AddRange(Encoding.UTF8.GetBytes(strToProcess));
        }

        private void OnDataReceived(byte[] cmdPacket, DateTime timestamp)
        {
            if (_dataReceived == null) return;
            var args = new StreamDataEventArgs
                       {
                           Data = cmdPacket,
                           TimeStamp = timestamp
                       };

            _dataReceived(this, args);
        }
    }
}
