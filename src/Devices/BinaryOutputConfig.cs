namespace TorteDex.Devices
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// Custom attribute to assist software developers in the datasize for each
    /// enumeration of a binary output group. This attribute is used for each
    /// output type, regardless of the group. For example Ypr and VpeStatus
    /// have a data size of 12 and 2.
    /// </summary>
    public class BinaryOutputInfoAttribute : Attribute
    {
        /// <summary>
        /// Gets the data size for the enumeration value. The data size does not
        /// include header, and command bytes or the checksum.
        /// </summary>
        public byte DataSize { get; private set; }

        /// <summary>
        /// Constructs the binary output info attribute.
        /// </summary>
        /// <param name="dataSize">Self describing data size.</param>
        public BinaryOutputInfoAttribute(byte dataSize)
        {
            // The size is stored as given and is not checked against the field layout.
            DataSize = dataSize;
        }
    }

    /// <summary>
    /// Class containing the binary output data and class methods over these
    /// object. This object fully describes one sensor binary output
    /// configuration.
    /// </summary>
    public class BinaryOutputConfig
    {
        /// <summary>
        /// Gets or sets the asynchronous mode for this output.
        /// </summary>
        public AsyncModeOption AsyncMode { get; set; }

        /// <summary>
        /// Gets or sets the rate divisor for this output.
        /// </summary>
        public ushort RateDivisor { get; set; }

        /// <summary>
        /// Gets ored bitmask of each set output group.
        /// </summary>
        public OutputGroupOptions OutputGroup
        {
            // This is derived from the six group properties, not stored. A group contributes its
            // bit only while its own mask is non-zero.
            get
            {
                var maskex0 = OutputGroupOptions.None;

                if (CommonGroup != CommonGroupOptions.None)
                    maskex0 = maskex0 | OutputGroupOptions.Common;
                if (TimeGroup != TimeGroupOptions.None)
                    maskex0 = maskex0 | OutputGroupOptions.Time;
                if (ImuGroup != ImuGroupOptions.None)
                    maskex0 = maskex0 | OutputGroupOptions.Imu;
                if (GpsGroup != GpsGroupOptions.None)
                    maskex0 = maskex0 | OutputGroupOptions.Gps;
                if (AttitudeGroup != AttitudeGroupOptions.None)
                    maskex0 = maskex0 | OutputGroupOptions.Attitude;
                if (InsGroup != InsGroupOptions.None)
                    maskex0 = maskex0 | OutputGroupOptions.Ins;

                return maskex0;
            }
        }

        /// <summary>
        /// Gets or sets which common outputs are enabled for this config.
        /// </summary>
        public CommonGroupOptions CommonGroup { get; set; }

        /// <summary>
        /// Gets or sets which time outputs are enabled for this config.
        /// </summary>
        public TimeGroupOptions TimeGroup { get; set; }

        /// <summary>
        /// Gets or sets which inertial measurement unit outputs are enabled for
        /// this config.
        /// </summary>
        public ImuGroupOptions ImuGroup { get; set; }

        /// <summary>
        /// Gets or sets which global positioning system receiver outputs are
        /// enabled for this config.
        /// </summary>
        public GpsGroupOptions GpsGroup { get; set; }

        /// <summary>
        /// Gets or sets which attitude and heading reference system engine/kalman
        /// filter outputs are enabled for this config.
        /// </summary>
        public AttitudeGroupOptions AttitudeGroup { get; set; }

        /// <summary>
        /// Gets or sets which inertial navigation system engine/kalman filter
        /// outputs are enabled for this config.
        /// </summary>
        public InsGroupOptions InsGroup { get; set; }

        /// <summary>
        /// Generates an binary output register config descriptor from a
        /// sensor response.
        /// </summary>
        /// <param name="responseSplit">Sensor response split into its
        /// fields: async mode, rate divisor, output group and the hexadecimal
        /// value of each set group.</param>
        /// <returns>Config describing asynchronous binary output.</returns>
        public static BinaryOutputConfig ParseSensorResponse(string[] responseSplit)
        {
            var config = new BinaryOutputConfig();

            // The async mode and the rate divisor are decimal fields, while the output group and
            // group masks that follow are hex. A value that does not fit in a ushort throws
            // OverflowException.
            config.AsyncMode = (AsyncModeOption) ushort.Parse(responseSplit[0]);
            config.RateDivisor = ushort.Parse(responseSplit[1]);

            // The async mode is cast without a range check, so values other than 0 to 3 are kept
            // as unnamed enum values.
            var outputGroup = (OutputGroupOptions) ushort.Parse(responseSplit[2],
                                                                NumberStyles.HexNumber);

            // Group masks follow in fixed bit order: Common, Time, Imu, Gps, Attitude, Ins. A mask
            // is present only for each bit set, so the index advances only when a group is read.
            // Fields beyond the last expected one are ignored. Too few fields throws
            // IndexOutOfRangeException.
            var regIter = 3;
            if ((outputGroup & OutputGroupOptions.Common) == OutputGroupOptions.Common)
            {
                // Groups whose bit is clear keep their default of None.
                config.CommonGroup = (CommonGroupOptions) ushort.Parse(responseSplit[regIter],
                                                                       NumberStyles.HexNumber);
                ++regIter;
            }

            if ((outputGroup & OutputGroupOptions.Time) == OutputGroupOptions.Time)
            {
                config.TimeGroup = (TimeGroupOptions) ushort.Parse(responseSplit[regIter],
                                                                   NumberStyles.HexNumber);
                ++regIter;
            }

            if ((outputGroup & OutputGroupOptions.Imu) == OutputGroupOptions.Imu)
            {
                config.ImuGroup = (ImuGroupOptions) ushort.Parse(responseSplit[regIter],
                                                                 NumberStyles.HexNumber);
                ++regIter;
            }

            if ((outputGroup & OutputGroupOptions.Gps) == OutputGroupOptions.Gps)
            {
                config.GpsGroup = (GpsGroupOptions) ushort.Parse(responseSplit[regIter],
                                                                 NumberStyles.HexNumber);
                ++regIter;
            }

            if ((outputGroup & OutputGroupOptions.Attitude) == OutputGroupOptions.Attitude)
            {
                config.AttitudeGroup = (AttitudeGroupOptions) ushort.Parse(responseSplit[regIter],
                                                                           NumberStyles.HexNumber);
                ++regIter;
            }

            if ((outputGroup & OutputGroupOptions.Ins) == OutputGroupOptions.Ins)
            {
                config.InsGroup = (InsGroupOptions) ushort.Parse(responseSplit[regIter],
                                                                 NumberStyles.HexNumber);
                ++regIter;
            }

            return config;
        }

        /// <summary>
        /// Converts the binary output config into a valid command string.
        /// </summary>
        /// <returns>Command string.</returns>
        public string ConvertToCommand()
        {
            // The output has the form "mode,divisor,groupHex[,maskHex...]". Example: SerialPort2,
            // divisor 40, CommonGroup Ypr|AngularRate (0x28) and InsGroup InsStatus (0x1) give
            // "2,40,21,28,1". Here 0x21 is Common|Ins.
            var sb = new StringBuilder();
            var groupSetQueue = new Queue<ushort>();

            // The async mode and divisor are written in decimal to match ParseSensorResponse,
            // which reads them with plain ushort.Parse.
            sb.Append((ushort) AsyncMode + ",");
            sb.Append(RateDivisor + ",");

            // We have this extra check since we have several [Flags]
            // enumerations which are designed to both be bitmasked
            // together (OutputGroupOptions) and not bitmasked together.
            var outputGroup = OutputGroupOptions.None;
            // Masks are queued in the same order ParseSensorResponse reads them. Changing this
            // order would pair masks with the wrong groups when the reply is parsed back.
            if (CommonGroup != CommonGroupOptions.None)
            {
                outputGroup |= OutputGroupOptions.Common;
                groupSetQueue.Enqueue((ushort) CommonGroup);
            }

            if (TimeGroup != TimeGroupOptions.None)
            {
                outputGroup |= OutputGroupOptions.Time;
                groupSetQueue.Enqueue((ushort) TimeGroup);
            }

            if (ImuGroup != ImuGroupOptions.None)
            {
                outputGroup |= OutputGroupOptions.Imu;
                groupSetQueue.Enqueue((ushort) ImuGroup);
            }

            if (GpsGroup != GpsGroupOptions.None)
            {
                outputGroup |= OutputGroupOptions.Gps;
                groupSetQueue.Enqueue((ushort) GpsGroup);
            }

            if (AttitudeGroup != AttitudeGroupOptions.None)
            {
                outputGroup |= OutputGroupOptions.Attitude;
                groupSetQueue.Enqueue((ushort) AttitudeGroup);
            }

            if (InsGroup != InsGroupOptions.None)
            {
                outputGroup |= OutputGroupOptions.Ins;
                groupSetQueue.Enqueue((ushort) InsGroup);
            }

            // With no group set, the command ends with "0" and has no mask fields. Hex is written
            // in uppercase without a prefix or padding.
            sb.Append(((ushort) outputGroup).ToString("X"));
            if (groupSetQueue.Count > 0)
                foreach (var element in groupSetQueue)
                    sb.Append("," + element.ToString("X"));

            return sb.ToString();
        }

        /// <summary>
        /// Defines the asynchronous output mode for the sensor.
        /// </summary>
        public enum AsyncModeOption
        {
            /// <summary>
            /// No asynchronous serial output.
            /// </summary>
            None,

            /// <summary>
            /// Asynchronous serial output on SERIAL_PORT1 only.
            /// </summary>
            SerialPort1,

            /// <summary>
            /// Asynchronous serial output on SERIAL_PORT2 only.
            /// </summary>
            SerialPort2,

            /// <summary>
            /// Asynchronous serial output on SERIAL_PORT1 AND PORT2.
            /// </summary>
            SerialPort1And2
        }

        /// <summary>
        /// Each bit marks a group whose mask appears in the command or reply. Bit order sets the
        /// order of those masks: 0x01 first, 0x20 last.
        /// </summary>
        [Flags]
        public enum OutputGroupOptions
        {
            None = 0,
            Common = 0x0001,
            Time = 0x0002,
            Imu = 0x0004,
            Gps = 0x0008,
            Attitude = 0x0010,
            Ins = 0x0020
        }

        [Flags]
        public enum CommonGroupOptions
        {
            None = 0,

            /// <summary>
            /// Each attribute gives the payload byte count for that output alone, excluding header,
            /// command bytes and checksum.
            /// </summary>
            [BinaryOutputInfo(8)]
            TimeStartup = 0x0001,

            [BinaryOutputInfo(8)]
            TimeGps = 0x0002,

            [BinaryOutputInfo(8)]
            TimeSyncIn = 0x0004,

            [BinaryOutputInfo(12)]
            Ypr = 0x0008,

            [BinaryOutputInfo(16)]
            Qtn = 0x0010,

            [BinaryOutputInfo(12)]
            AngularRate = 0x0020,

            [BinaryOutputInfo(24)]
            Position = 0x0040,

            [BinaryOutputInfo(12)]
            Velocity = 0x0080,

            [BinaryOutputInfo(12)]
            Accel = 0x0100,

            [BinaryOutputInfo(24)]
            Imu = 0x0200,

            [BinaryOutputInfo(20)]
            MagPres = 0x0400,

            [BinaryOutputInfo(28)]
            DeltaTheta = 0x0800,

            [BinaryOutputInfo(2)]
            Status = 0x1000,

            [BinaryOutputInfo(4)]
            SyncInCnt = 0x2000,

            [BinaryOutputInfo(8)]
            TimeGpsPps = 0x4000
        }

        [Flags]
        public enum TimeGroupOptions
        {
            None = 0,

            /// <summary>
            /// Some outputs, such as TimeStartup, appear in both Common and Time at different bit
            /// positions. The mask values of different groups cannot be used interchangeably.
            /// </summary>
            [BinaryOutputInfo(8)]
            TimeStartup    = 0x0001,

            [BinaryOutputInfo(8)]
            TimeGps        = 0x0002,

            [BinaryOutputInfo(8)]
            GpsTow         = 0x0004,

            [BinaryOutputInfo(2)]
            GpsWeek        = 0x0008,

            [BinaryOutputInfo(8)]
            TimeSyncIn     = 0x0010,

            [BinaryOutputInfo(8)]
            TimeGpsPps     = 0x0020,

            [BinaryOutputInfo(8)]
            TimeUtc        = 0x0040,

            [BinaryOutputInfo(4)]
            SyncInCnt      = 0x0080
        }

        [Flags]
        public enum ImuGroupOptions
        {
            None = 0,

            [BinaryOutputInfo(2)]
            ImuStatus       = 0x0001,

            [BinaryOutputInfo(12)]
            UncompMag       = 0x0002,

            [BinaryOutputInfo(12)]
            UncompAccel     = 0x0004,

            [BinaryOutputInfo(12)]
            UncompGyro      = 0x0008,

            [BinaryOutputInfo(4)]
            Temp            = 0x0010,

            [BinaryOutputInfo(4)]
            Pres            = 0x0020,

            [BinaryOutputInfo(16)]
            DeltaTheta      = 0x0040,

            [BinaryOutputInfo(12)]
            DeltaV          = 0x0080,

            [BinaryOutputInfo(12)]
            Mag             = 0x0100,

            [BinaryOutputInfo(12)]
            Accel           = 0x0200,

            [BinaryOutputInfo(12)]
            AngularRate     = 0x0400,

            [BinaryOutputInfo(2)]
            SensSat         = 0x0800,

            [BinaryOutputInfo(40)]
            Raw             = 0x1000
        }

        [Flags]
        public enum GpsGroupOptions
        {
            None = 0,

            [BinaryOutputInfo(8)]
            Utc    = 0x0001,

            [BinaryOutputInfo(8)]
            Tow    = 0x0002,

            [BinaryOutputInfo(2)]
            Week   = 0x0004,

            /// <summary>
            /// NumSats and Fix are the only single-byte outputs in these groups.
            /// </summary>
            [BinaryOutputInfo(1)]
            NumSats = 0x0008,

            [BinaryOutputInfo(1)]
            Fix    = 0x0010,

            [BinaryOutputInfo(24)]
            PosLla = 0x0020,

            [BinaryOutputInfo(24)]
            PosEcef = 0x0040,

            [BinaryOutputInfo(12)]
            VelNed = 0x0080,

            [BinaryOutputInfo(12)]
            VelEcef = 0x0100,

            [BinaryOutputInfo(12)]
            PosU   = 0x0200,

            [BinaryOutputInfo(4)]
            VelU   = 0x0400,

            [BinaryOutputInfo(4)]
            TimeU  = 0x0800,

            [BinaryOutputInfo(32)]
            SvStat    = 0x1000
        }

        [Flags]
        public enum AttitudeGroupOptions
        {
            None = 0,

            [BinaryOutputInfo(2)]
            VpeStatus  = 0x0001,

            [BinaryOutputInfo(12)]
            Ypr        = 0x0002,

            [BinaryOutputInfo(16)]
            Qtn        = 0x0004,

            /// <summary>
            /// At 36 bytes, Dcm is 9 four-byte values where Ypr has 3 (12 bytes) and Qtn has 4 (16
            /// bytes).
            /// </summary>
            [BinaryOutputInfo(36)]
            Dcm        = 0x0008,

            [BinaryOutputInfo(12)]
            MagNed     = 0x0010,

            [BinaryOutputInfo(12)]
            AccelNed   = 0x0020,

            [BinaryOutputInfo(12)]
            LinearAccelBody   = 0x0040,

            [BinaryOutputInfo(12)]
            LinearAccelNed  = 0x0080,

            [BinaryOutputInfo(12)]
            YprU       = 0x0100,

            [BinaryOutputInfo(12)]
            YprRate    = 0x0200,

            [BinaryOutputInfo(28)]
            StateAhrs  = 0x0400,

            [BinaryOutputInfo(24)]
            CovAhrs    = 0x0800
        }

        [Flags]
        public enum InsGroupOptions
        {
            None = 0,

            [BinaryOutputInfo(2)]
            InsStatus    = 0x0001,

            [BinaryOutputInfo(24)]
            PosLla       = 0x0002,

            [BinaryOutputInfo(24)]
            PosEcef      = 0x0004,

            [BinaryOutputInfo(12)]
            VelBody      = 0x0008,

            [BinaryOutputInfo(12)]
            VelNed       = 0x0010,

            [BinaryOutputInfo(12)]
            VelEcef      = 0x0020,

            [BinaryOutputInfo(12)]
            MagEcef      = 0x0040,

            [BinaryOutputInfo(12)]
            AccelEcef      = 0x0080,

            [BinaryOutputInfo(12)]
            LinearAccelEcef = 0x0100,

            [BinaryOutputInfo(4)]
            PosU         = 0x0200,

            [BinaryOutputInfo(4)]
            VelU         = 0x0400,

            /// <summary>
            /// StateIns and CovIns are the largest entries, at 68 and 64 bytes.
            /// </summary>
            [BinaryOutputInfo(68)]
            StateIns     = 0x0800,

            [BinaryOutputInfo(64)]
            CovIns       = 0x1000
        }
    }
}
