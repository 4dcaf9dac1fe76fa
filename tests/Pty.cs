using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using TorteDex.Communication;
using TorteDex.Stubs;

namespace TorteDex.Tests
{
    /// <summary>
    /// A pseudo-terminal pair made by socat in a temporary folder of its own: the library opens
    /// HostPort and the sensor stand-in DevicePort, both as real serial device nodes.
    /// </summary>
    internal sealed class PtyPair : IDisposable
    {
        private readonly string _folder;
        private readonly int _socatId;

        static PtyPair()
        {
            // Serial port events are raised on pool threads, and the tests hold pool threads while
            // they wait for replies; without spare threads the events wait for the pool to grow.
            int workers, completions;
            ThreadPool.GetMinThreads(out workers, out completions);
            ThreadPool.SetMinThreads(Math.Max(workers, 32), completions);
        }

        public PtyPair()
        {
            _folder = Directory.CreateTempSubdirectory("tortedex-pty-").FullName;
            HostPort = Path.Combine(_folder, "host");
            DevicePort = Path.Combine(_folder, "device");
            var arguments = string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", HostPort, DevicePort);
            using (var socat = Process.Start(new ProcessStartInfo("socat", arguments) { UseShellExecute = false }))
                _socatId = socat.Id;

            var deadline = DateTime.Now.AddSeconds(10);
            while (!File.Exists(HostPort) || !File.Exists(DevicePort))
            {
                if (DateTime.Now > deadline)
                    throw new TimeoutException("socat made no pseudo-terminal pair.");
                Thread.Sleep(10);
            }
        }

        public string HostPort { get; private set; }

        public string DevicePort { get; private set; }

        /// <summary>
        /// The opened device end, once the stand-in is on it.
        /// </summary>
        public VnSerialPort DeviceEnd { get; private set; }

        /// <summary>
        /// Opens the device end and puts the sensor stand-in on it.
        /// </summary>
        public SensorStandIn StartStandIn()
        {
            DeviceEnd = new VnSerialPort(DevicePort, 115200);
            DeviceEnd.Connect();
            return new SensorStandIn(DeviceEnd);
        }

        public void Dispose()
        {
            if (DeviceEnd != null && DeviceEnd.IsConnected)
                DeviceEnd.Disconnect();
            using (var socat = Process.GetProcessById(_socatId))
            {
                socat.Kill();
                socat.WaitForExit();
            }
            Directory.Delete(_folder, true);
        }
    }
}
