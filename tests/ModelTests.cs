/*
 * Tests the model-specific calls of Vn200 and Vn300: GPS and GPS-compass settings read back as
 * written, the GPS measurement console read, and the defaults and output types that follow the
 * last firmware version read. The Vn300 tests run over a PtyPair, so the driver opens a real
 * serial port and its baudrate changes can be seen from the device end.
 */
using System;
using System.Linq;
using System.Text;
using TorteDex.Devices;
using TorteDex.Maths.LinearAlgebra;
using Xunit;

#pragma warning disable CS0618 // The pre-1.0 GPS configuration is obsolete but still offered.

namespace TorteDex.Tests
{
    public class Vn200Tests : MemoryDeviceTest
    {
        [Fact]
        public void GpsConfigurationRoundTrips()
        {
            Vn200.GpsMode mode;
            Vn200.GpsPpsSource ppsSource;
            Sensor.SetGpsConfiguration(Vn200.GpsMode.ExternalGps, Vn200.GpsPpsSource.SyncInPinRisingEdgeTrigger);
            Sensor.GetGpsConfiguration(out mode, out ppsSource);
            Assert.Equal(Vn200.GpsMode.ExternalGps, mode);
            Assert.Equal(Vn200.GpsPpsSource.SyncInPinRisingEdgeTrigger, ppsSource);

            Vn200.GpsMode_PreFirmware1_0 oldMode;
            Vn200.NmeaGpsPackets serial1, serial2;
            byte rate;
            // The pre-1.0 form stores mode, serial-1 packets, serial-2 packets and rate in
            // register 55, in that order, with each packet set written as its combined flag value.
            Sensor.SetGpsConfiguration_PreFirmware1_0(Vn200.GpsMode_PreFirmware1_0.ExternalWithSoftwarePps,
                Vn200.NmeaGpsPackets.Gga | Vn200.NmeaGpsPackets.Rmc, Vn200.NmeaGpsPackets.Gsa, 5);
            Assert.Equal("2,65,8,5", StandIn.Registers[55]);
            Sensor.GetGpsConfiguration_PreFirmware1_0(out oldMode, out serial1, out serial2, out rate);
            Assert.Equal(Vn200.GpsMode_PreFirmware1_0.ExternalWithSoftwarePps, oldMode);
            Assert.Equal(Vn200.NmeaGpsPackets.Gga | Vn200.NmeaGpsPackets.Rmc, serial1);
            Assert.Equal(Vn200.NmeaGpsPackets.Gsa, serial2);
            Assert.Equal(5, rate);
        }

        [Fact]
        public void SetFilterBiasIsAnswered()
        {
            // The test passes only if the reply arrives within this timeout.
            Sensor.ResponseTimeout = 300;

            Sensor.SetFilterBias();
        }

        [Fact]
        public void ReadGpsMeasReturnsTheConsoleText()
        {
            // ReadGpsMeas returns the console text built from register 58, ending in CRLF.
            StandIn.Registers[58] = "1,2,3";

            Assert.Equal("GPS measurement: 1,2,3\r\n", Sensor.ReadGpsMeas());
        }

        [Fact]
        public void DefaultsAndOutputTypesFollowTheFirmware()
        {
            // These properties follow the version from the last GetFirmwareVersion call, so each
            // change to register 4 is followed by a read. Below 1.0 the default heading mode is
            // Indoor, GPS configuration is unsupported and Ypr is not an output type.
            StandIn.Registers[4] = "0.9.0.0";
            Sensor.GetFirmwareVersion();
            Assert.Equal(VnDevice.HeadingMode.Indoor, Sensor.FactoryDefaultVpeHeadingMode);
            Assert.False(Sensor.SupportsGpsConfiguration);
            Assert.DoesNotContain(VnDevice.AsyncOutputType.Ypr, Sensor.SupportedAsyncOutputTypes);
            Assert.Contains(VnDevice.AsyncOutputType.InsDebug, Sensor.SupportedAsyncOutputTypes);

            StandIn.Registers[4] = "1.0.0.0";
            Sensor.GetFirmwareVersion();
            Assert.Equal(VnDevice.HeadingMode.Relative, Sensor.FactoryDefaultVpeHeadingMode);
            Assert.True(Sensor.SupportsGpsConfiguration);
            Assert.Contains(VnDevice.AsyncOutputType.Ypr, Sensor.SupportedAsyncOutputTypes);
            Assert.Contains(VnDevice.AsyncOutputType.InsEcef, Sensor.SupportedAsyncOutputTypes);
        }
    }

    public class Vn300Tests
    {
        [Fact]
        public void CompassBaselineRoundTrips()
        {
            using (var pty = new PtyPair())
            {
                var standIn = pty.StartStandIn();
                using (var sensor = new Vn300(pty.HostPort, 115200))
                {
                    sensor.Connect();
                    Vector3 position, uncertainty;
                    sensor.SetGpsCompassBaselineConfiguration(new Vector3(1, -0.5, 0.25), new Vector3(0.0254, 0.0254, 0.05));
                    sensor.GetGpsCompassBaselineConfiguration(out position, out uncertainty);
                    // Both sides are rounded to six decimals, so only that much of the round trip
                    // is compared.
                    Assert.Equal(new[] { 1, -0.5, 0.25, 0.0254, 0.0254, 0.05 }, Fields.Of(position, uncertainty).Select(v => Math.Round(v, 6)));

                    bool useEstBaseline;
                    ushort numMeas;
                    // Register 97 holds 1 to 9. Field 1 sets useEstBaseline and field 2 is not
                    // returned, so numMeas, position and uncertainty are fields 3 to 9, hence
                    // numbering from 3.
                    standIn.Registers[97] = Fields.Numbers(9);
                    sensor.GetGpsCompassEstimatedBaseline(out useEstBaseline, out numMeas, out position, out uncertainty);
                    Assert.True(useEstBaseline);
                    Fields.AssertNumbered(Fields.Of(numMeas, position, uncertainty), 3);
                }
            }
        }

        [Theory]
        [InlineData(VnDeviceType.Vn300ThermalRugged, "VNDBS,3,1")]
        [InlineData(VnDeviceType.Vn300StandardDev, "VNSPS,1,1,115200")]
        public void ReadGpsMeasSwitchesToTheConsoleAndBack(VnDeviceType deviceType, string consoleCommand)
        {
            using (var pty = new PtyPair())
            {
                var standIn = pty.StartStandIn();
                standIn.Registers[58] = "1,2,3";
                var received = new StringBuilder();
                // The handler runs on a pool thread, so the buffer is locked both when appending
                // and when reading.
                pty.DeviceEnd.DataReceived += (s, e) => { lock (received) received.Append(Encoding.ASCII.GetString(e.Data)); };
                using (var sensor = new Vn300(pty.HostPort, 230400) { DeviceType = deviceType })
                {
                    sensor.Connect();
                    sensor.SetSerialBaudrate(230400);

                    // The read drops the port to 115200 with a register 5 write and sends the
                    // console command for the device type. Afterwards the host port and register 5
                    // are both back at 230400.
                    Assert.Equal("GPS measurement: 1,2,3\r\n", sensor.ReadGpsMeas());

                    Assert.Equal(230400, sensor.SerialPortBaudrate);
                    Assert.Equal("230400", standIn.Registers[5]);
                    lock (received)
                    {
                        Assert.Contains("VNWRG,05,115200", received.ToString());
                        Assert.Contains(consoleCommand, received.ToString());
                    }
                }
            }
        }
    }
}
