/*
 * Checks that each register read and write puts every field in its right place. Polls fill a
 * register with the numbers 1, 2, 3, ..., read it through the driver and flatten the result back
 * to wire order with Fields.Of, so a swapped, dropped or shifted field shows up as a number out of
 * sequence. The configuration tests write values, read them back and compare the flattened lists.
 * Some also check the text left in a register or the range checks on arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorteDex.Devices;
using TorteDex.Maths.Kinematics;
using TorteDex.Maths.LinearAlgebra;
using Xunit;

namespace TorteDex.Tests
{
    public class PollTests : MemoryDeviceTest
    {
        /// <summary>
        /// Each entry holds, under a test-case name, the register number, its field count and a
        /// reader that polls it and returns the fields in wire order. Registers listed twice are
        /// read once through the plain getter and once through the composite-data getter, and both
        /// readings must give the same order.
        /// </summary>
        private static readonly Dictionary<string, Tuple<int, int, Func<Vn200, List<double>>>> Polls =
            new Dictionary<string, Tuple<int, int, Func<Vn200, List<double>>>>
            {
                { "8", Poll(8, 3, s => Fields.Of(s.GetYawPitchRoll())) },
                { "8 as composite", Poll(8, 3, s => Fields.Of(s.GetYawPitchRollAsCompositeData().YawPitchRoll)) },
                { "9", Poll(9, 4, s => Fields.Of(s.GetAttitudeQuaternion())) },
                { "15", Poll(15, 13, s => Of(s.GetQuaternionMagneticAccelerationAndAngularRates(), d => new object[] { d.Quaternion, d.Magnetic, d.Acceleration, d.AngularRate })) },
                { "17", Poll(17, 3, s => Fields.Of(s.GetMagnetic())) },
                { "17 as composite", Poll(17, 3, s => Fields.Of(s.GetMagneticAsCompositeData().Magnetic)) },
                { "18", Poll(18, 3, s => Fields.Of(s.GetAcceleration())) },
                { "18 as composite", Poll(18, 3, s => Fields.Of(s.GetAccelerationAsCompositeData().Acceleration)) },
                { "19", Poll(19, 3, s => Fields.Of(s.GetAngularRates())) },
                { "19 as composite", Poll(19, 3, s => Fields.Of(s.GetAngularRatesAsCompositeData().AngularRate)) },
                { "20", Poll(20, 9, s => Of(s.GetMagneticAccelerationAndAngularRates(), d => new object[] { d.Magnetic, d.Acceleration, d.AngularRate })) },
                { "27", Poll(27, 12, s => Of(s.GetYawPitchRollMagneticAccelerationAndAngularRates(), d => new object[] { d.YawPitchRoll, d.Magnetic, d.Acceleration, d.AngularRate })) },
                { "47", Poll(47, 12, s => { Matrix c; Vector b; s.GetCalculatedMagnetometerCalibration(out c, out b); return Fields.Of(c, b); }) },
                { "54", Poll(54, 11, s => Of(s.GetImuMeasurements(), d => new object[] { d.MagneticUncompensated, d.AccelerationUncompensated, d.AngularUncompensated, d.Temperature - 273.15, d.Pressure })) },
                { "58", Poll(58, 15, s => Of(s.GetGpsSolutionLla(), d => new object[] { d.GpsTow, d.GpsWeek, d.GpsFix, d.GpsNumSats, d.GpsPositionLla, d.GpsVelocityNed, d.GpsPositionUncertaintyNed, d.GpsVelocityUncertainty, d.GpsTimeUncertainty })) },
                { "63", Poll(63, 15, s => Of(s.GetInsSolutionLla(), d => new object[] { d.GpsTow, d.GpsWeek, d.InsStatus, d.YawPitchRoll, d.EstimatedPositionLla, d.EstimatedVelocityNed, d.EstimatedAttitudeUncertainty, d.EstimatedPositionUncertainty, d.EstimatedVelocityUncertainty })) },
                { "59", Poll(59, 15, s => Of(s.GetGpsSolutionEcef(), d => new object[] { d.GpsTow, d.GpsWeek, d.GpsFix, d.GpsNumSats, d.GpsPositionEcef, d.GpsVelocityEcef, d.GpsPositionAccuracyEcef, d.GpsVelocityUncertainty, d.GpsTimeUncertainty })) },
                { "64", Poll(64, 15, s => Of(s.GetInsSolutionEcef(), d => new object[] { d.GpsTow, d.GpsWeek, d.InsStatus, d.YawPitchRoll, d.EstimatedPositionEcef, d.EstimatedVelocityEcef, d.EstimatedAttitudeUncertainty, d.EstimatedPositionUncertainty, d.EstimatedVelocityUncertainty })) },
                { "72", Poll(72, 15, s => Of(s.GetInsStateLla(), d => new object[] { d.YawPitchRoll, d.EstimatedPositionLla, d.EstimatedVelocityNed, d.Acceleration, d.AngularRate })) },
                { "73", Poll(73, 15, s => Of(s.GetInsStateEcef(), d => new object[] { d.YawPitchRoll, d.EstimatedPositionEcef, d.EstimatedVelocityEcef, d.Acceleration, d.AngularRate })) },
                { "80", Poll(80, 7, s => { float dt; Vector3 theta, velocity; s.GetDeltaThetaAndDeltaVelocity(out dt, out theta, out velocity); return Fields.Of(dt, theta, velocity); }) },
                { "239", Poll(239, 9, s => Of(s.GetYawPitchRollTrueBodyAccelerationAndAngularRates(), d => new object[] { d.YawPitchRoll, d.LinearAccelerationBody, d.AngularRate })) },
                { "240", Poll(240, 9, s => Of(s.GetYawPitchRollTrueInertialAccelerationAndAngularRates(), d => new object[] { d.YawPitchRoll, d.LinearAccelerationNed, d.AngularRate })) }
            };

        /// <summary>
        /// Only bundles its arguments into the table's tuple. The count must match the reader's
        /// output. Register 58, for example, has 15 fields: time of week, week, fix and satellite
        /// count, three vectors of three, and two single uncertainties.
        /// </summary>
        private static Tuple<int, int, Func<Vn200, List<double>>> Poll(int register, int count, Func<Vn200, List<double>> read)
        {
            return Tuple.Create(register, count, read);
        }

        /// <summary>
        /// Lets an entry pick a composite result's fields in wire order. Fields.Of expands each
        /// vector, quaternion, angle set or status into numbers and turns yaw, pitch and roll from
        /// radians into degrees, the unit of the sent numbers. The register 54 entry subtracts
        /// 273.15 first, because the parsed temperature comes back that much above the sent field.
        /// </summary>
        private static List<double> Of(CompositeData data, Func<CompositeData, object[]> fields)
        {
            return Fields.Of(fields(data));
        }

        /// <summary>
        /// MemberData makes each key its own theory case, so each register read passes or fails
        /// separately. MemberData needs a static member.
        /// </summary>
        public static IEnumerable<object[]> Names
        {
            get { return Polls.Keys.Select(n => new object[] { n }); }
        }

        [Theory]
        [MemberData(nameof(Names))]
        public void EachPollReadsItsRegister(string name)
        {
            // With the register filled with 1 to count, field i must come back as i.
            // AssertNumbered names the first field that does not.
            var poll = Polls[name];
            StandIn.Registers[poll.Item1] = Fields.Numbers(poll.Item2);

            var values = poll.Item3(Sensor);

            // The count is checked first because AssertNumbered walks only the values returned, so
            // a short result would otherwise pass.
            Assert.Equal(poll.Item2, values.Count);
            Fields.AssertNumbered(values);
        }
    }

    public class FilterConfigurationTests : MemoryDeviceTest
    {
        /// <summary>
        /// The components are exact binary fractions such as 1.5, -2.25 and 0.125, so exact double
        /// equality can hold after the values pass through text.
        /// </summary>
        private static readonly Vector3 A = new Vector3(1.5, -2.25, 3);
        private static readonly Vector3 B = new Vector3(-4, 5.5, 0.125);
        private static readonly Vector3 C = new Vector3(7, 8, -9);

        [Fact]
        public void EachSettingReadsBackAsWritten()
        {
            Vector3 v1, v2, v3;
            // Each pair writes a register and reads it back. Comparing flattened lists checks
            // order as well as values, so two swapped vectors of the same type fail.
            Sensor.SetMagneticAndGravityReferenceVectors(A, B);
            Sensor.GetMagneticAndGravityReferenceVectors(out v1, out v2);
            Assert.Equal(Fields.Of(A, B), Fields.Of(v1, v2));

            float f1, f2, f3, f4;
            Sensor.SetFilterMeasurementsVarianceParameters(1e-7f, A, B, C);
            Sensor.GetFilterMeasurementsVarianceParameters(out f1, out v1, out v2, out v3);
            // The float 1e-7f goes through Fields.Of on both sides, so both are widened to double
            // the same way before comparing.
            Assert.Equal(Fields.Of(1e-7f, A, B, C), Fields.Of(f1, v1, v2, v3));

            Sensor.SetFilterActiveTuningParameters(10000, 0, 1, 0.5f);
            Sensor.GetFilterActiveTuningParameters(out f1, out f2, out f3, out f4);
            Assert.Equal(new[] { 10000f, 0, 1, 0.5f }, new[] { f1, f2, f3, f4 });
            // The bounds are pinned from both sides. The values 10000, 0, 1 and 0.5 are accepted.
            // Refused with ArgumentException are 10001 as the first argument, -1 as the second,
            // 1.01 as the third and -0.01 as the fourth.
            Assert.Throws<ArgumentException>(() => Sensor.SetFilterActiveTuningParameters(10001, 0, 0, 0));
            Assert.Throws<ArgumentException>(() => Sensor.SetFilterActiveTuningParameters(0, -1, 0, 0));
            Assert.Throws<ArgumentException>(() => Sensor.SetFilterActiveTuningParameters(0, 0, 1.01f, 0));
            Assert.Throws<ArgumentException>(() => Sensor.SetFilterActiveTuningParameters(0, 0, 0, -0.01f));

            VnDevice.MagneticMode magneticMode;
            VnDevice.ExternalSensorMode m1, m2, m3;
            // Fields.Of compares the enums as their integer values, followed by the three numbers
            // of the vector.
            Sensor.SetFilterBasicControl(VnDevice.MagneticMode.ThreeD, VnDevice.ExternalSensorMode.ExternalAt200Hz,
                VnDevice.ExternalSensorMode.ExternalOnUpdate, VnDevice.ExternalSensorMode.Internal, A);
            Sensor.GetFilterBasicControl(out magneticMode, out m1, out m2, out m3, out v1);
            Assert.Equal(Fields.Of(VnDevice.MagneticMode.ThreeD, VnDevice.ExternalSensorMode.ExternalAt200Hz,
                VnDevice.ExternalSensorMode.ExternalOnUpdate, VnDevice.ExternalSensorMode.Internal, A), Fields.Of(magneticMode, m1, m2, m3, v1));

            bool enabled;
            VnDevice.HeadingMode headingMode;
            VnDevice.FilteringMode filteringMode;
            VnDevice.TuningMode tuningMode;
            Sensor.SetVpeBasicControl(true, VnDevice.HeadingMode.Indoor, VnDevice.FilteringMode.Mode1, VnDevice.TuningMode.Off);
            Sensor.GetVpeBasicControl(out enabled, out headingMode, out filteringMode, out tuningMode);
            Assert.True(enabled);
            Assert.Equal(Fields.Of(VnDevice.HeadingMode.Indoor, VnDevice.FilteringMode.Mode1, VnDevice.TuningMode.Off),
                Fields.Of(headingMode, filteringMode, tuningMode));

            Sensor.SetVpeMagnetometerBasicTuning(A, B, C);
            Sensor.GetVpeMagnetometerBasicTuning(out v1, out v2, out v3);
            Assert.Equal(Fields.Of(A, B, C), Fields.Of(v1, v2, v3));
            Sensor.SetVpeAccelerometerBasicTuning(C, A, B);
            Sensor.GetVpeAccelerometerBasicTuning(out v1, out v2, out v3);
            Assert.Equal(Fields.Of(C, A, B), Fields.Of(v1, v2, v3));

            double d1, d2, d3;
            // Two vectors and three doubles flatten to nine numbers: A, then B, then the three
            // scalars.
            Sensor.SetVpeMagnetometerAdvancedTuning(A, B, 0.5, 2, 1000);
            Sensor.GetVpeMagnetometerAdvancedTuning(out v1, out v2, out d1, out d2, out d3);
            Assert.Equal(Fields.Of(A, B, 0.5, 2, 1000), Fields.Of(v1, v2, d1, d2, d3));
            Sensor.SetVpeAccelerometerAdvancedTuning(B, C, 0.25, 5, 100);
            Sensor.GetVpeAccelerometerAdvancedTuning(out v1, out v2, out d1, out d2, out d3);
            Assert.Equal(Fields.Of(B, C, 0.25, 5, 100), Fields.Of(v1, v2, d1, d2, d3));

            Sensor.SetVpeGyroBasicTuning(B, C, A);
            Sensor.GetVpeGyroBasicTuning(out v1, out v2, out v3);
            Assert.Equal(Fields.Of(B, C, A), Fields.Of(v1, v2, v3));

            Sensor.SetFilterStartupGyroBias(C);
            Assert.Equal(Fields.Of(C), Fields.Of(Sensor.GetFilterStartupGyroBias()));

            VnDevice.HsiMode hsiMode;
            VnDevice.HsiOutput hsiOutput;
            byte convergeRate;
            Sensor.SetMagnetometerBasicCalibrationControl(VnDevice.HsiMode.Run, VnDevice.HsiOutput.UseOnboard, 5);
            Sensor.GetMagnetometerBasicCalibrationControl(out hsiMode, out hsiOutput, out convergeRate);
            Assert.Equal(Fields.Of(VnDevice.HsiMode.Run, VnDevice.HsiOutput.UseOnboard, 5), Fields.Of(hsiMode, hsiOutput, convergeRate));

            Sensor.SetIndoorHeadingModeControl(-0.5f);
            Assert.Equal(-0.5f, Sensor.GetIndoorHeadingModeControl());

            byte useMagModel, useGravityModel;
            uint recalcThreshold;
            float year;
            // Two bytes, a uint, a float and a vector give seven numbers, written out in wire
            // order.
            Sensor.SetReferenceVectorConfiguration(1, 0, 1000, 2024.5f, new Vector3(44.97, -93.26, 250.5));
            Sensor.GetReferenceVectorConfiguration(out useMagModel, out useGravityModel, out recalcThreshold, out year, out v1);
            Assert.Equal(new double[] { 1, 0, 1000, 2024.5, 44.97, -93.26, 250.5 },
                Fields.Of(useMagModel, useGravityModel, recalcThreshold, year, v1));
        }
    }

    public class CompensationTests : MemoryDeviceTest
    {
        /// <summary>
        /// The matrix is not symmetric, so a transposed read-back would fail. Fields.Of flattens it
        /// row by row.
        /// </summary>
        private static readonly Matrix M = new Matrix(new double[,] { { 1, 2, 3 }, { 4, 5, 6 }, { 7, 8, 9.5 } });
        private static readonly Vector3 V = new Vector3(-1, 0.5, 2);

        [Fact]
        public void EachCompensationReadsBackAsWritten()
        {
            var hsiSet = new List<Matrix>();
            // Records the matrix that each MagHsiSet event carries. After
            // SetMagnetometerCompensation it must hold just the matrix written.
            Sensor.MagHsiSet += (s, e) => hsiSet.Add(e.C);
            Matrix m;
            Vector v;
            Vector3 v3, v4;
            Sensor.SetMagnetometerCompensation(M, V);
            Sensor.GetMagnetometerCompensation(out m, out v);
            Assert.Equal(Fields.Of(M, V), Fields.Of(m, v));
            Assert.Equal(new[] { M }, hsiSet);

            Sensor.SetAccelerationCompensation(M, V);
            Sensor.GetAccelerationCompensation(out m, out v3);
            Assert.Equal(Fields.Of(M, V), Fields.Of(m, v3));

            Sensor.SetGyroCompensation(M, V);
            Sensor.GetGyroCompensation(out m, out v3);
            Assert.Equal(Fields.Of(M, V), Fields.Of(m, v3));

            // This DCM differs from its transpose, so a transposed read-back would not equal it.
            var rotation = new Dcm(0, 1, 0, -1, 0, 0, 0, 0, 1);
            Sensor.SetReferenceFrameRotation(rotation);
            Assert.Equal(rotation, Sensor.GetReferenceFrameRotation());

            float pressureBias;
            // Gyro bias, accelerometer bias and pressure bias come back as seven numbers, in that
            // order.
            Sensor.SetStartupFilterBiasEstimate(V, new Vector3(0.25, -0.125, 3), 1.5f);
            Sensor.GetStartupFilterBiasEstimate(out v3, out v4, out pressureBias);
            Assert.Equal(new[] { -1, 0.5, 2, 0.25, -0.125, 3, 1.5 }, Fields.Of(v3, v4, pressureBias));
        }
    }

    public class ProtocolConfigurationTests : MemoryDeviceTest
    {
        [Fact]
        public void EachSettingReadsBackAsWritten()
        {
            VnDevice.CountMode serialCount, spiCount;
            VnDevice.StatusMode serialStatus, spiStatus;
            VnDevice.ChecksumMode serialChecksum, spiChecksum;
            VnDevice.ErrorMode errorMode;
            Sensor.SetCommunicationProtocolControl(VnDevice.CountMode.SyncInTime, VnDevice.StatusMode.InsStatus, VnDevice.CountMode.GpsPps,
                VnDevice.StatusMode.VpeStatus, VnDevice.ChecksumMode.Crc16, VnDevice.ChecksumMode.None, VnDevice.ErrorMode.SendAndDisableAsync);
            Sensor.GetCommunicationProtocolControl(out serialCount, out serialStatus, out spiCount, out spiStatus, out serialChecksum, out spiChecksum, out errorMode);
            Assert.Equal(Fields.Of(VnDevice.CountMode.SyncInTime, VnDevice.StatusMode.InsStatus, VnDevice.CountMode.GpsPps, VnDevice.StatusMode.VpeStatus,
                VnDevice.ChecksumMode.Crc16, VnDevice.ChecksumMode.None, VnDevice.ErrorMode.SendAndDisableAsync),
                Fields.Of(serialCount, serialStatus, spiCount, spiStatus, serialChecksum, spiChecksum, errorMode));
            // After the write, CurrentChecksumMode reports the serial checksum mode, Crc16, not
            // the SPI mode, None.
            Assert.Equal(VnDevice.ChecksumMode.Crc16, Sensor.CurrentChecksumMode);

            uint c1, c2, c3;
            Sensor.SetSynchronizationStatus(10, 20, 30);
            Sensor.GetSynchronizationStatus(out c1, out c2, out c3);
            Assert.Equal(new uint[] { 10, 20, 30 }, new[] { c1, c2, c3 });

            Sensor.SetGpsAntennaOffset(new Vector3(0.5, -1.25, 2));
            Assert.Equal(new[] { 0.5, -1.25, 2 }, Fields.Of(Sensor.GetGpsAntennaOffset()));

            byte scenario, ahrsAiding, estBaseline;
            Sensor.SetInsBasicConfiguration(3, 1, 0);
            Sensor.GetInsBasicConfiguration(out scenario, out ahrsAiding, out estBaseline);
            Assert.Equal(new byte[] { 3, 1, 0 }, new[] { scenario, ahrsAiding, estBaseline });

            VnDevice.DeltaIntegrationFrame frame;
            VnDevice.DeltaCompensation gyro, accel;
            Sensor.SetDeltaThetaAndDeltaVelocityConfiguration(VnDevice.DeltaIntegrationFrame.NedFrame, VnDevice.DeltaCompensation.Bias, VnDevice.DeltaCompensation.None);
            Sensor.GetDeltaThetaAndDeltaVelocityConfiguration(out frame, out gyro, out accel);
            Assert.Equal(Fields.Of(VnDevice.DeltaIntegrationFrame.NedFrame, VnDevice.DeltaCompensation.Bias, VnDevice.DeltaCompensation.None), Fields.Of(frame, gyro, accel));

            // The arrays act as out targets, so the five sizes and five modes can each be compared
            // in order as a whole.
            var sizes = new ushort[5];
            var modes = new VnDevice.ImuFilterMode[5];
            Sensor.SetImuFilteringConfiguration(1, 2, 3, 4, 5, VnDevice.ImuFilterMode.None, VnDevice.ImuFilterMode.RawUncompensated,
                VnDevice.ImuFilterMode.Compensated, VnDevice.ImuFilterMode.UncompensatedAndCompensated, VnDevice.ImuFilterMode.Compensated);
            Sensor.GetImuFilteringConfiguration(out sizes[0], out sizes[1], out sizes[2], out sizes[3], out sizes[4], out modes[0], out modes[1], out modes[2], out modes[3], out modes[4]);
            Assert.Equal(new ushort[] { 1, 2, 3, 4, 5 }, sizes);
            Assert.Equal(new[] { VnDevice.ImuFilterMode.None, VnDevice.ImuFilterMode.RawUncompensated, VnDevice.ImuFilterMode.Compensated,
                VnDevice.ImuFilterMode.UncompensatedAndCompensated, VnDevice.ImuFilterMode.Compensated }, modes);

            ushort imuRate, navDivisor;
            float targetRate, minRate;
            Sensor.SetImuRateConfiguration(800, 2, 200, 100);
            Sensor.GetImuRateConfiguration(out imuRate, out navDivisor, out targetRate, out minRate);
            Assert.Equal(new double[] { 800, 2, 200, 100 }, Fields.Of(imuRate, navDivisor, targetRate, minRate));
        }

        [Fact]
        public void SyncInModeIsShiftedForOldVn100Firmware()
        {
            VnDevice.SyncInMode mode;
            VnDevice.SyncInEdge edge;
            VnDevice.SyncOutMode outMode;
            VnDevice.SyncOutPolarity polarity;
            ushort inSkip, outSkip;
            uint width;
            Sensor.SetSynchronizationControl(VnDevice.SyncInMode.Imu, VnDevice.SyncInEdge.Falling, 2, VnDevice.SyncOutMode.ImuReady,
                VnDevice.SyncOutPolarity.PositivePulse, 3, 500000);
            // The text shows the wire order: sync-in mode Imu as 4, edge 1, skip 2, a 0, then out
            // mode 2, polarity 1, skip 3 and width 500000. StartsWith allows further fields after
            // these.
            Assert.StartsWith("4,1,2,0,2,1,3,500000", StandIn.Registers[32]);
            Sensor.GetSynchronizationControl(out mode, out edge, out inSkip, out outMode, out polarity, out outSkip, out width);
            Assert.Equal(Fields.Of(VnDevice.SyncInMode.Imu, VnDevice.SyncInEdge.Falling, 2, VnDevice.SyncOutMode.ImuReady,
                VnDevice.SyncOutPolarity.PositivePulse, 3, 500000), Fields.Of(mode, edge, inSkip, outMode, polarity, outSkip, width));

            Sensor.DeviceType = VnDeviceType.Vn100ThermalRugged;
            StandIn.Registers[4] = "1.1.140.0";
            Sensor.GetFirmwareVersion();
            Sensor.SetSynchronizationControl(VnDevice.SyncInMode.Imu, VnDevice.SyncInEdge.Falling, 2, VnDevice.SyncOutMode.ImuReady,
                VnDevice.SyncOutPolarity.PositivePulse, 3, 500000);
            Assert.StartsWith("1,", StandIn.Registers[32]);
            Sensor.GetSynchronizationControl(out mode, out edge, out inSkip, out outMode, out polarity, out outSkip, out width);
            Assert.Equal(VnDevice.SyncInMode.Imu, mode);
        }
    }

    public class BinaryOutputConfigurationTests : MemoryDeviceTest
    {
        [Fact]
        public void EachBinaryOutputReadsBackAsWritten()
        {
            // Only the groups that are set enter the command. This config sets Common and Ins, so
            // OutputGroup is Common | Ins. The command is async mode 2, divisor 40 and the output
            // group, then one mask for each set group, Common before Ins.
            var first = new BinaryOutputConfig
            {
                AsyncMode = BinaryOutputConfig.AsyncModeOption.SerialPort2,
                RateDivisor = 40,
                CommonGroup = BinaryOutputConfig.CommonGroupOptions.Ypr | BinaryOutputConfig.CommonGroupOptions.AngularRate,
                InsGroup = BinaryOutputConfig.InsGroupOptions.InsStatus
            };
            var second = new BinaryOutputConfig
            {
                AsyncMode = BinaryOutputConfig.AsyncModeOption.SerialPort1And2,
                RateDivisor = 4,
                TimeGroup = BinaryOutputConfig.TimeGroupOptions.GpsTow,
                ImuGroup = BinaryOutputConfig.ImuGroupOptions.Raw,
                GpsGroup = BinaryOutputConfig.GpsGroupOptions.Fix,
                AttitudeGroup = BinaryOutputConfig.AttitudeGroupOptions.Dcm
            };
            Assert.Equal("2,40,21,28,1", first.ConvertToCommand());
            Assert.Equal(BinaryOutputConfig.OutputGroupOptions.Common | BinaryOutputConfig.OutputGroupOptions.Ins, first.OutputGroup);

            Sensor.SetBinaryOutput1Configuration(first);
            Sensor.SetBinaryOutput2Configuration(second);
            // A default config sets no group, so its command is only mode, divisor and group,
            // "0,0,0", as register 77 shows.
            Sensor.SetBinaryOutput3Configuration(new BinaryOutputConfig());
            Assert.Equal("2,40,21,28,1", StandIn.Registers[75]);
            Assert.Equal("0,0,0", StandIn.Registers[77]);

            // Read-backs are compared through ConvertToCommand, and OutputGroup is rebuilt from
            // the register: Time, Imu, Gps and Attitude for the second output, and None for the
            // third.
            Assert.Equal(first.ConvertToCommand(), Sensor.GetBinaryOutput1Configuration().ConvertToCommand());
            var readSecond = Sensor.GetBinaryOutput2Configuration();
            Assert.Equal(second.ConvertToCommand(), readSecond.ConvertToCommand());
            Assert.Equal(BinaryOutputConfig.OutputGroupOptions.Time | BinaryOutputConfig.OutputGroupOptions.Imu
                | BinaryOutputConfig.OutputGroupOptions.Gps | BinaryOutputConfig.OutputGroupOptions.Attitude, readSecond.OutputGroup);
            Assert.Equal(BinaryOutputConfig.OutputGroupOptions.None, Sensor.GetBinaryOutput3Configuration().OutputGroup);
        }
    }
}
