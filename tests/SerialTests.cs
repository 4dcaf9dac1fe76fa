using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using TorteDex.Communication;
using TorteDex.Devices;
using Xunit;

namespace TorteDex.Tests
{
    public class SerialPortTests
    {
        /// <summary>
        /// Waits until the text received on the port reads as expected, or gives up after a while.
        /// </summary>
        private static string WaitForText(StringBuilder received, string expected)
        {
            // Polls every 10 ms for up to 10 seconds. On a timeout it returns whatever text has
            // arrived, so the caller's Assert.Equal fails and shows the partial text.
            var deadline = DateTime.Now.AddSeconds(10);
            while (true)
            {
                // The DataReceived handler appends under this same lock, so a read never overlaps
                // an append.
                lock (received)
                {
                    if (received.ToString() == expected || DateTime.Now > deadline)
                        return received.ToString();
                }
                // Sleeps outside the lock so the handler can append while this thread waits.
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void SendsAndReceivesOverASerialDevice()
        {
            using (var pty = new PtyPair())
            {
                // A port built without a name or baud rate is expected to refuse Connect.
                Assert.Throws<InvalidOperationException>(() => new VnSerialPort().Connect());
                // 14400 is expected to be rejected as a baud rate when the port is constructed.
                Assert.Throws<ArgumentException>(() => new VnSerialPort(pty.HostPort, 14400));

                var host = new VnSerialPort(pty.HostPort, 115200);
                var device = new VnSerialPort(pty.DevicePort, 115200);
                var received = new StringBuilder();
                var sent = new List<string>();
                device.DataReceived += (s, e) => { lock (received) received.Append(Encoding.ASCII.GetString(e.Data)); };
                host.DataSent += (s, e) => sent.Add(Encoding.ASCII.GetString(e.Data));
                host.Connect();
                device.Connect();

                host.Send(Encoding.ASCII.GetBytes("one,"), DateTime.Now);
                // A count of 4 sends only "two,", and DataSent reports just those bytes, so sent
                // ends up as "one," and "two,".
                host.Send(Encoding.ASCII.GetBytes("two,three"), 4, DateTime.Now);
                Assert.Equal("one,two,", WaitForText(received, "one,two,"));
                Assert.Equal(new[] { "one,", "two," }, sent);

                // The setter is expected to throw while the port is connected, so ChangeBaudrate
                // is used for the change instead.
                Assert.Throws<InvalidOperationException>(() => host.PortBaudrate = 9600);
                host.ChangeBaudrate(9600);
                Assert.Equal(9600, host.PortBaudrate);
                host.Send(Encoding.ASCII.GetBytes("four"), DateTime.Now);
                // "four" arrives directly after "two," because no separator is sent.
                Assert.Equal("one,two,four", WaitForText(received, "one,two,four"));

                host.Disconnect();
                device.Disconnect();
                Assert.False(host.IsConnected);
            }
        }

        [Fact]
        public void FindsTheSensorOnAPort()
        {
            using (var pty = new PtyPair())
            {
                pty.StartStandIn();

                // A port that fails to open is skipped.
                var found = Assert.Single(VnSerialPort.FindAll(new[] { pty.HostPort, pty.HostPort + "-missing" }));

                Assert.Equal("VN-200T-CR", found.DeviceModel);
                Assert.Equal(pty.HostPort, found.ComPortName);
                Assert.Contains(found.ComPortBaudrate, VnDevice.SupportedBaudrates);
                Assert.Equal(VnDeviceType.Vn200ThermalRugged, VnDevice.DetermineDeviceType(pty.HostPort, 115200));
            }
        }
    }

    public class SerialDeviceTests
    {
        [Fact]
        public void ConnectsOnAPortAndHandsItOn()
        {
            using (var pty = new PtyPair())
            {
                pty.StartStandIn();
                var device = new VnDevice(pty.HostPort, 115200);
                device.Connect();
                device.Disconnect();
                device.Connect();
                Assert.Equal("VN-200T-CR", device.GetModelNumber());

                // Upconvert takes over the open connection: the original object reports
                // disconnected and the Vn200 reports connected.
                var vn200 = Vn200.Upconvert(device);

                Assert.False(device.IsConnected);
                Assert.True(vn200.IsConnected);
                Assert.Equal("VN-200T-CR", vn200.GetModelNumber());
                vn200.Disconnect();
            }
        }

        [Fact]
        public void ChangesAndFindsTheBaudrate()
        {
            using (var pty = new PtyPair())
            {
                var standIn = pty.StartStandIn();
                using (var sensor = new Vn200(pty.HostPort, 115200))
                {
                    sensor.Connect();

                    sensor.ChangeBaudrate(230400);
                    Assert.Equal(230400, sensor.SerialPortBaudrate);
                    Assert.Equal("230400", standIn.Registers[5]);

                    sensor.SetAsyncDataOutputType(VnDevice.AsyncOutputType.YprMagAccelAngular);
                    // With this output type selected, 57600 is expected to fail with
                    // InsufficientBaudRate and leave both sides at 230400.
                    var ex = Assert.Throws<VnDeviceException>(() => sensor.ChangeBaudrate(57600));
                    Assert.Equal(VnDevice.ErrorCode.InsufficientBaudRate, ex.ErrorCode);
                    Assert.Equal(230400, sensor.SerialPortBaudrate);
                    Assert.Equal(230400, sensor.GetSerialBaudrate());

                    // Only the host side moves to 460800, so the host and the sensor no longer
                    // share a rate.
                    sensor.ChangeHostConnectionBaudrate(460800);
                    Assert.Equal(460800, sensor.SerialPortBaudrate);

                    // The search must land on a supported rate and leave the response timeout at
                    // 1000, so later commands such as GetModelNumber still work.
                    Assert.True(sensor.FindSensorWithUnknownBaudrate());
                    Assert.Contains(sensor.SerialPortBaudrate, VnDevice.SupportedBaudrates);
                    Assert.Equal(1000, sensor.ResponseTimeout);
                    Assert.Equal("VN-200T-CR", sensor.GetModelNumber());
                }
            }
        }
    }
}
