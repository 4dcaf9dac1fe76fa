using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using TorteDex.Common;
using TorteDex.Devices;

namespace TorteDex.Communication
{
    /// <summary>
    /// Allows reading and writing TorteDex ABC commands on a simple stream.
    /// </summary>
    public class CommandReaderWriter
    {
        /// <summary>
        /// Transforms a command just before it is encoded and sent; every Write passes the command
        /// through it when set.
        /// </summary>
        public delegate string FinalizeCommandToSend(string cmdToSend);

        /// <summary>
        /// Returns false to drop a received packet before any parsing; ProcessFoundPacket calls it
        /// unconditionally, so it must be set before data arrives.
        /// </summary>
        public delegate bool VerifyPacket(string packet);

        public class AsyncOutputReceivedEventArgs : EventArgs
        {
            public string AsyncOutput { get; set; }

            public DateTime TimeStamp { get; set; }
        }

        public class ErrorMessageReceivedEventArgs : EventArgs
        {
            public int ErrorCode { get; set; }

            public DateTime TimeStamp { get; set; }
        }

        public event EventHandler<AsyncOutputReceivedEventArgs> AsyncOutputReceived;

        public event EventHandler<ErrorMessageReceivedEventArgs> AsyncErrorReceived;

        public FinalizeCommandToSend FinalizeCommandToSendProvider { get; set; }

        public VerifyPacket VerifyPacketProvider { get; set; }

        private int _responseTimeout = DefaultCommandResponseTimeout;

        private int _retransmitDelay = DefaultRetransmitDelay;



        /// <summary>
        /// Milliseconds to wait for a reply; -1 (Timeout.Infinite) waits forever, and anything
        /// below -1 is rejected.
        /// </summary>
        public int ResponseTimeout
        {
            get { return _responseTimeout; }
            set
            {
                if (value < -1)
                {
                    throw new ArgumentOutOfRangeException();
                }
                _responseTimeout = value;
            }
        }

        private const int DefaultCommandResponseTimeout = 10000;

        private const int DefaultRetransmitDelay = 500;

        public bool RetransmitsEnabled { get; set; }

        /// <summary>
        /// Milliseconds between resends when RetransmitsEnabled is true; zero is accepted.
        /// </summary>
        public int RetransmitDelay
        {
            get { return _retransmitDelay; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("Negative values are not valid for the RetransmitDelay property.");
                }
                _retransmitDelay = value;
            }
        }


        public bool IsStarted { get; private set; }

        private readonly DeliminatedStream _dcs;

        /// <summary>
        /// Signalled for each queued response and each VNERR packet so a waiting Read wakes up;
        /// Read resets it after dequeuing so it does not spin on a stale signal.
        /// </summary>
        private readonly AutoResetEvent _responseReceivedEvent = new AutoResetEvent(false);

        private readonly Queue<string> _receivedResponses = new Queue<string>();

        /// <summary>
        /// Set from the receive path when a VNERR packet arrives; Read turns it into an exception
        /// on its next loop pass.
        /// </summary>
        private bool _errorReceivedForCommand;

        private int _errorCodeForCommand;

        private readonly List<string> _asyncHeaders;

        private readonly UTF8Encoding _encoding = new UTF8Encoding();

        
        /// <summary>
        /// Initializes a new instance of the <see cref="CommandReaderWriter" /> class.
        /// </summary>
        /// <param name="ss">Sets the <see cref="DeliminatedStream" /> as a wrapped <see cref="ISimpleStream" />.</param>
        /// <param name="asyncHeaders">The async headers</param>
        public CommandReaderWriter(ISimpleStream ss, IEnumerable<string> asyncHeaders)
        {
            _asyncHeaders = new List<string>(asyncHeaders);
            _dcs = new DeliminatedStream(ss);
            // Received packets are split on the '$' start character.
            _dcs.StartDelimination = "$";
            RetransmitsEnabled = false;
            IsStarted = false;
        }

        public CommandReaderWriter(ISimpleStream ss) : this(ss, new string[] {})
        {
        }

        /// <summary>
        /// Starts the CommandReaderWriter by invoking the DataReceived event.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown if the CommandReaderWriter has already been started.</exception>
        public void Start()
        {
            if (IsStarted)
            {
                throw new InvalidOperationException("CommandReaderWriter has already been started.");
            }

            // Incoming packets are only processed while subscribed, so nothing is queued before
            // Start or after Stop.
            _dcs.DataReceived += Dcs_DataReceived;
            IsStarted = true;
        }

        /// <summary>
        /// Stops the CommandReaderWriter by ceasing the invocation of the DataReceived event.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown if the CommandReaderWriter has not been started.</exception>
        public void Stop()
        {
            if (!IsStarted)
            {
                throw new InvalidOperationException("CommandReaderWriter has not been started.");
            }

            _dcs.DataReceived -= Dcs_DataReceived;
            IsStarted = false;
        }

        
        /// <summary>
        /// Sends a command and returns the first reply that starts with responseCheck, or any reply
        /// if it is null. With retransmits, the command is resent every RetransmitDelay until
        /// ResponseTimeout runs out.
        /// </summary>
        public string Transaction(string cmd, string responseCheck = null)
        {

            if (!IsStarted)
            {
                throw new InvalidOperationException("CommandReaderWriter has not been started.");
            }

            // Replies left over from an earlier command would otherwise be taken as the answer to
            // this one.
            lock (_receivedResponses)
            {
                _receivedResponses.Clear();
            }

            var tStart = DateTimePrecise.Now;

            while (true)
            {
                Write(cmd, DateTimePrecise.Now);

                if (!RetransmitsEnabled)
                {
                    return Read(responseCheck);
                }

                bool cutShort = false;
                int timeout;
                if (ResponseTimeout == Timeout.Infinite)
                {
                    timeout = RetransmitDelay;
                }
                else
                {
                    // Time left of the overall timeout. Example: ResponseTimeout 10000, 9700 ms
                    // elapsed, delay 500 gives 300, so this wait is the last one.
                    var remainingTimeout = (int) (ResponseTimeout - (DateTimePrecise.Now.Subtract(tStart)).TotalMilliseconds);
                    if (remainingTimeout < 0)
                    {
                        remainingTimeout = 0;
                    }
                    if (remainingTimeout > RetransmitDelay)
                    {
                        timeout = RetransmitDelay;
                    }
                    else
                    {
                        timeout = remainingTimeout;
                        // The final, shortened wait; if it also fails the loop ends with a timeout
                        // instead of sending again.
                        cutShort = true;
                    }
                }
                string readResponse;
                if (Read(timeout, out readResponse, responseCheck))
                {
                    return readResponse;
                }

                if (cutShort)
                {
                    break;
                }
            }

            throw new TimeoutException("No response was received.");
        }

        public void Write(string cmd, DateTime timestamp)
        {
            if (!IsStarted)
            {
                throw new InvalidOperationException("CommandReaderWriter has not been started.");
            }

            if (FinalizeCommandToSendProvider != null)
            {
                cmd = FinalizeCommandToSendProvider(cmd);
            }

            byte[] bytes = _encoding.GetBytes(cmd);

            // Clears any error left from a previous command so it is not thrown for this one.
            _errorReceivedForCommand = false;
            _dcs.Send(bytes, timestamp);
        }


        
        /// <summary>
        /// Reads a response synchronously with a timeout specified by the <see cref="CommandReaderWriter.ResponseTimeout" /> instance property.
        /// The response may be filtered by an expected response if specified.
        /// </summary>
        /// <param name="responseCheck">Causes the CommandReaderWriter to ignore messages that do not start with this string. Can be null to accept all messages.</param>
        /// <returns>Returns the response string if one is received within the <see cref="CommandReaderWriter.ResponseTimeout" /> property.</returns>
        /// <exception cref="System.TimeoutException">Thrown if no response is received within the <see cref="CommandReaderWriter.ResponseTimeout" /> property.</exception>
        public string Read(string responseCheck = null)
        {

            string response;
            if (Read(ResponseTimeout, out response, responseCheck))
            {
                return response;
            }

            throw new TimeoutException("No response was received.");
        }

        private bool Read(int timeout, out string response, string responseCheck = null)
        {

            // Does not reset _errorReceivedForCommand; calling function must do so if appropriate.

            if (timeout < -1)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (!IsStarted)
            {
                throw new InvalidOperationException("CommandReaderWriter has not been started.");
            }

            var tStart = DateTimePrecise.Now;

            while (true)
            {

                // Checked before each dequeue, so a device error wins over a reply queued at the
                // same time.
                if (_errorReceivedForCommand)
                {
                    var ex = VnDeviceException.MakeExceptionFromErrorCode((VnDevice.ErrorCode)_errorCodeForCommand);
                    _errorReceivedForCommand = false;
                    throw ex;
                }

                response = null;
                lock (_receivedResponses)
                {
                    if (_receivedResponses.Count > 0)
                    {
                        response = _receivedResponses.Dequeue();
                        _responseReceivedEvent.Reset();
                    }
                }

                if (response != null)
                {
                    // No specific check for a specific received response. Simply return the received response.
                    if (responseCheck == null)
                    {
                        return true;
                    }

                    // If the responseCheck has been specified, verify that the response is valid.
                    if (!CheckResponse(responseCheck, response))
                    {
                        // Non-matching replies are consumed and dropped, not put back, and the
                        // wait continues within the same overall timeout.
                        continue;
                    }

                    // A valid response has been received. Return the response.
                    return true;
                }


                if (timeout == Timeout.Infinite)
                {
                    _responseReceivedEvent.WaitOne(Timeout.Infinite, false);
                }
                else
                {
                    // Measured from the start of this call, so skipped replies do not extend the
                    // total wait.
                    var remainingTimeout = timeout - (DateTimePrecise.Now.Subtract(tStart)).TotalMilliseconds;
                    if (remainingTimeout < 0)
                    {
                        return false;
                    }
                    _responseReceivedEvent.WaitOne((int) remainingTimeout, false);
                }
            }
        }

        private static bool CheckResponse(string expectedResponseStart, string receivedResponse)
        {
            // Check the content of the line to see if it starts with the expected response.
            return receivedResponse.StartsWith(expectedResponseStart);
        }

        private void Dcs_DataReceived(object sender, StreamDataEventArgs args)
        {
            ProcessFoundPacket(_encoding.GetString(args.Data), args.TimeStamp);
        }

        /// <summary>
        /// Runs on the stream's receive callback, separate from the thread waiting in Read.
        /// </summary>
        private void ProcessFoundPacket(string packet, DateTime timestamp)
        {
            if (!VerifyPacketProvider(packet))
            {
                return;
            }

            // The checksum is not currently part of the processed packet.
            int starIndex = packet.IndexOf('*');

            // Packets without a checksum are discarded.
            if (starIndex == -1)
            {
                return;
            }

            // Index 1 means nothing but the '$' comes before the '*', so there is no content.
            if (starIndex == 1)
            {
                // Starting the packet with a star doesn't make sense.
                return;
            }

            // At least two characters must follow the '*'. Example: "$ABC*5" has length 6 and star
            // index 4, and 4 > 3, so it is dropped.
            if (starIndex > packet.Length - 3)
            {
                // Malformed packet; star character with no hex checksum found.
                return;
            }

            // Get the packet without the '*' and checksum that follows.
            string strippedPacket = packet.Substring(0, starIndex);

            IList<string> fields = VnAsciiPacket.SplitPacket(strippedPacket);

            // Determine if the packet contains the async data header we are listening for.
            if (_asyncHeaders.Contains(fields[0]))
            {
                OnAsyncOutputReceived(strippedPacket, timestamp);
                return;
            }

            if ("VNERR".Equals(fields[0]))
            {
                int errorCode;
                // The error code field is parsed as hexadecimal; an unparsable code drops the
                // packet silently.
                if (!int.TryParse(fields[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out errorCode))
                {
                    return;
                }
                // The flag is set before the event is raised, so a command that a handler's caller
                // sends next clears it instead of finding it set afterwards. The code is stored
                // before the flag, so a Read that sees the flag throws for this code, and the
                // response event wakes a Read that is waiting.
                _errorCodeForCommand = errorCode;
                _errorReceivedForCommand = true;
                _responseReceivedEvent.Set();
                OnAsyncErrorReceived(errorCode, timestamp);
                return;
            }

            lock (_receivedResponses)
            {
                _receivedResponses.Enqueue(strippedPacket);
            }

            _responseReceivedEvent.Set();
        }

        private void OnAsyncOutputReceived(string asyncOutput, DateTime timestamp)
        {
            if (AsyncOutputReceived == null)
            {
                return;
            }

            var args = new AsyncOutputReceivedEventArgs
                                {
                                    AsyncOutput = asyncOutput,
                                    TimeStamp = timestamp
                                };

            AsyncOutputReceived(this, args);
        }

        private void OnAsyncErrorReceived(int errorCode, DateTime timestamp)
        {
            if (AsyncErrorReceived == null)
            {
                return;
            }

            var args = new ErrorMessageReceivedEventArgs
                           {
                               ErrorCode = errorCode,
                               TimeStamp = timestamp
                           };

            AsyncErrorReceived(this, args);
        }
    }
}
