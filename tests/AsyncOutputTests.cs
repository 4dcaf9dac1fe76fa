using System;
using System.Collections.Generic;
using System.Linq;
using TorteDex.Devices;
using TorteDex.Maths.Kinematics;
using TorteDex.Maths.Navigation;
using Xunit;

namespace TorteDex.Tests
{
    public class AsciiOutputTests : MemoryDeviceTest
    {
        /// <summary>
        /// Maps each ASCII header to its field count and to a reader that lists the parsed fields
        /// in the order they appear on the line. The count must equal the number of values the
        /// reader yields. For VNYCM, for example, yaw-pitch-roll, magnetic, acceleration and
        /// uncompensated rate give three values each, and temperature gives one, so the count is
        /// 13. The temperature entries subtract 273.15 so that the reader gets back the number that
        /// was on the line.
        /// </summary>
        private static readonly Dictionary<string, Tuple<int, Func<CompositeData, List<double>>>> Layouts =
            new Dictionary<string, Tuple<int, Func<CompositeData, List<double>>>>
            {
                { "VNYPR", Layout(3, d => Fields.Of(d.YawPitchRoll)) },
                { "VNQTN", Layout(4, d => Fields.Of(d.Quaternion)) },
                { "VNQTM", Layout(7, d => Fields.Of(d.Quaternion, d.Magnetic)) },
                { "VNQTA", Layout(7, d => Fields.Of(d.Quaternion, d.Acceleration)) },
                { "VNQTR", Layout(7, d => Fields.Of(d.Quaternion, d.AngularRate)) },
                { "VNQMA", Layout(10, d => Fields.Of(d.Quaternion, d.Magnetic, d.Acceleration)) },
                { "VNQAR", Layout(10, d => Fields.Of(d.Quaternion, d.Acceleration, d.AngularRate)) },
                { "VNQMR", Layout(13, d => Fields.Of(d.Quaternion, d.Magnetic, d.Acceleration, d.AngularRate)) },
                { "VNMAG", Layout(3, d => Fields.Of(d.Magnetic)) },
                { "VNACC", Layout(3, d => Fields.Of(d.Acceleration)) },
                { "VNGYR", Layout(3, d => Fields.Of(d.AngularRate)) },
                { "VNMAR", Layout(9, d => Fields.Of(d.Magnetic, d.Acceleration, d.AngularRate)) },
                { "VNYMR", Layout(12, d => Fields.Of(d.YawPitchRoll, d.Magnetic, d.Acceleration, d.AngularRate)) },
                { "VNYCM", Layout(13, d => Fields.Of(d.YawPitchRoll, d.Magnetic, d.Acceleration, d.AngularUncompensated, d.Temperature - 273.15)) },
                { "VNYBA", Layout(9, d => Fields.Of(d.YawPitchRoll, d.LinearAccelerationBody, d.AngularRate)) },
                { "VNYIA", Layout(9, d => Fields.Of(d.YawPitchRoll, d.LinearAccelerationNed, d.AngularRate)) },
                { "VNICM", Layout(12, d => Fields.Of(d.YawPitchRoll, d.Magnetic, d.Acceleration, d.AngularUncompensated)) },
                { "VNIMU", Layout(11, d => Fields.Of(d.Magnetic, d.Acceleration, d.AngularUncompensated, d.Temperature - 273.15, d.Pressure)) },
                { "VNGPS", Layout(15, d => Fields.Of(d.GpsTow, d.GpsWeek, d.GpsFix, d.GpsNumSats, d.GpsPositionLla, d.GpsVelocityNed, d.GpsPositionUncertaintyNed, d.GpsVelocityUncertainty, d.GpsTimeUncertainty)) },
                { "VNGPE", Layout(15, d => Fields.Of(d.GpsTow, d.GpsWeek, d.GpsFix, d.GpsNumSats, d.GpsPositionEcef, d.GpsVelocityEcef, d.GpsPositionAccuracyEcef, d.GpsVelocityUncertainty, d.GpsTimeUncertainty)) },
                { "VNINS", Layout(15, d => Fields.Of(d.GpsTow, d.GpsWeek, d.InsStatus, d.YawPitchRoll, d.EstimatedPositionLla, d.EstimatedVelocityNed, d.EstimatedAttitudeUncertainty, d.EstimatedPositionUncertainty, d.EstimatedVelocityUncertainty)) },
                { "VNINE", Layout(15, d => Fields.Of(d.GpsTow, d.GpsWeek, d.InsStatus, d.YawPitchRoll, d.EstimatedPositionEcef, d.EstimatedVelocityEcef, d.EstimatedAttitudeUncertainty, d.EstimatedPositionUncertainty, d.EstimatedVelocityUncertainty)) },
                { "VNISL", Layout(15, d => Fields.Of(d.YawPitchRoll, d.EstimatedPositionLla, d.EstimatedVelocityNed, d.Acceleration, d.AngularRate)) },
                { "VNISE", Layout(15, d => Fields.Of(d.YawPitchRoll, d.EstimatedPositionEcef, d.EstimatedVelocityEcef, d.Acceleration, d.AngularRate)) },
                { "VNDTV", Layout(7, d => Fields.Of(d.DeltaTime, d.DeltaTheta, d.DeltaVelocity)) },
                { "VNRAW", Layout(10, d => Fields.Of(d.MagnetometerRawVoltage, d.AccelerometerRawVoltage, d.GyroRawVoltage, d.TemperatureRawVoltage)) },
                { "VNCMV", Layout(10, d => Fields.Of(d.Magnetic, d.Acceleration, d.AngularUncompensated, d.Temperature - 273.15)) },
                { "VNSTV", Layout(7, d => Fields.Of(d.Quaternion, d.GyroBiasEstimate)) },
                { "VNCOV", Layout(6, d => Fields.Of(d.QuaternionVariance, d.GyroBiasVariance)) }
            };

        /// <summary>
        /// Exists only so that the initializer entries above stay short.
        /// </summary>
        private static Tuple<int, Func<CompositeData, List<double>>> Layout(int count, Func<CompositeData, List<double>> read)
        {
            return Tuple.Create(count, read);
        }

        /// <summary>
        /// Supplies one theory case per header key, so adding a Layouts entry adds a test with no
        /// other change.
        /// </summary>
        public static IEnumerable<object[]> Headers
        {
            get { return Layouts.Keys.Select(h => new object[] { h }); }
        }

        /// <summary>
        /// Filled by the handler that the constructor attaches, in the order the events are raised.
        /// Each test indexes into it by that order.
        /// </summary>
        private readonly List<CompositeData> _raised = new List<CompositeData>();

        public AsciiOutputTests()
        {
            // Subscribed before any test body runs, so that output sent during a test is never
            // missed.
            Sensor.AsyncDataReceived += (s, e) => _raised.Add(e.Data);
        }

        [Theory]
        [MemberData(nameof(Headers))]
        public void EachHeaderFillsItsFields(string header)
        {
            var layout = Layouts[header];

            // Sends the header and as many numbered fields as the layout declares.
            StandIn.SendAsciiOutput(header + "," + Fields.Numbers(layout.Item1));

            // Exactly one event must be raised for one well-formed line.
            var data = Assert.Single(_raised);
            var values = layout.Item2(data);
            // Catches a Layouts entry whose count and reader disagree.
            Assert.Equal(layout.Item1, values.Count);
            // The values must be 1 up to the field count, in line order.
            Fields.AssertNumbered(values);
            // Sensor keeps the very object it raised as its current measurements, not a copy.
            Assert.Same(data, Sensor.CurrentMeasurements);
            // For headers with no attitude fields, such as VNMAG, both sides are null. Otherwise
            // the sensor's current attitude has the same yaw-pitch-roll as the raised data.
            Assert.Equal(data.Attitude == null ? null : data.Attitude.YawPitchRoll,
                Sensor.CurrentAttitude == null ? null : Sensor.CurrentAttitude.YawPitchRoll);
        }

        [Fact]
        public void TimerFieldAndFieldCount()
        {
            // The trailing T field is the onboard timer and is not counted among the three data
            // fields.
            StandIn.SendAsciiOutput("VNYPR,1,2,3,T12345");
            // VNQMR needs 13 fields, so this line with 12 raises nothing.
            StandIn.SendAsciiOutput("VNQMR," + Fields.Numbers(12));
            // Thirteen fields followed by a timer field are accepted.
            StandIn.SendAsciiOutput("VNQMR," + Fields.Numbers(13) + ",T5");

            // Two events, not three, confirm that the short VNQMR line was dropped.
            Assert.Equal(2, _raised.Count);
            Assert.Equal(12345, _raised[0].OnboardTimer);
            Assert.Equal(5, _raised[1].OnboardTimer);
            // The timer field did not shift or replace any of the 13 data fields.
            Fields.AssertNumbered(Fields.Of(_raised[1].Quaternion, _raised[1].Magnetic, _raised[1].Acceleration, _raised[1].AngularRate));
        }

        [Fact]
        public void DcmIsTransposedBelowFirmware1_1_143AndMatchesTheBinaryOutput()
        {
            // Register 4 holds the firmware version string that GetFirmwareVersion reads back.
            // Reading it is what makes the new version take effect before the next VNDCM line.
            StandIn.Registers[4] = "1.1.142.0";
            Sensor.GetFirmwareVersion();
            StandIn.SendAsciiOutput("VNDCM," + Fields.Numbers(9));
            StandIn.Registers[4] = "1.1.143.0";
            Sensor.GetFirmwareVersion();
            StandIn.SendAsciiOutput("VNDCM," + Fields.Numbers(9));

            // Under 1.1.142, the nine values come back in the order they were sent.
            Fields.AssertNumbered(Fields.Of(_raised[0].Dcm));
            // Under 1.1.143, the sent values 1 to 9 come back transposed. Stored index 1 holds the
            // fourth value sent, so rows and columns are swapped.
            Assert.Equal(new double[] { 1, 4, 7, 2, 5, 8, 3, 6, 9 }, Fields.Of(_raised[1].Dcm));
            Assert.NotNull(Sensor.CurrentAttitude);

            // The same nine values, column by column, as a VNDCM line and as a binary Attitude group.
            var sent = new Attitude(YawPitchRoll.CreateFromDegs(75, 5, -10)).Dcm.Transpose();
            // Narrowing to float makes both paths carry exactly the same numbers, because the
            // binary group holds 32-bit floats.
            var columns = Fields.Of(sent).Select(v => (float)v).ToList();
            // The round-trip "R" format with the invariant culture writes each float so that it
            // parses back to the identical value, whatever the machine's locale.
            StandIn.SendAsciiOutput("VNDCM," + string.Join(",", columns.Select(v => v.ToString("R", System.Globalization.CultureInfo.InvariantCulture))));
            // Group bit 0x10 is the fifth entry in BinaryOutputTests.Groups. Field bit 0x0008 is
            // its fourth field, the nine floats after the status word, yaw-pitch-roll and
            // quaternion.
            StandIn.SendBinaryOutput(0x10, new ushort[] { 0x0008 }, columns.SelectMany(BitConverter.GetBytes).ToArray());

            Assert.Equal(4, _raised.Count);
            // The ASCII and binary paths must produce the same DCM from the same values.
            Assert.Equal(_raised[2].Dcm, _raised[3].Dcm);
            var ypr = Fields.Of(_raised[3].Attitude.YawPitchRoll);
            // Rounded to four places, because float precision in the DCM leaves small errors in
            // the derived angles.
            Assert.Equal(new double[] { 75, 5, -10 }, ypr.Select(v => Math.Round(v, 4)));
        }
    }

    public class BinaryOutputTests : MemoryDeviceTest
    {
        /// <summary>
        /// A group with a T field must produce this exact UtcTime from the fixed bytes that Payload
        /// writes for T.
        /// </summary>
        private static readonly DateTime Utc = new DateTime(2024, 5, 6, 7, 8, 9, 10);

        /// <summary>
        /// Each output group with every field set: its options, the wire type of each field in
        /// order (B, H, I, Q: unsigned 8 to 64 bits, f: float, d: double, T: UTC time, xN: N bytes
        /// that are skipped) and the parsed fields in the same order.
        /// </summary>
        private static readonly Tuple<ushort, string, Func<CompositeData, List<double>>>[] Groups =
        {
            Tuple.Create((ushort)0x7FFF, "Q Q Q fff ffff fff ddd fff fff ffffff fffff fffffff H I Q",
                (Func<CompositeData, List<double>>)(d => Fields.Of(d.TimeStartup, d.TimeGps, d.TimeSyncIn, d.YawPitchRoll, d.Quaternion,
                    d.AngularRate, d.EstimatedPositionLla, d.EstimatedVelocityNed, d.Acceleration, d.AngularUncompensated,
                    d.AccelerationUncompensated, d.Magnetic, d.Temperature - 273.15, d.Pressure, d.DeltaTime, d.DeltaTheta,
                    d.DeltaVelocity, d.InsStatus, d.SyncInCount, d.TimeGpsPps))),
            Tuple.Create((ushort)0xFF, "Q Q Q H Q Q T I",
                (Func<CompositeData, List<double>>)(d => Fields.Of(d.TimeStartup, d.TimeGps, d.GpsTowNs, d.GpsWeek, d.TimeSyncIn,
                    d.TimeGpsPps, d.SyncInCount))),
            Tuple.Create((ushort)0x1FFF, "H fff fff fff f f ffff fff fff fff fff H ffffffffff",
                (Func<CompositeData, List<double>>)(d => Fields.Of(d.ImuStatus, d.MagneticUncompensated, d.AccelerationUncompensated,
                    d.AngularUncompensated, d.Temperature - 273.15, d.Pressure, d.DeltaTime, d.DeltaTheta, d.DeltaVelocity,
                    d.Magnetic, d.Acceleration, d.AngularRate, d.SensSat, d.MagnetometerRawVoltage, d.AccelerometerRawVoltage,
                    d.GyroRawVoltage, d.TemperatureRawVoltage))),
            Tuple.Create((ushort)0x1FFF, "T Q H B B ddd ddd fff fff fff f I x32",
                (Func<CompositeData, List<double>>)(d => Fields.Of(d.GpsTowNs, d.GpsWeek, d.GpsNumSats, d.GpsFix, d.GpsPositionLla,
                    d.GpsPositionEcef, d.GpsVelocityNed, d.GpsVelocityEcef, d.GpsPositionUncertaintyNed, d.GpsVelocityUncertainty,
                    d.GpsTimeUncertainty))),
            Tuple.Create((ushort)0x0FFF, "H fff ffff fffffffff fff fff fff fff fff fff x28 x24",
                (Func<CompositeData, List<double>>)(d => Fields.Of(d.VpeStatus, d.YawPitchRoll, d.Quaternion, d.Dcm.Transpose(), d.MagneticNed,
                    d.AccelerationNed, d.LinearAccelerationBody, d.LinearAccelerationNed, d.YawPitchRollUncertainty,
                    new YawPitchRoll(new[] { d.YawPitchRollRate.X, d.YawPitchRollRate.Y, d.YawPitchRollRate.Z })))),
            Tuple.Create((ushort)0x1FFF, "H ddd ddd fff fff fff fff fff fff f f x68 x64",
                (Func<CompositeData, List<double>>)(d => Fields.Of(d.InsStatus, d.EstimatedPositionLla, d.EstimatedPositionEcef,
                    d.EstimatedVelocityBody, d.EstimatedVelocityNed, d.EstimatedVelocityEcef, d.MagneticEcef, d.AccelerationEcef,
                    d.LinearAccelerationEcef, d.EstimatedPositionUncertainty, d.EstimatedVelocityUncertainty)))
        };

        /// <summary>
        /// The index g also selects group bit 1 &lt;&lt; g in the packet, so the order of Groups
        /// must follow the group bits.
        /// </summary>
        public static IEnumerable<object[]> GroupIndices
        {
            get { return Enumerable.Range(0, Groups.Length).Select(g => new object[] { g }); }
        }

        /// <summary>
        /// Collects the raised data as in AsciiOutputTests.
        /// </summary>
        private readonly List<CompositeData> _raised = new List<CompositeData>();

        public BinaryOutputTests()
        {
            Sensor.AsyncDataReceived += (s, e) => _raised.Add(e.Data);
        }

        /// <summary>
        /// Writes the numbers from <paramref name="next"/> up as the given wire types.
        /// </summary>
        private static IEnumerable<byte> Payload(string types, ref int next)
        {
            var bytes = new List<byte>();
            // Each space-separated token is one field. Each letter in a token is one number, so
            // "fff" consumes three numbers.
            foreach (var token in types.Split(' '))
            {
                // An xN token writes N zero bytes and consumes no number, matching fields that the
                // parser skips.
                if (token[0] == 'x')
                {
                    bytes.AddRange(new byte[int.Parse(token.Substring(1))]);
                    continue;
                }
                // T writes the fixed time bytes that Utc expects and consumes no number, so
                // UtcTime stays out of the numbered values.
                if (token == "T")
                {
                    bytes.AddRange(new byte[] { 24, 5, 6, 7, 8, 9 }.Concat(BitConverter.GetBytes((ushort)10)));
                    continue;
                }
                foreach (var type in token)
                {
                    // The counter is passed by ref, so a second call continues from where the
                    // first stopped. That is how two groups in one packet get distinct numbers.
                    var n = next++;
                    switch (type)
                    {
                        case 'B': bytes.Add((byte)n); break;
                        case 'H': bytes.AddRange(BitConverter.GetBytes((ushort)n)); break;
                        case 'I': bytes.AddRange(BitConverter.GetBytes((uint)n)); break;
                        case 'Q': bytes.AddRange(BitConverter.GetBytes((ulong)n)); break;
                        case 'f': bytes.AddRange(BitConverter.GetBytes((float)n)); break;
                        // Any other letter, in practice 'd', is written as an eight-byte double.
                        // BitConverter uses the machine's byte order.
                        default: bytes.AddRange(BitConverter.GetBytes((double)n)); break;
                    }
                }
            }
            return bytes;
        }

        [Theory]
        [MemberData(nameof(GroupIndices))]
        public void EachGroupFillsItsFields(int group)
        {
            // The numbering starts at 1 to match what AssertNumbered expects.
            var next = 1;
            var payload = Payload(Groups[group].Item2, ref next).ToArray();

            // Sends one group with all of its fields selected, using the option mask stored in
            // Item1.
            StandIn.SendBinaryOutput((byte)(1 << group), new[] { Groups[group].Item1 }, payload);

            var data = Assert.Single(_raised);
            var values = Groups[group].Item3(data);
            // next - 1 is how many numbers Payload wrote. A mismatch means the reader lists a
            // different number of fields than the wire types.
            Assert.Equal(next - 1, values.Count);
            Fields.AssertNumbered(values);
            // Only groups with a UTC field can check it. The others leave UtcTime untouched.
            if (Groups[group].Item2.Contains('T'))
                Assert.Equal(Utc, data.UtcTime);
            Assert.Same(data, Sensor.CurrentMeasurements);
        }

        [Fact]
        public void SeveralGroupsInOnePacketAndABadCrc()
        {
            var next = 1;
            // Numbering runs on across both groups, so their values together must read 1 up to n.
            var payload = Payload(Groups[3].Item2, ref next).Concat(Payload(Groups[5].Item2, ref next)).ToArray();

            // 0x28 is bit 3 plus bit 5, which selects Groups[3] and Groups[5], in that order.
            StandIn.SendBinaryOutput(0x28, new[] { Groups[3].Item1, Groups[5].Item1 }, payload);
            // The same packet with its CRC spoiled must raise nothing, so only the first send
            // yields data.
            StandIn.SendBinaryOutput(0x28, new[] { Groups[3].Item1, Groups[5].Item1 }, payload, spoilCrc: true);

            var data = Assert.Single(_raised);
            Fields.AssertNumbered(Groups[3].Item3(data).Concat(Groups[5].Item3(data)).ToList());
        }

        [Fact]
        public void UtcTimeBeforeTheSensorKnowsItIsLeftUnset()
        {
            // Group bit 0x02 is the time group. Field mask 0x00C0 selects its seventh and eighth
            // fields, UTC time and sync-in count. The payload gives eight zero bytes for the time,
            // then the count 7.
            StandIn.SendBinaryOutput(0x02, new ushort[] { 0x00C0 }, new byte[8].Concat(BitConverter.GetBytes(7u)).ToArray());

            var data = Assert.Single(_raised);
            // A time made of all zero bytes is left null rather than turned into a date, while the
            // following field is still parsed.
            Assert.Null(data.UtcTime);
            Assert.Equal(7u, data.SyncInCount);
        }

        [Fact]
        public void StatusWordIsVpeStatusOnlyForAVn100()
        {
            // Field bit 0x1000 selects the 16-bit status word of group 0x01. With the device type
            // as the base class sets it, the word is read as INS status.
            StandIn.SendBinaryOutput(0x01, new ushort[] { 0x1000 }, BitConverter.GetBytes((ushort)0x0306));
            Sensor.DeviceType = VnDeviceType.Vn100ThermalRugged;
            // After switching to a VN-100 model, the same word must go to VpeStatus instead.
            StandIn.SendBinaryOutput(0x01, new ushort[] { 0x1000 }, BitConverter.GetBytes((ushort)0x0306));

            Assert.Null(_raised[0].VpeStatus);
            Assert.Equal(InsStatus.InsMode.Tracking, _raised[0].InsStatus.Mode);
            Assert.Equal((ushort)0x0306, _raised[1].VpeStatus);
            Assert.Null(_raised[1].InsStatus);
        }
    }

    public class AttitudeAndPositionTests
    {
        /// <summary>
        /// Compares each element to nine decimal places after checking that the lengths match.
        /// </summary>
        private static void AssertClose(IList<double> expected, IList<double> actual)
        {
            Assert.Equal(expected.Count, actual.Count);
            for (var i = 0; i < expected.Count; i++)
                Assert.Equal(expected[i], actual[i], 9);
        }

        [Fact]
        public void AttitudeReadsBackInEveryForm()
        {
            var yaw90 = new Attitude(YawPitchRoll.CreateFromDegs(90, 0, 0));
            var half = Math.Sqrt(0.5);
            // Yaw of 90 degrees gives x and y of zero and equal z and scalar parts of the square
            // root of one half. The scalar part is last.
            AssertClose(new[] { 0, 0, half, half }, Fields.Of(yaw90.Quaternion));
            AssertClose(new double[] { 0, 1, 0, -1, 0, 0, 0, 0, 1 }, Fields.Of(yaw90.Dcm));

            var ypr = YawPitchRoll.CreateFromDegs(30, 20, 10);
            var fromYpr = new Attitude(ypr);
            // Builds each form from another to check that the three conversions agree with each
            // other in both directions.
            var fromQuaternion = new Attitude(fromYpr.Quaternion);
            var fromDcm = new Attitude(fromYpr.Dcm);

            AssertClose(new double[] { 30, 20, 10 }, Fields.Of(fromQuaternion.YawPitchRoll));
            AssertClose(new double[] { 30, 20, 10 }, Fields.Of(fromDcm.YawPitchRoll));
            AssertClose(Fields.Of(fromYpr.Dcm), Fields.Of(fromQuaternion.Dcm));
            AssertClose(Fields.Of(fromYpr.Quaternion), Fields.Of(fromDcm.Quaternion));
        }

        [Fact]
        public void CompositeDataTakesTheFirstAttitudeAndPositionPresent()
        {
            var ypr = YawPitchRoll.CreateFromDegs(30, 20, 10);
            var q = new Attitude(YawPitchRoll.CreateFromDegs(40, 0, 0)).Quaternion;
            var dcm = new Attitude(YawPitchRoll.CreateFromDegs(50, 0, 0)).Dcm;

            // With no attitude fields set, there is no attitude.
            Assert.Null(new CompositeData().Attitude);
            // YawPitchRoll takes precedence over Quaternion and Dcm, and it is kept by reference,
            // not rebuilt.
            Assert.Same(ypr, new CompositeData { YawPitchRoll = ypr, Quaternion = q, Dcm = dcm }.Attitude.YawPitchRoll);
            Assert.Same(q, new CompositeData { Quaternion = q, Dcm = dcm }.Attitude.Quaternion);
            Assert.Same(dcm, new CompositeData { Dcm = dcm }.Attitude.Dcm);

            Assert.Null(new CompositeData().Position);
            // The estimated ECEF position wins over the GPS LLA position. A point on the equator
            // at the equatorial radius converts to 0, 0, 0.
            var position = new CompositeData
            {
                EstimatedPositionEcef = new Maths.LinearAlgebra.Vector3(6378137, 0, 0),
                GpsPositionLla = new Maths.LinearAlgebra.Vector3(45, 45, 0)
            }.Position;
            AssertClose(new double[] { 0, 0, 0 }, Fields.Of(position.Lla));
        }

        [Fact]
        public void LocationConvertsBetweenLlaAndEcef()
        {
            // At the pole, the ECEF z coordinate is the WGS-84 polar radius. Rounding to six
            // places removes floating-point error before the comparison.
            AssertClose(new double[] { 0, 0, 6356752.314245 }, Fields.Of(Location.CreateFromLla(90, 0, 0).Ecef).Select(v => Math.Round(v, 6)).ToList());
            // On the equator at 0 longitude, a height of 100 m adds directly to the equatorial
            // radius: 6378137 + 100.
            AssertClose(new double[] { 6378237, 0, 0 }, Fields.Of(Location.CreateFromLla(0, 0, 100).Ecef));

            var ecef = Location.CreateFromLla(44.97, -93.26, 250.5).Ecef;
            // LLA to ECEF and back must return the starting point to nine decimal places.
            AssertClose(new[] { 44.97, -93.26, 250.5 }, Fields.Of(Location.CreateFromEcef(ecef.X, ecef.Y, ecef.Z).Lla));
        }

        [Fact]
        public void CompositeDataComparesAndPrintsByValue()
        {
            Func<double, CompositeData> make = yaw => new CompositeData
            {
                YawPitchRoll = YawPitchRoll.CreateFromDegs(yaw, 0, 0),
                Acceleration = new Maths.LinearAlgebra.Vector3(0, 0, -9.8)
            };

            // Equality compares measurement values.
            Assert.True(make(10).Equals(make(10)));
            var later = make(10);
            // TimeStamp and AsyncCount take no part in equality or the hash code, so a later copy
            // with a different count still matches.
            later.TimeStamp = DateTime.Now.AddSeconds(1);
            later.AsyncCount = 7;
            Assert.True(make(10).Equals(later));
            Assert.Equal(make(10).GetHashCode(), later.GetHashCode());
            Assert.Equal(make(10).ToString(), make(10).ToString());
            // ToString prints each set field by name and value.
            Assert.Contains("Acceleration: (0, 0, -9.8)", make(10).ToString());
            Assert.False(make(10).Equals(make(11)));
            Assert.NotEqual(make(10).ToString(), make(11).ToString());
            Assert.False(make(10).Equals((object)null));
            // Comparing with an object that is not CompositeData throws InvalidCastException, as
            // asserted here, rather than returning false.
            Assert.Throws<InvalidCastException>(() => make(10).Equals("text"));
        }
    }
}
