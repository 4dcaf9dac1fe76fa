/*
 * Turns one binary output message into a CompositeData that holds whichever measurements the
 * message carries. It also derives attitude and position views and gives equality, hashing and
 * text over a subset of members. ParseBinaryMessage reads the group mask from byte 1 and walks the
 * 16-bit option words that follow. It passes a running payload offset through the group parsers in
 * a fixed order: Common, Time, Imu, Gps, Attitude, Ins. Each group parser sets the properties its
 * option bits select and returns the offset just past its last field, and that offset becomes the
 * next parser's start. A property present in two groups keeps the value from the group parsed
 * later.
 */
using System;
using System.Linq;
using System.Text;
using TorteDex.Maths;
using TorteDex.Maths.Kinematics;
using TorteDex.Maths.LinearAlgebra;
using TorteDex.Maths.Navigation;

namespace TorteDex.Devices
{
    /// <summary>
    /// This is a set of what is generally considered most common measurements a user 
    /// might want to access and is constructed from the deserialized binary message.
    /// </summary>
    [Serializable]
    public class CompositeData : IEquatable<CompositeData>
    {

        #region public properties
        
        /// <summary>
        /// Set by the Common group's Ypr bit and again by the Attitude group's Ypr bit. When both
        /// are present, the Attitude group runs later, so its value is the one kept. The Attitude
        /// getter prefers this member over Quaternion and Dcm.
        /// </summary>
        public YawPitchRoll YawPitchRoll { get; set; }
        /// <summary>
        /// Four floats read in message order and widened to double. Both the Common and Attitude
        /// groups can set it, and the Attitude value wins when both are present.
        /// </summary>
        public Quaternion Quaternion { get; set; }
        /// <summary>
        /// Set by the Common Accel bit or the Imu Accel bit. If both groups carry it, the Imu value
        /// overwrites the Common one because Imu is parsed after Common.
        /// </summary>
        public Vector3 Acceleration { get; set; }
        /// <summary>
        /// Comes from the first three floats of the Common MagPres block or from the Imu Mag bit.
        /// The Imu value is kept when both are present.
        /// </summary>
        public Vector3 Magnetic { get; set; }
        /// <summary>
        /// Comes from the Common AngularRate bit or the Imu AngularRate bit. The later Imu value
        /// wins when both appear in one message.
        /// </summary>
        public Vector3 AngularRate { get; set; }

        /// <summary>
        /// Stored as read from a float, with no unit conversion. It comes either from the fifth
        /// float of the Common MagPres block or from the Imu Pres bit.
        /// </summary>
        public double? Pressure { get; set; }
        public double? GpsTow { get; set; }
        /// <summary>
        /// A 16-bit value from the Time group's GpsWeek bit or the Gps group's Week bit. The Gps
        /// value is kept when both appear.
        /// </summary>
        public ushort? GpsWeek { get; set; }
        /// <summary>
        /// Cast straight from one payload byte. See GpsFixType for which byte values have names.
        /// </summary>
        public GpsFixType? GpsFix { get; set; }
        /// <summary>
        /// One raw byte from the Gps group, so it ranges from 0 to 255.
        /// </summary>
        public byte? GpsNumSats { get; set; }
        /// <summary>
        /// Holds an unsigned 32-bit integer converted to float by value. It is not four bytes
        /// reinterpreted as a float the way GpsVelocityUncertainty is.
        /// </summary>
        public float? GpsTimeUncertainty { get; set; }
        /// <summary>
        /// Filled by InsStatus.Parse from the Common group's Status word, but only when isVn100 is
        /// explicitly false. The Ins group's InsStatus bit also sets it, and that later value wins.
        /// </summary>
        public InsStatus InsStatus { get; set; }
        /// <summary>
        /// A raw 16-bit word. It comes from the Attitude group, or from the Common Status word when
        /// isVn100 is null or true.
        /// </summary>
        public ushort? VpeStatus { get; set; }
        /// <summary>
        /// A raw 16-bit word taken from the first field of the Imu group.
        /// </summary>
        public ushort? ImuStatus { get; set; }
        /// <summary>
        /// Cast from a 16-bit word without validation. Bits the enum does not name are kept in the
        /// stored value.
        /// </summary>
        public SensorSaturation? SensSat { get; set; }
        /// <summary>
        /// Built from nine floats by ParseAttitudeGroup. It is the third choice for the Attitude
        /// getter, after YawPitchRoll and Quaternion.
        /// </summary>
        public Dcm Dcm { get; set; }

        /// <summary>
        /// The three raw-voltage vectors and TemperatureRawVoltage all come from the single Imu Raw
        /// block. That block orders them magnetometer, accelerometer, gyro, temperature rather than
        /// in the order declared here.
        /// </summary>
        public Vector3 AccelerometerRawVoltage { get; set; }
        public Vector3 MagnetometerRawVoltage { get; set; }
        public Vector3 GyroRawVoltage { get; set; }
        public double? TemperatureRawVoltage { get; set; }

        /// <summary>
        /// Passed through MConv.CelsiusToKelvin when parsed, from either the fourth float of the
        /// Common MagPres block or the Imu Temp bit. It therefore holds that method's result rather
        /// than the float as sent.
        /// </summary>
        public double? Temperature { get; set; }
        /// <summary>
        /// Comes from the first three floats of the Common Imu block or from the Imu UncompGyro
        /// bit. The Imu value is kept when both are present.
        /// </summary>
        public Vector3 AngularUncompensated { get; set; }
        public uint? AsyncCount { get; set; }
        public Vector3 GyroBiasEstimate { get; set; }
        public Vector3 AccelerationBiasEstimate { get; set; }
        public Vector3 QuaternionVariance { get; set; }
        public Vector3 GyroBiasVariance { get; set; }
        
        /// <summary>
        /// The constructor sets this to NaN, so a new instance reports HasValue as true with a NaN
        /// value, not null.
        /// </summary>
        public double? PressureBias { get; set; }

        /// <summary>
        /// The three 64-bit time counters can each come from either the Common or the Time group.
        /// The Time value replaces the Common one when both are present.
        /// </summary>
        public ulong? TimeStartup { get; set; }
        public ulong? TimeGps { get; set; }
        public ulong? TimeSyncIn { get; set; }

        /// <summary>
        /// Comes from the second three floats of the Common Imu block or from the Imu UncompAccel
        /// bit.
        /// </summary>
        public Vector3 AccelerationUncompensated { get; set; }
        /// <summary>
        /// A 32-bit count from Common SyncInCnt or Time SyncInCnt. The Time value wins if both are
        /// set.
        /// </summary>
        public uint? SyncInCount { get; set; }
        public ulong? TimeGpsPps { get; set; }
        /// <summary>
        /// An unsigned 64-bit value from Time GpsTow or Gps Tow, stored here rather than in the
        /// double GpsTow. The Gps group's value wins when both are present.
        /// </summary>
        public ulong? GpsTowNs { get; set; }
        /// <summary>
        /// Built first from the Time group's eight-byte UTC field and then from the Gps group's. If
        /// the Gps field fails to form a date, the Time value stays. It remains null when neither
        /// group sets it or both attempts hit a caught exception.
        /// </summary>
        public DateTime? UtcTime { get; set; }

        /// <summary>
        /// Three floats from the Imu UncompMag bit, stored as read.
        /// </summary>
        public Vector3 MagneticUncompensated { get; set; }
        /// <summary>
        /// The NED and body vectors here come only from the Attitude group. Each is three floats
        /// widened to double and stored without conversion.
        /// </summary>
        public Vector3 MagneticNed { get; set; }
        public Vector3 AccelerationNed { get; set; }
        public Vector3 LinearAccelerationBody { get; set; }
        public Vector3 LinearAccelerationNed { get; set; }
        public Vector3 YawPitchRollUncertainty { get; set; }
        /// <summary>
        /// Unlike the other Attitude vectors, each axis passes through MConv.DegsToRads when
        /// parsed.
        /// </summary>
        public Vector3 YawPitchRollRate { get; set; }

        /// <summary>
        /// The ECEF magnetic and acceleration vectors come only from the Ins group, as three floats
        /// each.
        /// </summary>
        public Vector3 MagneticEcef { get; set; }
        public Vector3 AccelerationEcef { get; set; }
        public Vector3 LinearAccelerationEcef { get; set; }
                
        /// <summary>
        /// Read as three 8-byte doubles, not floats, from the Common Position block or the Ins
        /// PosLla bit. It is the first choice for the Position getter.
        /// </summary>
        public Vector3 EstimatedPositionLla { get; set; }
        /// <summary>
        /// The second choice for Position. It comes only from the Ins group, as three doubles.
        /// </summary>
        public Vector3 EstimatedPositionEcef { get; set; }
        public Vector3 EstimatedVelocityBody { get; set; }        
        /// <summary>
        /// The GPS positions are doubles too. Position falls back to them only when neither
        /// estimated position is set, trying LLA before ECEF.
        /// </summary>
        public Vector3 GpsPositionLla { get; set; }
        public Vector3 GpsPositionEcef { get; set; }
        /// <summary>
        /// Comes from Common Velocity or Ins VelNed. The Ins value is kept when both appear.
        /// </summary>
        public Vector3 EstimatedVelocityNed { get; set; }
        public Vector3 EstimatedVelocityEcef { get; set; }
        public Vector3 GpsVelocityNed { get; set; }
        public Vector3 GpsVelocityEcef { get; set; }
        /// <summary>
        /// Three floats from the Gps PosU bit.
        /// </summary>
        public Vector3 GpsPositionUncertaintyNed { get; set; }        
        public Vector3 GpsPositionAccuracyEcef { get; set; }


        /// <summary>
        /// GpsVelocityUncertainty and the Ins position and velocity uncertainties are each one
        /// float, reinterpreted from four payload bytes.
        /// </summary>
        public float? GpsVelocityUncertainty { get; set; }
        public float? EstimatedAttitudeUncertainty { get; set; }
        public float? EstimatedPositionUncertainty { get; set; }
        public float? EstimatedVelocityUncertainty { get; set; }

        /// <summary>
        /// Computed on each read from whichever attitude form is set. No Attitude is cached between
        /// reads.
        /// </summary>
        public Attitude Attitude
        {
            get
            {
                // The priority is YawPitchRoll, then Quaternion, then Dcm. When a message carries
                // more than one form, only the first non-null one feeds the result.
                if (this.YawPitchRoll != null)
                {
                    return new Attitude(this.YawPitchRoll);
                }
                if (this.Quaternion != null)
                {
                    return new Attitude(this.Quaternion);
                }
                if (this.Dcm != null)
                {
                    return new Attitude(this.Dcm);
                }
                // Null when no attitude form has been parsed, which is the state a new instance
                // starts in.
                return null;
            }
        }

        /// <summary>
        /// Computed on each read from whichever of the four position vectors is set first.
        /// </summary>
        public Location Position
        {
            get
            {
                // The order of preference is estimated LLA, estimated ECEF, GPS LLA, GPS ECEF. X,
                // Y and Z are passed on unchanged in the order the three doubles appeared in the
                // message.
                if(this.EstimatedPositionLla != null)
                {
                    return Location.CreateFromLla(
                        this.EstimatedPositionLla.X,
                        this.EstimatedPositionLla.Y,
                        this.EstimatedPositionLla.Z);
                }
                if(this.EstimatedPositionEcef != null)
                {
                    return Location.CreateFromEcef(
                        this.EstimatedPositionEcef.X,
                        this.EstimatedPositionEcef.Y,
                        this.EstimatedPositionEcef.Z);
                }
                if(this.GpsPositionLla != null)
                {
                    return Location.CreateFromLla(
                        this.GpsPositionLla.X,
                        this.GpsPositionLla.Y,
                        this.GpsPositionLla.Z);
                }
                if(this.GpsPositionEcef != null)
                {
                    return Location.CreateFromEcef(
                        this.GpsPositionEcef.X,
                        this.GpsPositionEcef.Y,
                        this.GpsPositionEcef.Z);
                }
                // Null when none of the four position vectors is set.
                return null;
            }
        }

        /// <summary>
        /// This is the time stamp in UTC created from when the sensor 
        /// received the data.
        /// </summary>
        public DateTime TimeStamp { get; set; }

        public int? OnboardTimer { get; set; }

        /// <summary>
        /// Set from the float that precedes the three delta-angle floats, in both the Common
        /// DeltaTheta block and the Imu DeltaTheta bit.
        /// </summary>
        public float? DeltaTime { get; set; }
        /// <summary>
        /// Three floats after DeltaTime, in either the Common block or the Imu DeltaTheta bit.
        /// </summary>
        public Vector3 DeltaTheta { get; set; }
        /// <summary>
        /// In the Common group this is the last three floats of the DeltaTheta block. In the Imu
        /// group it has its own DeltaV bit.
        /// </summary>
        public Vector3 DeltaVelocity { get; set; }
        #endregion public properties

        #region constructor

        /// <summary>
        /// Leaves every reference and nullable member null except PressureBias. Attitude, Position
        /// and ToString therefore report nothing until a parser fills members.
        /// </summary>
        public CompositeData()
        {
            this.PressureBias = Double.NaN;
        }

        #endregion constructor

        #region static methods

        /// <summary>
        /// Byte 0 is never read, and byte 1 is the group mask. Returns a new object in which groups
        /// whose bits are clear leave their properties at constructor defaults. isVn100 only
        /// affects how the Common Status field is stored.
        /// </summary>
        public static CompositeData ParseBinaryMessage(byte[] message, bool? isVn100 = null)
        {
            BinaryOutputConfig.OutputGroupOptions groups = (BinaryOutputConfig.OutputGroupOptions)message[1];            

            CompositeData cd = new CompositeData();

            int groupCount = 0;
            int payloadIndex = 2;
            int endIndex = 0;

            // Counts the enum values whose bits overlap the mask. That count is how many 16-bit
            // option words sit between the mask byte and the payload.
            foreach (BinaryOutputConfig.OutputGroupOptions value in Enum.GetValues(typeof(BinaryOutputConfig.OutputGroupOptions)))
            {
                if ((groups & value) > 0)
                    groupCount += 1;
            }
           
            // The payload starts after byte 1 plus one two-byte option word per counted group. For
            // example, with Common and Ins counted, groupCount is 2, the option words are bytes
            // 2–3 and 4–5, and endIndex is 6.
            endIndex = 2 + groupCount * 2;

            // The group checks must run in this order. payloadIndex takes option words one after
            // another, and endIndex carries the payload offset from one group parser to the next.
            // Reordering them would pair an option word with the wrong group and shift every later
            // field.
            if ((groups & BinaryOutputConfig.OutputGroupOptions.Common) == BinaryOutputConfig.OutputGroupOptions.Common)
            {
                // BitConverter reads the option word in the host's byte order. payloadIndex then
                // moves on to the next option word.
                BinaryOutputConfig.CommonGroupOptions commonOptions = (BinaryOutputConfig.CommonGroupOptions)BitConverter.ToUInt16(message, payloadIndex);                
                payloadIndex += 2;
                // The returned offset becomes the start for the next present group's payload.
                endIndex = ParseCommonGroup(ref cd, commonOptions, endIndex, message, isVn100);
            }
            if ((groups & BinaryOutputConfig.OutputGroupOptions.Time) == BinaryOutputConfig.OutputGroupOptions.Time)
            {
                BinaryOutputConfig.TimeGroupOptions timeOptions = (BinaryOutputConfig.TimeGroupOptions)BitConverter.ToUInt16(message, payloadIndex); ;
                payloadIndex += 2;
                // Time fields set here overwrite the same fields set by the Common group just
                // before.
                endIndex = ParseTimeGroup(ref cd, timeOptions, endIndex, message);
            }
            if ((groups & BinaryOutputConfig.OutputGroupOptions.Imu) == BinaryOutputConfig.OutputGroupOptions.Imu)
            {
                BinaryOutputConfig.ImuGroupOptions imuOptions = (BinaryOutputConfig.ImuGroupOptions)BitConverter.ToUInt16(message, payloadIndex); ;
                payloadIndex += 2;
                // Imu values overwrite matching Common values such as Acceleration, Magnetic,
                // AngularRate, Temperature and Pressure.
                endIndex = ParseImuGroup(ref cd, imuOptions, endIndex, message);
            }
            if ((groups & BinaryOutputConfig.OutputGroupOptions.Gps) == BinaryOutputConfig.OutputGroupOptions.Gps)
            {
                BinaryOutputConfig.GpsGroupOptions gpsOptions = (BinaryOutputConfig.GpsGroupOptions)BitConverter.ToUInt16(message, payloadIndex); ;
                payloadIndex += 2;
                // A UtcTime built here replaces one built by the Time group. A failed parse here
                // leaves the Time value in place.
                endIndex = ParseGpsGroup(ref cd, gpsOptions, endIndex, message);
            }
            if ((groups & BinaryOutputConfig.OutputGroupOptions.Attitude) == BinaryOutputConfig.OutputGroupOptions.Attitude)
            {
                BinaryOutputConfig.AttitudeGroupOptions attOptions = (BinaryOutputConfig.AttitudeGroupOptions)BitConverter.ToUInt16(message, payloadIndex); ;
                payloadIndex += 2;
                // Ypr, Quaternion and VpeStatus from this group replace any Common values.
                endIndex = ParseAttitudeGroup(ref cd, attOptions, endIndex, message);
            }
            if ((groups & BinaryOutputConfig.OutputGroupOptions.Ins) == BinaryOutputConfig.OutputGroupOptions.Ins)
            {
                BinaryOutputConfig.InsGroupOptions insOptions = (BinaryOutputConfig.InsGroupOptions)BitConverter.ToUInt16(message, payloadIndex); ;
                payloadIndex += 2;
                // As the last group, its estimated position, velocity and InsStatus replace any
                // earlier values.
                endIndex = ParseInsGroup(ref cd, insOptions, endIndex, message);
            }           
            // A message shorter than its option bits require makes a read throw. Apart from the
            // exceptions caught in the UTC try blocks, that exception passes to the caller and no
            // object is returned.
            return cd;
        }

        /// <summary>
        /// Reads fields in the fixed order below, and each block moves index past exactly the bytes
        /// it consumed. For example, with TimeStartup and Ypr set and a start of 6, the ulong is
        /// read from bytes 6 to 13 and the three floats at 14, 18 and 22, so 26 is returned.
        /// </summary>
        private static int ParseCommonGroup(ref CompositeData cd, BinaryOutputConfig.CommonGroupOptions options, int payloadStartIndex, byte[] binaryMessage, bool? isVn100 = null)
        {
            int index = payloadStartIndex;

            if ((options & BinaryOutputConfig.CommonGroupOptions.TimeStartup) ==BinaryOutputConfig.CommonGroupOptions.TimeStartup)
            {
                cd.TimeStartup = BitConverter.ToUInt64(binaryMessage, index);
                index += 8;
            }
            if ((options & BinaryOutputConfig.CommonGroupOptions.TimeGps) == BinaryOutputConfig.CommonGroupOptions.TimeGps)
            {
                cd.TimeGps = BitConverter.ToUInt64(binaryMessage, index);
                index += 8;
            }
            if ((options & BinaryOutputConfig.CommonGroupOptions.TimeSyncIn) ==BinaryOutputConfig.CommonGroupOptions.TimeSyncIn)
            {
                cd.TimeSyncIn = BitConverter.ToUInt64(binaryMessage, index);
                index += 8;
            }
            if ((options & BinaryOutputConfig.CommonGroupOptions.Ypr) ==BinaryOutputConfig.CommonGroupOptions.Ypr)
            {
                // The three floats go through YawPitchRoll.CreateFromDegs in the order they were
                // read.
                cd.YawPitchRoll = YawPitchRoll.CreateFromDegs(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.CommonGroupOptions.Qtn) ==BinaryOutputConfig.CommonGroupOptions.Qtn)
            {
                // Four floats passed to the Quaternion constructor in message order, 16 bytes in
                // all.
                cd.Quaternion = new Quaternion(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 12)));
                index += 16;
            }
            if ((options & BinaryOutputConfig.CommonGroupOptions.AngularRate) == BinaryOutputConfig.CommonGroupOptions.AngularRate)
            {
                cd.AngularRate = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.CommonGroupOptions.Position) ==BinaryOutputConfig.CommonGroupOptions.Position)
            {
                // Unlike most fields, position is three 8-byte doubles, so this block is 24 bytes.
                cd.EstimatedPositionLla = new Vector3(
                    BitConverter.ToDouble(binaryMessage, index),
                    BitConverter.ToDouble(binaryMessage, index + 8),
                    BitConverter.ToDouble(binaryMessage, index + 16));
                index += 24;
            }
            if ((options & BinaryOutputConfig.CommonGroupOptions.Velocity) ==BinaryOutputConfig.CommonGroupOptions.Velocity)
            {
                cd.EstimatedVelocityNed = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.CommonGroupOptions.Accel) ==BinaryOutputConfig.CommonGroupOptions.Accel)
            {
                cd.Acceleration = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.CommonGroupOptions.Imu) ==BinaryOutputConfig.CommonGroupOptions.Imu)
            {
                // One block carries two vectors. AngularUncompensated takes the first three floats
                // and AccelerationUncompensated the next three, 24 bytes in all.
                cd.AngularUncompensated = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                cd.AccelerationUncompensated = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 12)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 16)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 20)));
                index += 24;
            }
            if ((options & BinaryOutputConfig.CommonGroupOptions.MagPres) == BinaryOutputConfig.CommonGroupOptions.MagPres)
            {
                // Five floats: three magnetic components, then temperature, then pressure, 20
                // bytes in all.
                cd.Magnetic = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                cd.Temperature = MConv.CelsiusToKelvin(Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 12)));
                cd.Pressure = Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 16));
                index += 20;
            }
            if ((options & BinaryOutputConfig.CommonGroupOptions.DeltaTheta) == BinaryOutputConfig.CommonGroupOptions.DeltaTheta)
            {
                // Seven floats: DeltaTime, three for DeltaTheta and three for DeltaVelocity, 28
                // bytes in all. The Imu group splits these across two bits.
                cd.DeltaTime = BitConverter.ToSingle(binaryMessage, index);
                cd.DeltaTheta = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 12)));
                cd.DeltaVelocity = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 16)), 
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 20)), 
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 24)));
                index += 28;
            }
            if ((options & BinaryOutputConfig.CommonGroupOptions.Status) == BinaryOutputConfig.CommonGroupOptions.Status)
            {
                // The same two bytes are stored as a raw VpeStatus when isVn100 is null or true.
                // They go through InsStatus.Parse only when isVn100 is explicitly false. Either
                // way the field is 2 bytes.
                if (isVn100 == null || isVn100.Value)
                {
                    cd.VpeStatus = BitConverter.ToUInt16(binaryMessage, index);
                }                    
                else
                {
                    cd.InsStatus = InsStatus.Parse(BitConverter.ToUInt16(binaryMessage, index));                
                }
                
                index += 2;
            }
            if ((options & BinaryOutputConfig.CommonGroupOptions.SyncInCnt) ==BinaryOutputConfig.CommonGroupOptions.SyncInCnt)
            {
                cd.SyncInCount = BitConverter.ToUInt32(binaryMessage, index);
                index += 4;
            }            
            if ((options & BinaryOutputConfig.CommonGroupOptions.TimeGpsPps) ==BinaryOutputConfig.CommonGroupOptions.TimeGpsPps)
            {
                cd.TimeGpsPps = BitConverter.ToUInt64(binaryMessage, index);
                index += 8;
            }

            // This is the offset past the last consumed byte. It equals payloadStartIndex when no
            // option bit matched.
            return index;
        }
       
        /// <summary>
        /// Follows the same offset contract as the Common parser: read the selected fields in order
        /// and return the offset after them.
        /// </summary>
        private static int ParseTimeGroup(ref CompositeData cd, BinaryOutputConfig.TimeGroupOptions options, int payloadStartIndex, byte[] binaryMessage)
        {
            int index = payloadStartIndex;

            if ((options & BinaryOutputConfig.TimeGroupOptions.TimeStartup) == BinaryOutputConfig.TimeGroupOptions.TimeStartup)
            {
                cd.TimeStartup = BitConverter.ToUInt64(binaryMessage, index);
                index += 8;
            }
            if ((options & BinaryOutputConfig.TimeGroupOptions.TimeGps) ==BinaryOutputConfig.TimeGroupOptions.TimeGps)
            {
                cd.TimeGps = BitConverter.ToUInt64(binaryMessage, index);
                index += 8;
            }
            if ((options & BinaryOutputConfig.TimeGroupOptions.GpsTow) ==BinaryOutputConfig.TimeGroupOptions.GpsTow)
            {
                // Stored in GpsTowNs as a 64-bit integer, not in the double GpsTow.
                cd.GpsTowNs = BitConverter.ToUInt64(binaryMessage, index);
                index += 8;
            }
            if ((options & BinaryOutputConfig.TimeGroupOptions.GpsWeek) ==BinaryOutputConfig.TimeGroupOptions.GpsWeek)
            {
                cd.GpsWeek = BitConverter.ToUInt16(binaryMessage, index);
                index += 2;
            }
            if ((options & BinaryOutputConfig.TimeGroupOptions.TimeSyncIn) == BinaryOutputConfig.TimeGroupOptions.TimeSyncIn)
            {
                cd.TimeSyncIn = BitConverter.ToUInt64(binaryMessage, index);
                index += 8;
            }
            if ((options & BinaryOutputConfig.TimeGroupOptions.TimeGpsPps) ==BinaryOutputConfig.TimeGroupOptions.TimeGpsPps)
            {
                cd.TimeGpsPps = BitConverter.ToUInt64(binaryMessage, index);
                index += 8;
            }
            if ((options & BinaryOutputConfig.TimeGroupOptions.TimeUtc) ==BinaryOutputConfig.TimeGroupOptions.TimeUtc)
            {
                // Eight bytes: a signed year offset from 2000 (so 24 gives 2024), then month, day,
                // hour, minute, second, and a 16-bit millisecond value. As in the Gps group, parts
                // that form no valid date before UTC is known leave UtcTime as it was, and the 8
                // bytes are still skipped.
                try
                {
                    // Bytes 1 to 5 and the 16-bit value map directly onto the DateTime arguments.
                    // For example, a year byte of 0xFF becomes sbyte -1 and gives 1999. A month of
                    // 0 or a millisecond above 999 throws ArgumentOutOfRangeException, which the
                    // catch below absorbs.
                    cd.UtcTime = new DateTime(
                        2000 + (sbyte)binaryMessage[index],
                        binaryMessage[index + 1],
                        binaryMessage[index + 2],
                        binaryMessage[index + 3],
                        binaryMessage[index + 4],
                        binaryMessage[index + 5],
                        BitConverter.ToUInt16(binaryMessage, index + 6));
                }
                catch (ArgumentOutOfRangeException)
                {
                }
                // Moves past all eight bytes whether or not the date was built, so later fields
                // stay aligned.
                index += 8;
            }
            if ((options & BinaryOutputConfig.TimeGroupOptions.SyncInCnt) ==BinaryOutputConfig.TimeGroupOptions.SyncInCnt)
            {
                cd.SyncInCount = BitConverter.ToUInt32(binaryMessage, index);
                index += 4;
            }
            return index;
        }
        
        /// <summary>
        /// Follows the same offset contract. Values set here overwrite the Common group's values
        /// for the members both groups share.
        /// </summary>
        private static int ParseImuGroup(ref CompositeData cd, BinaryOutputConfig.ImuGroupOptions options, int payloadStartIndex, byte[] binaryMessage)
        {
            int index = payloadStartIndex;

            if ((options & BinaryOutputConfig.ImuGroupOptions.ImuStatus) ==BinaryOutputConfig.ImuGroupOptions.ImuStatus)
            {
                // Reads at payloadStartIndex, which equals index because this is the group's first
                // field.
                cd.ImuStatus = BitConverter.ToUInt16(binaryMessage, payloadStartIndex);
                index += 2;
            }

            if ((options & BinaryOutputConfig.ImuGroupOptions.UncompMag) ==BinaryOutputConfig.ImuGroupOptions.UncompMag)
            {
                cd.MagneticUncompensated = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.ImuGroupOptions.UncompAccel) ==BinaryOutputConfig.ImuGroupOptions.UncompAccel)
            {
                cd.AccelerationUncompensated = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.ImuGroupOptions.UncompGyro) ==BinaryOutputConfig.ImuGroupOptions.UncompGyro)
            {
                cd.AngularUncompensated = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.ImuGroupOptions.Temp) ==BinaryOutputConfig.ImuGroupOptions.Temp)
            {
                // One float passed through MConv.CelsiusToKelvin, matching how the Common group
                // stores Temperature.
                cd.Temperature = MConv.CelsiusToKelvin(Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)));
                index += 4;
            }
            if ((options & BinaryOutputConfig.ImuGroupOptions.Pres) == BinaryOutputConfig.ImuGroupOptions.Pres)
            {
                cd.Pressure = Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index));
                index += 4;
            }
            if ((options & BinaryOutputConfig.ImuGroupOptions.DeltaTheta) ==BinaryOutputConfig.ImuGroupOptions.DeltaTheta)
            {
                // Four floats here: DeltaTime, then DeltaTheta. DeltaVelocity has its own bit
                // below.
                cd.DeltaTime = BitConverter.ToSingle(binaryMessage, index);
                cd.DeltaTheta = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 12)));
                index += 16;
            }
            if ((options & BinaryOutputConfig.ImuGroupOptions.DeltaV) ==BinaryOutputConfig.ImuGroupOptions.DeltaV)
            {
                cd.DeltaVelocity = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.ImuGroupOptions.Mag) == BinaryOutputConfig.ImuGroupOptions.Mag)
            {
                cd.Magnetic = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.ImuGroupOptions.Accel) ==BinaryOutputConfig.ImuGroupOptions.Accel)
            {
                cd.Acceleration = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.ImuGroupOptions.AngularRate) ==BinaryOutputConfig.ImuGroupOptions.AngularRate)
            {
                cd.AngularRate = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.ImuGroupOptions.SensSat) == BinaryOutputConfig.ImuGroupOptions.SensSat)
            {
                // The word is cast to the flags enum as is, so any bits above GyroZ remain in
                // SensSat.
                cd.SensSat = (SensorSaturation)BitConverter.ToUInt16(binaryMessage, index);
                index += 2;
            }
            if ((options & BinaryOutputConfig.ImuGroupOptions.Raw) ==BinaryOutputConfig.ImuGroupOptions.Raw)
            {
                // Forty bytes holding ten floats: magnetometer, accelerometer and gyro vectors,
                // then one temperature value.
                cd.MagnetometerRawVoltage = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                cd.AccelerometerRawVoltage = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 12)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 16)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 20)));
                cd.GyroRawVoltage = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 24)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 28)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 32)));
                cd.TemperatureRawVoltage = Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 36));
                index += 40;
            }
            return index;
        }
        
        /// <summary>
        /// Follows the same offset contract. Fields here are a mix of doubles, floats, single bytes
        /// and integers, so the step sizes vary from 1 to 32 bytes.
        /// </summary>
        private static int ParseGpsGroup(ref CompositeData cd, BinaryOutputConfig.GpsGroupOptions options, int payloadStartIndex, byte[] binaryMessage)
        {
            int index = payloadStartIndex;

            if ((options & BinaryOutputConfig.GpsGroupOptions.Utc) ==BinaryOutputConfig.GpsGroupOptions.Utc)
            {
                try
                {
                    // Uses the same eight-byte layout as the Time group's UTC field, with the year
                    // byte read as a signed offset from 2000.
                    cd.UtcTime = new DateTime(
                         2000 + (sbyte)binaryMessage[index],
                         binaryMessage[index + 1],
                         binaryMessage[index + 2],
                         Convert.ToInt32(binaryMessage[index + 3]),
                         Convert.ToInt32(binaryMessage[index + 4]),
                         Convert.ToInt32(binaryMessage[index + 5]),
                         Convert.ToInt32(BitConverter.ToUInt16(binaryMessage, index + 6)));
                }
                catch (Exception)
                {
                    // this happens from time to time and is interpreted as "UTC is not available yet".
                }
                
                // Advances by eight even when the catch above fired. This group swallows any
                // exception type, while the Time group catches only ArgumentOutOfRangeException.
                index += 8;
            }
            if ((options & BinaryOutputConfig.GpsGroupOptions.Tow) ==BinaryOutputConfig.GpsGroupOptions.Tow)
            {
                cd.GpsTowNs = BitConverter.ToUInt64(binaryMessage, index);
                index += 8;
            }
            if ((options & BinaryOutputConfig.GpsGroupOptions.Week) == BinaryOutputConfig.GpsGroupOptions.Week)
            {
                cd.GpsWeek = BitConverter.ToUInt16(binaryMessage, index);
                index += 2;
            }
            if ((options & BinaryOutputConfig.GpsGroupOptions.NumSats) ==BinaryOutputConfig.GpsGroupOptions.NumSats)
            {
                // A single byte, so index moves by one.
                cd.GpsNumSats = binaryMessage[index];
                index++;
            }
            if ((options & BinaryOutputConfig.GpsGroupOptions.Fix) ==BinaryOutputConfig.GpsGroupOptions.Fix)
            {
                // The enum cast does not validate, so a byte above 3 gives an unnamed GpsFixType
                // value.
                cd.GpsFix = (GpsFixType)binaryMessage[index];
                index++;
            }
            if ((options & BinaryOutputConfig.GpsGroupOptions.PosLla) ==BinaryOutputConfig.GpsGroupOptions.PosLla)
            {
                // Three 8-byte doubles, 24 bytes in all, as with the ECEF position below.
                cd.GpsPositionLla = new Vector3(
                    BitConverter.ToDouble(binaryMessage, index),
                    BitConverter.ToDouble(binaryMessage, index + 8),
                    BitConverter.ToDouble(binaryMessage, index + 16));
                index += 24;
            }
            if ((options & BinaryOutputConfig.GpsGroupOptions.PosEcef) ==BinaryOutputConfig.GpsGroupOptions.PosEcef)
            {
                cd.GpsPositionEcef = new Vector3(
                    BitConverter.ToDouble(binaryMessage, index),
                    BitConverter.ToDouble(binaryMessage, index + 8),
                    BitConverter.ToDouble(binaryMessage, index + 16));
                index += 24;
            }
            if ((options & BinaryOutputConfig.GpsGroupOptions.VelNed) == BinaryOutputConfig.GpsGroupOptions.VelNed)
            {
                cd.GpsVelocityNed = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.GpsGroupOptions.VelEcef) ==BinaryOutputConfig.GpsGroupOptions.VelEcef)
            {
                cd.GpsVelocityEcef = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.GpsGroupOptions.PosU) == BinaryOutputConfig.GpsGroupOptions.PosU)
            {
                cd.GpsPositionUncertaintyNed = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.GpsGroupOptions.VelU) ==BinaryOutputConfig.GpsGroupOptions.VelU)
            {
                // Four bytes reinterpreted as a float.
                cd.GpsVelocityUncertainty = BitConverter.ToSingle(binaryMessage, index);
                index += 4;
            }
            if ((options & BinaryOutputConfig.GpsGroupOptions.TimeU) ==BinaryOutputConfig.GpsGroupOptions.TimeU)
            {
                // Read as a UInt32 and then converted by value. For example, bytes forming 1500
                // give 1500f.
                cd.GpsTimeUncertainty = Convert.ToSingle(BitConverter.ToUInt32(binaryMessage, index));
                index += 4;
            }
            // Nothing is stored for this bit, but its 32 bytes must be passed so the returned
            // offset still points past the group.
            if ((options & BinaryOutputConfig.GpsGroupOptions.SvStat) == BinaryOutputConfig.GpsGroupOptions.SvStat)
            {
                // skip over SvStat
                index += 32;
            }
            return index;
        }
        
        /// <summary>
        /// Follows the same offset contract. VpeStatus, if selected, is the group's first field.
        /// </summary>
        private static int ParseAttitudeGroup(ref CompositeData cd, BinaryOutputConfig.AttitudeGroupOptions options, int payloadStartIndex, byte[] binaryMessage)
        {
            int index = payloadStartIndex;

            if ((options & BinaryOutputConfig.AttitudeGroupOptions.VpeStatus) ==BinaryOutputConfig.AttitudeGroupOptions.VpeStatus)
            {
                cd.VpeStatus = BitConverter.ToUInt16(binaryMessage, index);
                index += 2;
            }
            if ((options & BinaryOutputConfig.AttitudeGroupOptions.Ypr) ==BinaryOutputConfig.AttitudeGroupOptions.Ypr)
            {
                // Stored the same way as the Common group's Ypr, and it replaces that value when
                // both are present.
                cd.YawPitchRoll = YawPitchRoll.CreateFromDegs(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.AttitudeGroupOptions.Qtn) ==BinaryOutputConfig.AttitudeGroupOptions.Qtn)
            {
                cd.Quaternion = new Quaternion(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 12)));
                index += 16;
            }
            if ((options & BinaryOutputConfig.AttitudeGroupOptions.Dcm) ==BinaryOutputConfig.AttitudeGroupOptions.Dcm)
            {
                // The nine floats arrive in the order m11, m21, m31, m12 and so on. They are
                // placed by those names into the array.
                float m11 = BitConverter.ToSingle(binaryMessage, index);
                float m21 = BitConverter.ToSingle(binaryMessage, index + 4);
                float m31 = BitConverter.ToSingle(binaryMessage, index + 8);
                float m12 = BitConverter.ToSingle(binaryMessage, index + 12);
                float m22 = BitConverter.ToSingle(binaryMessage, index + 16);
                float m32 = BitConverter.ToSingle(binaryMessage, index + 20);
                float m13 = BitConverter.ToSingle(binaryMessage, index + 24);
                float m23 = BitConverter.ToSingle(binaryMessage, index + 28);
                float m33 = BitConverter.ToSingle(binaryMessage, index + 32);

                // Rows are filled from the names. The first row therefore takes the floats at
                // offsets 0, 12 and 24, and the first column takes those at 0, 4 and 8. The floats
                // widen to double in the array initializer.
                cd.Dcm = new Dcm(new double[,]
                {
                    {m11, m12, m13},
                    {m21, m22, m23},
                    {m31, m32, m33}
                });
                index += 36;
                
            }
            if ((options & BinaryOutputConfig.AttitudeGroupOptions.MagNed) == BinaryOutputConfig.AttitudeGroupOptions.MagNed)
            {
                cd.MagneticNed = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.AttitudeGroupOptions.AccelNed) == BinaryOutputConfig.AttitudeGroupOptions.AccelNed)
            {
                cd.AccelerationNed = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.AttitudeGroupOptions.LinearAccelBody) == BinaryOutputConfig.AttitudeGroupOptions.LinearAccelBody)
            {
                cd.LinearAccelerationBody = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.AttitudeGroupOptions.LinearAccelNed) == BinaryOutputConfig.AttitudeGroupOptions.LinearAccelNed)
            {
                cd.LinearAccelerationNed = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.AttitudeGroupOptions.YprU) ==BinaryOutputConfig.AttitudeGroupOptions.YprU)
            {
                cd.YawPitchRollUncertainty = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.AttitudeGroupOptions.YprRate) ==BinaryOutputConfig.AttitudeGroupOptions.YprRate)
            {
                // Each axis is converted with MConv.DegsToRads before storing, unlike
                // YawPitchRollUncertainty above, which is kept as read.
                cd.YawPitchRollRate = new Vector3(
                    MConv.DegsToRads(BitConverter.ToSingle(binaryMessage, index)),
                    MConv.DegsToRads(BitConverter.ToSingle(binaryMessage, index + 4)),
                    MConv.DegsToRads(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            // StateAhrs and CovAhrs are passed over by byte count alone, 28 and 24 bytes. Nothing
            // is stored, but the returned offset covers them.
            if ((options & BinaryOutputConfig.AttitudeGroupOptions.StateAhrs) ==BinaryOutputConfig.AttitudeGroupOptions.StateAhrs)
            {
                // skip over StateAhrs
                index += 28;
            }
            if ((options & BinaryOutputConfig.AttitudeGroupOptions.CovAhrs) ==BinaryOutputConfig.AttitudeGroupOptions.CovAhrs)
            {
                // skip over CovAhrs
                index += 24;
            }
            return index;
        }
                
        /// <summary>
        /// Follows the same offset contract. As the last group parsed, its values replace any
        /// Common values for estimated position and NED velocity.
        /// </summary>
        private static int ParseInsGroup(ref CompositeData cd, BinaryOutputConfig.InsGroupOptions options, int payloadStartIndex, byte[] binaryMessage)
        {
            int index = payloadStartIndex;

            if ((options & BinaryOutputConfig.InsGroupOptions.InsStatus) == BinaryOutputConfig.InsGroupOptions.InsStatus)
            {
                // Goes through InsStatus.Parse no matter what isVn100 is, since that flag is not
                // passed to this parser.
                cd.InsStatus = InsStatus.Parse(BitConverter.ToUInt16(binaryMessage, index));
                index += 2;
            }
            if ((options & BinaryOutputConfig.InsGroupOptions.PosLla) == BinaryOutputConfig.InsGroupOptions.PosLla)
            {
                // Three doubles, 24 bytes, the same layout as the Common Position block.
                cd.EstimatedPositionLla = new Vector3(
                    BitConverter.ToDouble(binaryMessage, index),
                    BitConverter.ToDouble(binaryMessage, index + 8),
                    BitConverter.ToDouble(binaryMessage, index + 16));
                index += 24;
            }
            if ((options & BinaryOutputConfig.InsGroupOptions.PosEcef) == BinaryOutputConfig.InsGroupOptions.PosEcef)
            {
                cd.EstimatedPositionEcef = new Vector3(
                    BitConverter.ToDouble(binaryMessage, index),
                    BitConverter.ToDouble(binaryMessage, index + 8),
                    BitConverter.ToDouble(binaryMessage, index + 16));
                index += 24;
            }
            if ((options & BinaryOutputConfig.InsGroupOptions.VelBody) == BinaryOutputConfig.InsGroupOptions.VelBody)
            {
                cd.EstimatedVelocityBody = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.InsGroupOptions.VelNed) == BinaryOutputConfig.InsGroupOptions.VelNed)
            {
                cd.EstimatedVelocityNed = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.InsGroupOptions.VelEcef) == BinaryOutputConfig.InsGroupOptions.VelEcef)
            {
                cd.EstimatedVelocityEcef = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.InsGroupOptions.MagEcef) == BinaryOutputConfig.InsGroupOptions.MagEcef)
            {
                cd.MagneticEcef = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));
                index += 12;
            }
            if ((options & BinaryOutputConfig.InsGroupOptions.AccelEcef) == BinaryOutputConfig.InsGroupOptions.AccelEcef) 
            {
                cd.AccelerationEcef = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8)));               
                index += 12;                   
            }            
            if ((options & BinaryOutputConfig.InsGroupOptions.LinearAccelEcef) ==BinaryOutputConfig.InsGroupOptions.LinearAccelEcef)
            {
                cd.LinearAccelerationEcef = new Vector3(
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 4)),
                    Convert.ToDouble(BitConverter.ToSingle(binaryMessage, index + 8))); 
                index += 12;
            }
            if ((options & BinaryOutputConfig.InsGroupOptions.PosU) == BinaryOutputConfig.InsGroupOptions.PosU)
            {
                // The position and velocity uncertainties are one float each, 4 bytes.
                cd.EstimatedPositionUncertainty = BitConverter.ToSingle(binaryMessage, index);
                index += 4;
            }
            if ((options & BinaryOutputConfig.InsGroupOptions.VelU) == BinaryOutputConfig.InsGroupOptions.VelU)
            {
                cd.EstimatedVelocityUncertainty = BitConverter.ToSingle(binaryMessage, index);
                index += 4;
            }
            // StateIns and CovIns are passed over by byte count, 68 and 64 bytes, and the returned
            // offset includes them.
            if ((options & BinaryOutputConfig.InsGroupOptions.StateIns) == BinaryOutputConfig.InsGroupOptions.StateIns)
            {
                // skip over ASCII only StateIns
                index += 68;
            }
            if ((options & BinaryOutputConfig.InsGroupOptions.CovIns) == BinaryOutputConfig.InsGroupOptions.CovIns)
            {
                // skip over ASCII only CovIns
                index += 64;
            }
            return index;
        }

        #endregion static methods

        #region equality members
        /// <summary>
        /// The underlying values run 0 to 3 in declaration order, matching the raw fix byte cast in
        /// ParseGpsGroup.
        /// </summary>
        public enum GpsFixType
        {
            NoFix,
            TimeOnly,
            TwoD,
            ThreeD
        }

        /// <summary>
        /// One bit per axis of three sensors, bits 0 to 8. For example, a raw word of 0x41 (bits 0
        /// and 6) reads as MagX | GyroX.
        /// </summary>
        [Flags]
        public enum SensorSaturation
        {
            None = 0,
            MagX = 1 << 0,
            MagY = 1 << 1,
            MagZ = 1 << 2,
            AccX = 1 << 3,
            AccY = 1 << 4,
            AccZ = 1 << 5,
            GyroX = 1 << 6,
            GyroY = 1 << 7,
            GyroZ = 1 << 8
        }
        
        /// <summary>
        /// Compares only the attitude, acceleration, magnetic, angular-rate, DCM and raw-voltage
        /// members. All other fields, including the timestamp and status values, do not affect
        /// equality. A member that is null on both sides counts as equal, and a null argument
        /// gives false.
        /// </summary>
        public bool Equals(CompositeData other)
        {
            if (other == null)
                return false;
            // The same two checks repeat for each compared member. If the member is null here but
            // set on the other side, the result is false. If it is set here, the comparison defers
            // to the member type's own Equals with the other side's value, which may be null.
            if (this.YawPitchRoll == null && other.YawPitchRoll != null)
                return false;
            if (this.YawPitchRoll != null && !this.YawPitchRoll.Equals(other.YawPitchRoll))
                return false;            
            if (this.Quaternion == null && other.Quaternion != null)
                return false;
            if (this.Quaternion != null && !this.Quaternion.Equals(other.Quaternion))
                return false;            
            if (this.Acceleration == null && other.Acceleration != null)
                return false;
            if(this.Acceleration != null && !this.Acceleration.Equals(other.Acceleration))
                return false;
            if (this.Magnetic == null && other.Magnetic != null)
                return false;
            if (this.Magnetic != null && !this.Magnetic.Equals(other.Magnetic))
                return false;
            if (this.AngularRate == null && other.AngularRate != null)
                return false;
            if (this.AngularRate != null && !this.AngularRate.Equals(other.AngularRate))
                return false;
            if (this.Dcm == null && other.Dcm != null)
                return false;
            if (this.Dcm != null && !this.Dcm.Equals(other.Dcm))
                return false;

            // The raw-voltage vectors take part in equality even though no other raw value does.
            if (this.AccelerometerRawVoltage == null && other.AccelerometerRawVoltage != null)
                return false;
            if (this.AccelerometerRawVoltage != null && !this.AccelerometerRawVoltage.Equals(other.AccelerometerRawVoltage))
                return false;
            if (this.MagnetometerRawVoltage == null && other.MagnetometerRawVoltage != null)
                return false;
            if (this.MagnetometerRawVoltage != null && !this.MagnetometerRawVoltage.Equals(other.MagnetometerRawVoltage))
                return false;
            if (this.GyroRawVoltage == null && other.GyroRawVoltage != null)
                return false;
            if (this.GyroRawVoltage != null && !this.GyroRawVoltage.Equals(other.GyroRawVoltage))
                return false;
            
            // Reached only when every compared member matched, so objects that differ only in
            // timestamps, status or position still count as equal.
            return true;
        }


        /// <summary>
        /// A null argument goes to object.Equals, which returns false because this instance exists.
        /// Any non-CompositeData argument throws InvalidCastException instead of returning false,
        /// so a collection that compares mixed types can throw here.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj == null)
                return base.Equals(obj);

            if (!(obj is CompositeData))
                throw new InvalidCastException("The 'obj' argument is not a CompositeData object.");
            else
                return Equals(obj as CompositeData);            
        }

        /// <summary>
        /// Lists only the non-null members among the attitude forms, acceleration, magnetic,
        /// angular rate and AsyncCount, each followed by a space. With none set, the result is an
        /// empty string. If only Acceleration is set, the result is "Acceleration: " plus the
        /// vector's own text and a trailing space.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (this.YawPitchRoll != null)
            {
                sb.Append("YawPitchRoll: " + this.YawPitchRoll + " ");
            }
            if (this.Quaternion != null)
            {
                sb.Append("Quaternion: " + this.Quaternion + " ");
            }
            if (this.Dcm != null)
            {
                sb.Append("Direction Cosine Matrix: " + this.Dcm + " ");
            }
            if (this.Acceleration != null)
            {
                sb.Append("Acceleration: " + this.Acceleration + " ");
            }
            if (this.Magnetic != null)
            {
                sb.Append("Magnetic: " + this.Magnetic + " ");
            }
            if (this.AngularRate != null)
            {
                sb.Append("Angular Rates: " + this.AngularRate + " ");
            }
            if (this.AsyncCount != null)
            {
                // AsyncCount is printed under the label "Sync Counter".
                sb.Append("Sync Counter: " + this.AsyncCount + " ");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Combines members by multiplying by 397 and XOR-ing, with unchecked arithmetic so that
        /// overflow wraps. Null members contribute 0. Only the members that Equals compares are
        /// used.
        /// </summary>
        public override int GetHashCode()
        {
            // With all nine members null, the result stays 0 through every step. A member added
            // here must also be compared in Equals, or two equal objects could get different
            // hashes.
            unchecked
            {
                int result = (this.YawPitchRoll != null ? this.YawPitchRoll.GetHashCode() : 0);
                result = (result * 397) ^ (this.Quaternion != null ? this.Quaternion.GetHashCode() : 0);
                result = (result * 397) ^ (this.Acceleration != null ? this.Acceleration.GetHashCode() : 0);
                result = (result * 397) ^ (this.Magnetic != null ? this.Magnetic.GetHashCode() : 0);
                result = (result * 397) ^ (this.AngularRate != null ? this.AngularRate.GetHashCode() : 0);
                result = (result * 397) ^ (this.Dcm != null ? this.Dcm.GetHashCode() : 0);

                result = (result * 397) ^ (this.AccelerometerRawVoltage != null ? this.AccelerometerRawVoltage.GetHashCode() : 0);
                result = (result * 397) ^ (this.MagnetometerRawVoltage != null ? this.MagnetometerRawVoltage.GetHashCode() : 0);
                result = (result * 397) ^ (this.GyroRawVoltage != null ? this.GyroRawVoltage.GetHashCode() : 0);

                return result;
            }
        }
        #endregion equality members;
    }
}
