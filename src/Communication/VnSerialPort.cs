using System;
using System.Threading;
using Microsoft.Win32;
using System.Collections.Generic;
using TorteDex.Common;
using TorteDex.Devices;

namespace TorteDex.Communication
{
    /// <summary>
    /// Class that wraps the .Net Framework implementation of the serial port
    /// providing additional methods that check for errors, send/receive the
    /// data and listens for data that is received.
    /// </summary>
    public class VnSerialPort : ISimpleStream
    {
        private string _portName;
        /// <summary>
        /// 9600 stands until a value is assigned, and any value assigned later must be one of
        /// VnDevice.SupportedBaudrates.
        /// </summary>
        private int _portBaudrate = 9600;
        private System.IO.Ports.SerialPort _sp;

        /// <summary>
        /// The maximum time that will be spend to continually try to open the port.
        /// </summary>
        private const int MaxTimeToSpendTryingToOpenPort = 1000;

        /// <summary>
        /// The amount of time that will be waited before trying to open the port again.
        /// </summary>
        private const int DelayBetweenPortOpenAttempts = 50;

        /// <summary>
        /// Gets if the port is connected and ready for use in communications with
        /// the TorteDex product.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (_sp == null)
                {
                    return false;
                }
                return _sp.IsOpen;
            }
        }

        /// <summary>
        /// The name of the serial port.  This is the name that is given by the
        /// operating system when the port is created.  For Windows, this would
        /// be COM1, COM2, etc.  Before calling <see cref="Connect"/> this value
        /// must be set.
        /// </summary>
        public string PortName
        {
            get { return _portName; }
            set
            {
                if (IsConnected)
                {
                    throw new InvalidOperationException("Unable to change PortName while connected to the port.");
                }
                _portName = value;
            }
        }

        /// <summary>
        /// The baudrate setting used to interface with the TorteDex product.
        /// </summary>
        public int PortBaudrate
        {
            get { return _portBaudrate; }
            set
            {
                if (IsConnected)
                {
                    throw new InvalidOperationException("Unable to change PortBaudrate while connected to the port.");
                }
                // Builds a list on each call because SupportedBaudrates is read as a sequence; a
                // value outside it throws and leaves the previous setting unchanged.
                if (!new List<int>(VnDevice.SupportedBaudrates).Contains(value))
                {
                    throw new ArgumentException(
                        $"The provide baudrate value of ({value}) is not a valid setting.");
                }
                _portBaudrate = value;
            }
        }

        /// <summary>
        /// Creates a serial port with the provided port name and baud rate.
        /// </summary>
        /// <param name="portName">The name of the serial port on the system. Example: "COM1"</param>
        /// <param name="baudRate">The corresponding Baud Rate for the serial connection.</param>
        public VnSerialPort(string portName, int baudRate)
        {
            // Goes through the property setters, so a null name is accepted here but Connect will
            // refuse it, and an unsupported rate throws.
            PortName = portName;
            PortBaudrate = baudRate;
        }

        /// <summary>
        /// Constructor. Should be used for scanning purposes.
        /// </summary>
        public VnSerialPort()
        { }

        /// <summary>
        /// Connects to the port using the provided settings.
        /// </summary>
        public void Connect()
        {
            if (PortName == null)
            {
                throw new InvalidOperationException(
                    "The PortName must be set before attempting to connect to the port.");
            }
            // A new SerialPort is created on every Connect, so the baud rate and name in force at
            // this moment are the ones used.
            _sp = new System.IO.Ports.SerialPort(PortName, PortBaudrate);
            lock (this)
            {
                _sp.Open();
                // The handler is attached after Open and under the same lock that SpDataReceived
                // takes, so no read can run before the connection is set up.
                _sp.DataReceived += SpDataReceived;
            }
        }

        /// <summary>
        /// Disconnects from the serial port.
        /// The port is closed on a separate thread to allow any blocking dataRead event to finish.
        /// </summary>
        public void Disconnect()
        {
            lock (this)
            {
                _sp.DataReceived -= SpDataReceived;
                // Close runs on a pool thread because a DataReceived handler may be blocked inside
                // a read; closing on this thread could wait on it forever.
                ThreadPool.QueueUserWorkItem(x => ((System.IO.Ports.SerialPort)x).Close(), _sp);
            }
            // Gives the queued Close time to run before the reference is dropped; the port may
            // still be closing when this returns.
            Thread.Sleep(200);
            _sp = null;
        }

        /// <summary>
        /// Disconnects from the serial port synchronously.
        /// This has the potential for deadlock and should not be used unless absolutely necessary.
        /// </summary>
        internal void AbsolutelyDisconnect()
        {
            lock (this)
            {
                _sp.DataReceived -= SpDataReceived;
                // Close runs on the calling thread while the lock is held, so a handler stuck in a
                // read can hold this up.
                _sp.Close();
            }
            _sp = null;
        }

        public void ChangeBaudrate(int newBaudrate)
        {
            // Uses the synchronous close so the old port is closed before the new one is opened on
            // the same name.
            AbsolutelyDisconnect();
            // An unsupported rate throws here, after the port is already closed, and leaves the
            // object disconnected.
            PortBaudrate = newBaudrate;
            Connect();
        }

        /// <summary>
        /// The event that will be triggered when data is received on the serial port.
        /// </summary>
        public event EventHandler<StreamDataEventArgs> DataReceived;

        /// <summary>
        /// The event that will be triggered when data has been sent out across the serial port.
        /// </summary>
        public event EventHandler<StreamDataEventArgs> DataSent;

        /// <summary>
        /// Sends a number of bytes out the serial port.
        /// </summary>
        /// <param name="toSend">The bytes to send.</param>
        public void Send(byte[] toSend, DateTime timestamp)
        {
            lock (this)
            {
                // Throws if not connected, since _sp is null then. DataSent fires only after the
                // write returns, outside the lock, so handlers can send again.
                _sp.Write(toSend, 0, toSend.Length);
            }
            OnDataSent(toSend, timestamp);
        }

        /// <summary>
        /// Sends the first <paramref name="numOfBytes"/> bytes out the serial port.
        /// </summary>
        /// <param name="toSend">The buffer holding the bytes to send.</param>
        /// <param name="numOfBytes">How many bytes from the start of the buffer to send.</param>
        /// <param name="timestamp">Timestamp corresponding to data send time.</param>
        public void Send(byte[] toSend, int numOfBytes, DateTime timestamp)
        {
            var data = new byte[numOfBytes];
            Array.Copy(toSend, data, numOfBytes);
            Send(data, timestamp);
        }

        /// <summary>
        /// A map that contains the results of any port scanning taking place.
        /// </summary>
        private static readonly
            Dictionary<string, DevicePortPair> PortScanResults = new Dictionary<string, DevicePortPair>();

        /// <summary>
        /// Scans all of the available ports on the computer and checks to see which
        /// devices are connected.
        /// </summary>
        /// <returns>An array containing all device/port pairs found.
        /// The result is empty if no device is found.</returns>
        public static DevicePortPair[] FindAllDevices()
        {
            return FindAll(System.IO.Ports.SerialPort.GetPortNames());
        }

        /// <summary>
        /// Scans all of the provided ports and checks to see which
        /// devices are connected.
        /// </summary>
        /// <returns>An array containing all device/port pairs found.
        /// The result is empty if no device is found.</returns>
        public static DevicePortPair[] FindAll(string[] portList)
        {
            // The results map is static and shared, so two scans run at the same time would clear
            // and fill each other's results.
            PortScanResults.Clear();

            var scannerThreads = new Dictionary<string, Thread>();
            foreach (var port in portList)
            {
                // One thread per port, so a slow or unresponsive port does not hold up the others;
                // the total time is about that of the slowest port.
                scannerThreads[port] = new Thread(PortScannerWorker)
                {
                    Name = $"Serial Port Scanner ({port})"
                };
            }

            foreach (var container in scannerThreads)
            {
                container.Value.Start(container.Key);
            }

            foreach (var container in scannerThreads)
            {
                // Every scanner is joined before the results are read, so the array holds all
                // devices found in this scan.
                container.Value.Join();
            }

            var result = new DevicePortPair[PortScanResults.Values.Count];
            PortScanResults.Values.CopyTo(result, 0);
            return result;
        }

        private static void PortScannerWorker(object portName)
        {
            var port = (string)portName;
            // A fresh instance per port keeps the scanner threads from sharing serial port state.
            // A port that is busy or fails to open is skipped; an exception left unhandled on this
            // thread would end the process.
            DevicePortPair result;
            try
            {
                result = new VnSerialPort { PortName = port }.ScanPort();
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException || ex is System.IO.IOException)
            {
                return;
            }
            if(result == null)
            {
                return;
            }
            lock(PortScanResults)
            {
                // The lock is needed because scanner threads write to the shared dictionary at the
                // same time.
                PortScanResults[port] = result;
            }
        }

        /// <summary>
        /// Checks and properly sets the configuration of the provided com port.
        /// 
        /// <para>Ensures that the communication time between bytes sent to a uSBxpress
        /// com port is kept to a minimum. Configures the comport through the registry
        /// so that when a specific comport is opened, the time for communicating a
        /// start of frame to the end of frame is kept to a minimum.</para>
        /// </summary>
        /// <param name="comPortName">the com port name to check and optimize for
        /// example: "COM4"</param>
        /// <returns>If the com port optimized successfully</returns>
        public static bool OptimizeComPort(string comPortName)
        {
            bool success = OptimizeComPort(comPortName, "CurrentControlSet");
            if (!success)
            {
                return false;
            }

            // On XP every ControlSet copy is also written, and the first failure stops the loop
            // and returns false.
            if (IsOsWinXp())
            {
                string[] controlSets = GetListOfAllControlSets();
                foreach (string set in controlSets)
                {
                    success = OptimizeComPort(comPortName, set);
                    if (!success)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private static bool OptimizeComPort(string comPortName, string controlSetName)
        {
            // Returns false when no FTDIBUS entry lists this port name, so ports from other
            // drivers report failure here.
            using RegistryKey ftdibus = LocateComPortKeyForSpecifiedControlSet(controlSetName, comPortName);
            if (ftdibus == null)
                return false;

            // Opened writable; this needs registry write access to HKLM and may throw without it.
            using RegistryKey deviceParameters = ftdibus.OpenSubKey(@"0000\Device Parameters", true);
            if (deviceParameters == null)
            {
                return false;
            }
            // Written as a DWORD of 1, the value the check method accepts as optimized.
            deviceParameters.SetValue("LatencyTimer", 1);
            return true;
        }

        private static bool IsOsWinXp()
        {
            OperatingSystem os = Environment.OSVersion;
            // Major 5 and Minor 1 or above matches Windows XP and Server 2003.
            return os.Platform == PlatformID.Win32NT &&
                   os.Version.Major == 5 &&
                   os.Version.Minor >= 1;
        }

        /// <summary>
        /// Gets the list of all control sets on the PC.
        /// </summary>
        /// <returns>The list of control sets on the PC.</returns>
        private static string[] GetListOfAllControlSets()
        {
            using RegistryKey system = Registry.LocalMachine.OpenSubKey("SYSTEM");

            var output = new List<string>();
            foreach (string subKeyName in system.GetSubKeyNames())
            {
                // A substring match, so "CurrentControlSet" is also listed alongside the numbered
                // sets when it shows up among the subkeys.
                if (subKeyName.Contains("ControlSet"))
                {
                    output.Add(subKeyName);
                }
            }
            return output.ToArray();
        }

        /// <summary>
        /// Determines if the provided com port is optimized for latency.
        /// 
        /// <para>Ensures that the communication time between bytes sent to a uSBxpress com port
        /// is kept to a minimum. Configures the comport through the registry so that when a
        /// specific comport is opened, the time for communicating a start of frame to the end
        /// of frame is kept to a minimum.</para>
        /// </summary>
        /// <returns>If the com port was verified whether it is optimized for fast communications.</returns>
        public static bool DetermineIfComPortIsOptimized(string comPortName)
        {
            bool success = DetermineIfComPortIsOptimized(comPortName, "CurrentControlSet");
            if (!success)
            {
                return false;
            }

            if (IsOsWinXp())
            {
                string[] controlSets = GetListOfAllControlSets();
                foreach (string set in controlSets)
                {
                    success = DetermineIfComPortIsOptimized(comPortName, set);
                    if (!success)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private static bool DetermineIfComPortIsOptimized(string comPortName, string controlSetName)
        {
            using RegistryKey ftdibus = LocateComPortKeyForSpecifiedControlSet(controlSetName, comPortName);
            // A missing key, value or a value that is not an int counts as optimized; only an int
            // other than 1 returns false.
            if (ftdibus == null)
                return true;

            using RegistryKey deviceParameters = ftdibus.OpenSubKey(@"0000\Device Parameters");
            if (deviceParameters == null)
            {
                return true;
            }
            var latencyTimerValue = deviceParameters.GetValue("LatencyTimer");
            if (latencyTimerValue == null)
            {
                return true;
            }
            if (latencyTimerValue.GetType() != typeof(int))
            {
                return true;
            }

            int latencyTimer = (int)latencyTimerValue;
            if (latencyTimer != 1)
            {
                return false;
            }

            return true;
        }

        private static RegistryKey LocateComPortKeyForSpecifiedControlSet(string controlSetName, string comPortName)
        {
            using RegistryKey systemEnum = Registry.LocalMachine.OpenSubKey($@"SYSTEM\{controlSetName}\Enum\FTDIBUS");
            if (systemEnum == null)
                return null;

            foreach (string subKeyName in systemEnum.GetSubKeyNames())
            {
                // Only the first instance subkey "0000" of each device is checked for the port
                // name.
                using var deviceParamsTest = systemEnum.OpenSubKey(subKeyName + @"\0000\Device Parameters");
                if (deviceParamsTest != null)
                {
                    var portNameValueTest = deviceParamsTest.GetValue("PortName");
                    // Equals compares the registry object with the string, so a match needs the
                    // stored value to be a string with identical case.
                    if (portNameValueTest != null && portNameValueTest.Equals(comPortName))
                    {
                        return systemEnum.OpenSubKey(subKeyName);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Attempts to figure out what sensor is connected to this port.
        /// </summary>
        /// <returns>If non-null, the device model found.</returns>
        public DevicePortPair ScanPort()
        {
            if(PortName == null)
            {
                throw new InvalidOperationException(
                    "PortName must be specified before running ScanPort.");
            }

            {
                var testSP = new System.IO.Ports.SerialPort(PortName);
                try
                {
                    // An ArgumentException means the name is not a usable port and ends the scan.
                    // Other exceptions from Open, such as a port in use, go up to the caller.
                    testSP.Open();
                }
                catch (ArgumentException)
                {
                    return null;
                }
                testSP.Close();
            }

            var allBaudrates = new List<int>(VnDevice.SupportedBaudrates);
            // Rates are tried from highest to lowest, so a device is first probed at the fastest
            // supported speed.
            allBaudrates.Sort((x, y) => -x.CompareTo(y));
            foreach (var baudrate in allBaudrates)
            {
                PortBaudrate = baudrate;
                try
                {
                    var startTime = DateTime.Now;
                    var opened = false;
                    // Retries Connect for up to 1000 ms, every 50 ms, while the port reports
                    // access denied, for example while another handle is still closing. If every
                    // try is refused, this rate is skipped.
                    while ((DateTime.Now.Subtract(startTime)).TotalMilliseconds < MaxTimeToSpendTryingToOpenPort)
                    {
                        try
                        {
                            Connect();
                            opened = true;
                            break;
                        }
                        catch (UnauthorizedAccessException)
                        { }
                        finally
                        {
                            // Runs even when Connect succeeds, so the port is always closed here;
                            // VnDevice.Connect below opens it again.
                            AbsolutelyDisconnect();
                        }
                        Thread.Sleep(DelayBetweenPortOpenAttempts);
                    }
                    if (!opened)
                        continue;
                }
                catch (System.IO.IOException)
                {
                    // An I/O error while opening skips this rate and moves on to the next one.
                    continue;
                }
                var cmd = new VnDevice(this) {RetransmitsEnabled = true};
                // Both branches wait 200 ms for a response; only the retransmit delay differs, 50
                // ms below 115200 and 25 ms at 115200 or above.
                if (baudrate < 115200)
                {
                    cmd.ResponseTimeout = 200;
                    cmd.RetransmitDelay = DelayBetweenPortOpenAttempts;
                } else {
                    cmd.ResponseTimeout = 200;
                    cmd.RetransmitDelay = 25;
                }

                try
                {
                    cmd.Connect();
                    var retVal = cmd.GetModelNumber();
                    // The first rate at which the model number comes back is taken as the device's
                    // rate.
                    return new DevicePortPair(retVal, PortName, baudrate);
                }
                catch (TimeoutException)
                { }
                finally
                {
                    // Closes on every path, including the successful return, so a scan never
                    // leaves the port open.
                    cmd.AbsolutelyDisconnect();
                }
            }

            return null;
        }

        #region Private

        private void SpDataReceived(object sender, 
            System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            byte[] receivedData;
            DateTime receivedTimestamp;
            lock (this)
            {
                // Checked under the lock because Disconnect can set _sp to null, and the port can
                // close, while this event is being handled.
                if (_sp == null)
                    return;
                if (!_sp.IsOpen)
                    return;

                // Reads only what is buffered now, so the array may be empty when nothing is
                // waiting.
                receivedData = new byte[_sp.BytesToRead];
                _sp.Read(receivedData, 0, receivedData.Length);
            }
            // The timestamp is taken after the read and outside the lock, so it marks when the
            // bytes were collected, not when they arrived.
            receivedTimestamp = DateTimePrecise.Now;
            OnDataReceived(receivedData, receivedTimestamp);
        }

        /// <summary>
        /// Helper method for calling the DataReceived delegate.
        /// </summary>
        /// <param name="data">The data to give to the event.</param>
        /// <param name="timestamp">The timestamp that the data event occurred.</param>
        private void OnDataReceived(byte[] data, DateTime timestamp)
        {
            DataReceived?.Invoke(this, new StreamDataEventArgs(timestamp, data));
        }

        /// <summary>
        /// Helper method for calling the DataSent delegate.
        /// </summary>
        /// <param name="data">The data to give to the event.</param>
        /// <param name="timestamp">The timestamp that the data event occurred.</param>
        private void OnDataSent(byte[] data, DateTime timestamp)
        {
            DataSent?.Invoke(this, new StreamDataEventArgs(timestamp, data));
        }
        #endregion

        public class DevicePortPair
        {
            public string DeviceModel { get; set; }
            public string ComPortName { get; set; }
            public int ComPortBaudrate { get; set; }

            public DevicePortPair(string deviceModel, string comPortName, int comPortBaudrate)
            {
                DeviceModel = deviceModel;
                ComPortName = comPortName;
                ComPortBaudrate = comPortBaudrate;
            }
        }
    }
}
