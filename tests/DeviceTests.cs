/*
 * Drives a Vn200 against SensorStandIn over an in-memory two-endpoint link. It covers connection
 * lifetime and its events, identity registers, output settings with their range checks and plain
 * commands. It also covers how sensor errors return: as an exception for the command that caused
 * them, or as an event when sent unprompted. Most classes take their connected sensor from
 * MemoryDeviceTest.
 */
using System;
using System.Collections.Generic;
using TorteDex.Communication;
using TorteDex.Devices;
using TorteDex.Stubs;
using Xunit;

namespace TorteDex.Tests
{
    /// <summary>
    /// A Vn200 joined to the sensor stand-in over an in-memory link, connected.
    /// </summary>
    public abstract class MemoryDeviceTest : IDisposable
    {
        protected readonly TwoEndpointMemorySimpleStream Link = new TwoEndpointMemorySimpleStream();
        protected readonly SensorStandIn StandIn;
        protected readonly Vn200 Sensor;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own link, a
        /// SensorStandIn with default registers and a freshly connected sensor. SensorStandIn is
        /// attached to the second endpoint before the sensor connects on the first.
        /// </summary>
        protected MemoryDeviceTest()
        {
            StandIn = new SensorStandIn(Link.SimpleStream2);
            Sensor = new Vn200(Link.SimpleStream1);
            Sensor.Connect();
        }

        /// <summary>
        /// Runs after each test. Disposing the sensor leaves it disconnected, as DisposeDisconnects
        /// checks.
        /// </summary>
        public void Dispose()
        {
            Sensor.Dispose();
        }
    }

    public class ConnectionTests
    {
        [Fact]
        public void ConnectsAndDisconnectsOverAStream()
        {
            var link = new TwoEndpointMemorySimpleStream();
            var standIn = new SensorStandIn(link.SimpleStream2);
            var sensor = new Vn200(link.SimpleStream1);
            var changes = new List<bool>();
            var raised = 0;
            // The status handler records IsConnected at each change, so connect, disconnect,
            // connect gives true, false, true.
            sensor.AsyncDataReceived += (s, e) => raised++;
            sensor.ConnectionStatusChanged += (s, e) => changes.Add(sensor.IsConnected);

            // A command before Connect, a second Connect and a second Disconnect each throw
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => sensor.GetModelNumber());
            sensor.Connect();
            Assert.Throws<InvalidOperationException>(() => sensor.Connect());
            Assert.Equal("VN-200T-CR", sensor.GetModelNumber());
            sensor.Disconnect();
            Assert.Throws<InvalidOperationException>(() => sensor.Disconnect());

            sensor.Connect();
            Assert.Equal("VN-200T-CR", sensor.GetModelNumber());
            // The async line has already been handled when SendAsciiOutput returns, because the
            // count is checked with no wait.
            standIn.SendAsciiOutput("VNYPR,1,2,3");
            Assert.Equal(1, raised);
            Assert.Equal(new[] { true, false, true }, changes);
        }

        [Fact]
        public void DisposeDisconnects()
        {
            var link = new TwoEndpointMemorySimpleStream();
            new SensorStandIn(link.SimpleStream2);
            var sensor = new Vn200(link.SimpleStream1);
            sensor.Connect();
            // ChangeBaudrate refuses the memory link even while connected.
            Assert.Throws<InvalidOperationException>(() => sensor.ChangeBaudrate(230400));

            // Dispose can be called twice without throwing, unlike Disconnect.
            sensor.Dispose();
            sensor.Dispose();

            Assert.False(sensor.IsConnected);
        }
    }

    public class IdentityTests : MemoryDeviceTest
    {
        [Fact]
        public void ReadsTheSensorsIdentity()
        {
            Assert.Equal("VN-200T-CR", Sensor.GetModelNumber());
            Assert.Equal(5, Sensor.GetHardwareRevision());
            Assert.Equal("0100012345", Sensor.GetSerialNumber());
            Assert.Equal("123456", Sensor.GetOldStyleSerialNumber());
            Assert.Equal(new Version(2, 0, 0, 0), Sensor.GetFirmwareVersion());
        }

        [Fact]
        public void WritesAndReadsTheUserTag()
        {
            // The tag starts at SensorStandIn's default. An empty tag is accepted, and a
            // 21-character tag is refused with ArgumentException.
            Assert.Equal("StandIn", Sensor.GetUserTag());
            Sensor.SetUserTag("Bench 3");
            Assert.Equal("Bench 3", Sensor.GetUserTag());
            Sensor.SetUserTag("");
            Assert.Equal("", Sensor.GetUserTag());
            Assert.Throws<ArgumentException>(() => Sensor.SetUserTag(new string('x', 21)));
        }
    }

    public class OutputSettingsTests : MemoryDeviceTest
    {
        [Fact]
        public void BaudrateRoundTripsAndIsChecked()
        {
            // Rates round-trip on the default port and on port 2. A rate of 14400 and port 3 are
            // each refused with ArgumentException.
            Assert.Equal(115200, Sensor.GetSerialBaudrate());
            Sensor.SetSerialBaudrate(230400);
            Assert.Equal(230400, Sensor.GetSerialBaudrate());
            Sensor.SetSerialBaudrate(460800, 2);
            Assert.Equal(460800, Sensor.GetSerialBaudrate(2));

            Assert.Throws<ArgumentException>(() => Sensor.SetSerialBaudrate(14400));
            Assert.Throws<ArgumentException>(() => Sensor.GetSerialBaudrate(3));
        }

        [Fact]
        public void AsyncOutputTypeAndFrequencyRoundTrip()
        {
            // The output type is accepted for port 1 but refused for port 0. Frequencies 50 and
            // 200 are taken and 30 is refused.
            Sensor.SetAsyncDataOutputType(VnDevice.AsyncOutputType.YprMagAccelAngular);
            Assert.Equal(VnDevice.AsyncOutputType.YprMagAccelAngular, Sensor.GetAsyncDataOutputType());
            Sensor.SetAsyncDataOutputType(VnDevice.AsyncOutputType.InsLla, 1);
            Assert.Equal(VnDevice.AsyncOutputType.InsLla, Sensor.GetAsyncDataOutputType(1));
            Assert.Throws<ArgumentException>(() => Sensor.SetAsyncDataOutputType(VnDevice.AsyncOutputType.Ypr, 0));

            Sensor.SetAsyncDataOutputFrequency(50);
            Assert.Equal(50, Sensor.GetAsyncDataOutputFrequency());
            Sensor.SetAsyncDataOutputFrequency(200, 2);
            Assert.Equal(200, Sensor.GetAsyncDataOutputFrequency(2));
            Assert.Throws<ArgumentException>(() => Sensor.SetAsyncDataOutputFrequency(30));
            Assert.Throws<ArgumentException>(() => Sensor.GetAsyncDataOutputFrequency(3));

            Sensor.PauseAsyncDataOutput();
            Sensor.ResumeAsyncDataOutput();
        }
    }

    public class DeviceCommandTests : MemoryDeviceTest
    {
        [Fact]
        public void RestoreFactorySettingsPutsTheStandInsOwnValuesBack()
        {
            var restored = 0;
            Sensor.ResetToFactorySettings += (s, e) => restored++;
            Sensor.SetUserTag("Changed");

            // Restoring raises ResetToFactorySettings once and puts the user tag back to
            // SensorStandIn's default, undoing the change just made.
            Sensor.RestoreFactorySettings();

            Assert.Equal(1, restored);
            Assert.Equal("StandIn", Sensor.GetUserTag());
        }

        [Fact]
        public void CommandsAreAnswered()
        {
            Sensor.WriteSettings();
            Sensor.Reset();
            Sensor.Reset(false);
            // When a response is expected, PerformTransaction returns the whole reply line that
            // matches the given prefix. When none is expected, it returns null.
            Assert.Equal("VNRRG,01,VN-200T-CR", Sensor.PerformTransaction("VNRRG,01", true, "VNRRG,01"));
            Assert.Null(Sensor.PerformTransaction("VNWNV", false));
        }
    }

    public class SensorErrorTests : MemoryDeviceTest
    {
        [Fact]
        public void UnknownRegisterThrowsTheSensorsError()
        {
            // With register 2 removed, the read is answered with an error. It surfaces as a
            // VnDeviceException that carries the code and its message.
            StandIn.Registers.Remove(2);

            var ex = Assert.Throws<VnDeviceException>(() => Sensor.GetHardwareRevision());

            Assert.Equal(VnDevice.ErrorCode.InvalidRegister, ex.ErrorCode);
            Assert.Equal("The requested register is invalid.", ex.Message);
        }

        [Fact]
        public void ErrorSentByItselfIsRaisedAndDoesNotFailTheNextCommand()
        {
            var codes = new List<int>();
            Sensor.AsyncErrorCodeReceived += (s, e) => codes.Add(e.ErrorCode);

            // An error that no command asked for is raised through AsyncErrorCodeReceived, 0x0B
            // arriving as 11. It is not taken as the reply to the next command.
            StandIn.SendError(0x0B);

            Assert.Equal(new[] { 11 }, codes);
            Assert.Equal("VN-200T-CR", Sensor.GetModelNumber());
        }
    }
}
