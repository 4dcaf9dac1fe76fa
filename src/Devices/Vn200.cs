using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorteDex.Communication;
using TorteDex.Common;
using TorteDex.Maths;
using TorteDex.Maths.Kinematics;
using TorteDex.Maths.LinearAlgebra;
using System.Threading;

namespace TorteDex.Devices
{
    public class Vn200 : VnDevice
    {
        #region Convenience Methods (for testing only)

        private StringBuilder sb;

        /// <summary>
        /// Returns whatever text arrived in the five-second window, which is an empty string if
        /// nothing arrived; the sleeps make it unsuitable for a UI thread.
        /// </summary>
        public String ReadGpsMeas()
        {
            // Each call replaces the buffer, so text captured by an earlier call is discarded; the
            // handler appends to whichever buffer is current when data arrives.
            sb = new StringBuilder();
            // The VNCMD transaction is sent first so that the following plain-text "gps meas" and
            // "exit" lines go to a command prompt rather than being sent as framed register
            // commands.
            PerformTransaction("VNCMD", true, "VNCMD");

            // The half-second pause comes before the handler is attached, so bytes that arrive in
            // this window are not captured.
            Thread.Sleep(500);
            // The handler is attached only for the capture window and removed before "exit" is
            // sent, so the reply to "exit" is never part of the result.
            _ss.DataReceived += SsOnDataReceived;
            _ss.Send(_encoding.GetBytes("gps meas\r\n"), DateTimePrecise.Now);
            // Capture length is fixed at five seconds; the method blocks the calling thread for
            // about 5.5 seconds in total, however much or little data arrives.
            Thread.Sleep(5000);
            _ss.DataReceived -= SsOnDataReceived;
            _ss.Send(_encoding.GetBytes("exit\r\n"), DateTimePrecise.Now);

            return sb.ToString();
        }

        private void SsOnDataReceived(object sender, StreamDataEventArgs e)
        {
            // Each chunk is decoded on its own, so a multi-byte UTF-8 character split across two
            // chunks is decoded as two broken pieces.
            sb.Append(Encoding.UTF8.GetString(e.Data));
        }

        #endregion

        #region Factory Defaults

        #region Factory Defaults That Match VnSensor

        public override AsyncOutputType FactoryDefaultAsyncOutputType
        {
            get { return AsyncOutputType.InsLla; }
        }

        public override HeadingMode FactoryDefaultVpeHeadingMode
        {
            get
            {
                // Firmware below 1.0 defaults to Indoor heading mode; 1.0 and later default to
                // Relative.
                return FirmwareVersion < new Version("1.0") ? HeadingMode.Indoor : HeadingMode.Relative;
            }
        }

        public override Vector3 FactoryDefaultVpeMagnetometerBaseTuning
        {
            get
            {
                // As with the other firmware-dependent defaults here, the split is at 1.0: below
                // it the tuning is 5 on each axis, from 1.0 on it is 4.
                return FirmwareVersion < new Version("1.0") ? new Vector3(5, 5, 5) : new Vector3(4, 4, 4);
            }
        }


        /// <summary>
        /// Default HSI Mode value stored on the sensor.
        /// </summary>
        public override HsiMode FactoryDefaultHsiMode
        {
            get { return HsiMode.Off; }
        }


        /// <summary>
        /// Default HSI Output value stored on the sensor.
        /// </summary>
        public override HsiOutput FactoryDefaultHsiOutput
        {
            get { return HsiOutput.NoOnboard; }
        }

        /// <summary>
        /// Default Hsi Convergence Rate value stored on the sensor.
        /// </summary>
        public override byte FactoryDefaultHsiConvergeRate
        {
            // The convergence rate is 1 below firmware 1.0 and 5 from 1.0 on; the casts keep the
            // conditional typed as byte.
            get { return FirmwareVersion < new Version("1.0") ? (byte)1 : (byte)5; }
        }

        /// <summary>
        /// Default value for Use Mag Model as stored on the sensor.
        /// </summary>
        public override bool FactoryDefaultUseMagModel
        {
            get { return true; }
        }

        /// <summary>
        /// Default value for Use Gravity Model as stored on the sensor.
        /// </summary>
        public override bool FactoryDefaultUseGravityModel
        {
            get { return true; }
        }

        /// <summary>
        /// Default value for Recalculation Theshold sent to the sensor.
        /// </summary>
        public override uint FactoryDefaultRecalcThreshold
        {
            get { return 1000; }
        }

        /// <summary>
        /// Default value for Reference Year sent to the sensor.
        /// </summary>
        public override float FactoryDefaultYear
        {
            get { return 0F; }
        }

        /// <summary>
        /// Default value for Location (Latitude, Longitude, Altitude) sent to the sensor.
        /// </summary>
        public override Vector3 FactoryDefaultLatitudeLongitudeAltitude
        {
            get { return Vector3.Zero; }
        }

        /// <summary>
        /// Default value for Reference Vector (Magnetic field) sent to the sensor.
        /// </summary>
        public override Vector3 FactoryDefaultMagneticReferenceVector
        {
            get { return new Vector3(1, 0, 1.8); }
        }

        public override float FactoryDefaultMagnetometerDisturbanceWindow
        {
            get
            {
                // The disturbance window is 8.0 below firmware 1.0 and 2.0 from 1.0 on.
                return FirmwareVersion < new Version("1.0") ? 8.0F : 2.0F;
            }
        }

        public override float FactoryDefaultMagnetometerMaxAdaptRate
        {
            get { return 0.4F; }
        }

        public override Vector3 FactoryDefaultMagnetometerMaxFiltering
        {
            // The single-argument constructor is used here, as it is for the other uniform
            // defaults, to give the same value, 6.0, on all three axes.
            get { return new Vector3(6.0); }
        }

        public override float FactoryDefaultMagnetometerMaxTuning
        {
            get { return 1000.0F; }
        }

        public override Vector3 FactoryDefaultMagnetometerMinFiltering
        {
            get { return Vector3.Zero; }
        }
        
        /// <summary>
        /// Default value for Minimum Accelerometer Adaptive Filtering as stored on the sensor.
        /// </summary>
        public override Vector3 FactoryDefaultAccelerometerMinFiltering
        {
            get { return Vector3.Zero;  }
        }


        /// <summary>
        /// Default value for Maximum Accelerometer Adaptive Filtering as stored on the sensor.
        /// </summary>
        public override Vector3 FactoryDefaultAccelerometerMaxFiltering
        {
            get { return new Vector3(6.0); }
        }

        /// <summary>
        /// Default value for Accelerometer Maximum Adaptive Rate as stored on the sensor.
        /// </summary>
        public override float FactoryDefaultAccelerometerMaxAdaptRate
        {
            get { return 0.4F; }
        }

        /// <summary>
        /// Default value for Accelerometer Disturbance Window as stored on the sensor.
        /// </summary>
        public override float FactoryDefaultAccelerometerDisturbanceWindow
        {
            get { return 5.0F;  }
        }
        
        /// <summary>
        /// Default value for Accelerometer Maximum Tuning as stored on the sensor.
        /// </summary>
        public override float FactoryDefaultAccelerometerMaxTuning
        {
            get { return 1000.0F; }
        }

        public override Vector3 FactoryDefaultGyroAngularWalk
        {
            get
            {
                return FirmwareVersion < new Version("1.0") ? new Vector3(7) : new Vector3(8);
            }
        }

        public override Vector3 FactoryDefaultGyroBaseTuning
        {
            get
            {
                return FirmwareVersion < new Version("1.0") ? new Vector3(3) : new Vector3(4);
            }
        }

        public override Vector3 FactoryDefaultGyroAdaptiveTuning
        {
            get { return Vector3.Zero; }
        }

        public override float FactoryDefaultVarianceAngularWalk
        {
            get
            {
                // The angular walk variance drops three orders of magnitude at firmware 1.0, from
                // 1e-10 to 1e-7.
                return FirmwareVersion < new Version("1.0") ? 1e-10F : 1e-7F;
            }
        }

        public override Vector3 FactoryDefaultAngularRateVariance
        {
            get
            {
                // This override depends on firmware version; the static
                // GetFactoryDefaultAngularRateVariance below always returns 1e-6 and so matches
                // only the below-1.0 branch.
                return FirmwareVersion < new Version("1.0") ? new Vector3(1e-6) : new Vector3(1e-7);
            }
        }

        public override Vector3 FactoryDefaultMagneticVariance
        {
            get { return FirmwareVersion < new Version("1.0") ? new Vector3(1e-2) : new Vector3(1e-3); }
        }

        public override Vector3 FactoryDefaultAccelerationVariance
        {
            get { return FirmwareVersion < new Version("1.0") ? new Vector3(1e-2) : new Vector3(1e-3); }
        }

        /// <summary>
        /// Default value for Magnetometer Feedback Gain sent to the sensor.
        /// </summary>
        public override float FactoryDefaultMagGain
        {
            get { return 0.00f; }
        }

        /// <summary>
        /// Default value for Accelerometer Feedback Gain sent to the sensor.
        /// </summary>
        public override float FactoryDefaultAccGain
        {
            get { return 0.00f; }
        }

        /// <summary>
        /// Default value for Magnetometer Memory sent to the sensor.
        /// </summary>
        public override float FactoryDefaultMagMemory
        {
            get { return 0.99f; }
        }

        /// <summary>
        /// Default value for Accelerometer Memory sent to the sensor.
        /// </summary>
        public override float FactoryDefaultAccMemory
        {
            // Unlike the magnetometer memory, which is 0.99 on all firmware, the accelerometer
            // memory is 0.9 below firmware 1.0.
            get { return FirmwareVersion < new Version("1.0") ? 0.9f : 0.99f; }
        }

        /// <summary>
        /// Default value for Maximum Rate Error sent to the sensor.
        /// </summary>
        public override float FactoryDefaultMaxRateError
        {
            get { return 0.50f; }
        }

        /// <summary>
        /// Default value for the Unit's Magnetometer Reference selection.
        /// </summary>
        public override MagneticMode FactoryDefaultMagMode
        {
            get { return MagneticMode.TwoD; }
        }

        /// <summary>
        /// Default value for the Unit's Magnetometer External Sensor Selection
        /// </summary>
        public override ExternalSensorMode FactoryDefaultExtMagMode
        {
            get { return ExternalSensorMode.Internal; }
        }


        /// <summary>
        /// Default value for the Unit's Accelerometer External Sensor Selection
        /// </summary>
        public override ExternalSensorMode FactoryDefaultExtAccMode
        {
            get { return ExternalSensorMode.Internal; }
        }


        /// <summary>
        /// Default value for the Unit's Gryoscope External Sensor Selection
        /// </summary>
        public override ExternalSensorMode FactoryDefaultExtGyroMode
        {
            get { return ExternalSensorMode.Internal; }
        }

        /// <summary>
        /// Default value for the Unit's magnetometer, accelerometer and gyro acting as a limiting factor on maximum speed
        /// </summary>
        public override Vector3 FactoryDefaultGyroLimit
        {
            get { return new Vector3(40); }
        }

        /// <summary>
        /// Default value for the Unit's gyro bias estimate. This is the initial bias estimate of the gyroscopes that is used when reqesting the Startup Filter Bias.
        /// </summary>
        public override Vector3 FactoryDefaultGyroBiasEstimate
        {
            get { return Vector3.Zero; }
        }

        #endregion

        #region Factory Defaults That Do Not Match VnSensor

        /// <summary>
        /// Default value for GPS antenna A Position Offset as stored on the sensor.
        /// NOTE: This default value was obtained by applying the Reset command to the VN-200
        ///       while running firmware version 1.0.0.0.
        /// </summary>
        public static Vector3 FactoryDefaultGpsAntennaOffset
        {
            get { return Vector3.Zero; }
        }

        /// <summary>
        /// Default value for SyncOut Mode as stored on the sensor.
        /// </summary>
        public static SyncOutMode FactoryDefaultSyncOutMode
        {
            get { return SyncOutMode.GpsPps; }
        }

        /// <summary>
        /// Default value for SyncOut Polarity as stored on the sensor.
        /// NOTE: This default value was obtained with firmware version 1.0.0.0
        /// </summary>
        public static SyncOutPolarity FactoryDefaultSyncOutPolarity
        {
            get { return SyncOutPolarity.PositivePulse; }
        }

        /// <summary>
        /// Default value for SyncOut Pulse Width (in nanoseconds) as stored on the sensor.
        /// </summary>
        public static uint FactoryDefaultSyncOutPulseWidth
        {
            // The value is in nanoseconds, so 100000000 ns is a pulse width of 100 ms.
            get { return 100000000; }
        }

        /// <summary>
        /// Default value for Gyroscope Bias (estimated) sent to the sensor.
        /// </summary>
        public static Vector3 FactoryDefaultGyroBias
        {
            get { return Vector3.Zero; }
        }


        /// <summary>
        /// Default value for Accelerometer Bias (estimated) sent to the sensor.
        /// </summary>
        public static Vector3 FactoryDefaultAccelBias
        {
            get { return Vector3.Zero; }
        }

        /// <summary>
        /// Default value for Barometric Pressure Offset (Altitude Drift) as stored on the sensor.
        ///</summary>
        public static float FactoryDefaultPressureBias
        {
            get { return 0.0F;  }
        }

        /// <summary>
        /// Default value for GPS mode
        /// </summary>
        public static GpsMode FactoryDefaultMode
        {
            get
            {
                return GpsMode.OnBoardGps;
            }
        }

        /// <summary>
        /// Default value for GPS scenario as stored on the sensor.
        /// </summary>
        public static byte FactoryDefaultScenario
        {
            // Scenario is returned as a raw byte with no enum, so its meaning is set by the
            // sensor's register definition rather than by this code.
            get { return 2;  }
        }

        /// <summary>
        /// Value stored on the user for the ahrsAiding (CMDADP)
        /// </summary>
        public static byte FactoryDefaultAhrsAiding
        {
            get { return 1; }
        }

        public static NmeaGpsPackets FactoryDefaultNmeaSerial1
        {
            get { return NmeaGpsPackets.None;  }
        }

        public static NmeaGpsPackets FactoryDefaultNmeaSerial2
        {
            get { return NmeaGpsPackets.None; }
        }

        public static byte FactoryDefaultNmeaRate
        {
            get { return 0; }
        }

        public static byte FactoryDefaultGpsDelay
        {
            // The GPS delay is returned as a raw byte, 4, with no unit given in this code.
            get { return 4; }
        }

        #endregion

        #endregion

        #region Supported Features

        public override bool SupportsReferenceFrameRotation
        {
            get { return true; }
        }

        public override bool SupportsAsyncPause
        {
            get { return FirmwareVersion >= new Version("1.0"); }
        }

        public override bool SupportsMagnetometerCompensation
        {
            get { return FirmwareVersion >= new Version("0.1.7"); }
        }

        public override bool SupportsAccelerationCompensation
        {
            get { return FirmwareVersion >= new Version("1.0"); }
        }

        public override bool SupportsGyroCompensation
        {
            get { return FirmwareVersion >= new Version("1.0"); }
        }

        public override bool SupportsImuFilteringConfiguration
        {
            get { return FirmwareVersion >= new Version("1.0"); }
        }

        public override bool SupportsDeltaThetaAndDeltaVelocityConfiguration
        {
            get { return FirmwareVersion >= new Version("1.0"); }
        }

        /// <summary>
        /// This is the exact complement of SupportsGpsConfiguration, so any firmware version
        /// selects exactly one of the two GPS configuration APIs below.
        /// </summary>
        public override bool SupportsOldStyleGpsConfiguration
        {
            get { return FirmwareVersion < new Version("1.0"); }
        }

        public override bool SupportsGpsConfiguration
        {
            get { return FirmwareVersion >= new Version("1.0"); }
        }

        public override bool SupportsMagnetometerCalibrationControl
        {
            get { return FirmwareVersion >= new Version("1.0"); }
        }

        public override bool SupportsStartupFilterBiasEstimate
        {
            get { return FirmwareVersion >= new Version("0.2"); }
        }

        public override bool SupportsGpsAntennaOffset
        {
            get { return true; }
        }

        public override bool SupportsVpeBasicControl
        {
            get { return FirmwareVersion >= new Version("1.0"); }
        }

        public override bool SupportsVpeMagnetometerBasicTuning
        {
            get { return FirmwareVersion >= new Version("1.0"); }
        }

        public override bool SupportsVpeAccelerometerBasicTuning
        {
            get { return FirmwareVersion >= new Version("1.0"); }
        }

        public override bool SupportsInsBasicConfiguration
        {
            get { return FirmwareVersion >= new Version("1.0"); }
        }

        public override bool SupportsVelocityCompensationControl
        {
            get { return false; }
        }

        public override bool SupportsMagneticAndGravityReferenceVectors
        {
            get { return FirmwareVersion >= new Version("1.0"); }
        }

        public override bool SupportsReferenceVectorConfiguration
        {
            get { return FirmwareVersion >= new Version("1.0"); }
        }

        public override bool SupportsUserTag
        {
            get { return true; }
        }

        public override bool SupportsCommunicationProtocolControl
        {
            get { return true; }
        }

        public override bool SupportsSynchronizationControl
        {
            get { return FirmwareVersion >= new Version("0.1.7"); }
        }

        public override bool SupportsBinaryConfiguration
        {
            get { return FirmwareVersion >= new Version("1.0"); }
        }

        public override bool SupportsGpsCompassBaselineConfiguration
        {
            get { return false; }
        }

        public override bool SupportsBinaryOutputOnSerial1AndSerial2
        {
            get { return FirmwareVersion > new Version("1.0.0.0"); }
        }

        public override bool SupportsGaussUnitsForMagneticMeasurements
        {
            get { return FirmwareVersion >= new Version("1.0"); }
        }

        public override bool SupportsImuRateConfiguration
        {
            get { return FirmwareVersion >= new Version("1.0"); }
        }

        public override bool SupportsVpeMagnetometerAdvancedTuning
        {
            get { return FirmwareVersion >= new Version("0.1.7"); }
        }

        public override bool SupportsVpeAccelerometerAdvancedTuning
        {
            get { return FirmwareVersion >= new Version("1.0"); }
        }

        public override bool SupportsVpeGyroBasicTuning
        {
            get { return FirmwareVersion >= new Version("0.1.7"); }
        }

        public override bool SupportsFilterMeasurementsVarianceParameters
        {
            get { return FirmwareVersion >= new Version("0.1"); }
        }

        public override bool SupportsFilterActiveTuningParameters
        {
            get { return FirmwareVersion >= new Version("0.1.7"); }
        }

        public override bool SupportsAccelerationGain
        {
            get { return false; }
        }

        public override bool SupportsIndoorHeadingModeControl
        {
            get { return FirmwareVersion >= new Version("0.1.7"); }
        }

        public override bool SupportsFilterBasicControl
        {
            get { return FirmwareVersion >= new Version("0.1.7"); }
        }

        public override bool SupportsFilterStartupGyroBias
        {
            get { return FirmwareVersion >= new Version("0.1.7"); }
        }

        public override IEnumerable<AsyncOutputType> SupportedAsyncOutputTypes
        {
            get
            {
                // Firmware below 1.0 offers only IMU, GPS and INS outputs plus InsDebug; the
                // attitude-only types such as Ypr and Quat appear only from 1.0 on.
                if (FirmwareVersion < new Version("1.0"))
                {
                    return new List<AsyncOutputType>
                    {
                        AsyncOutputType.Off,
                        AsyncOutputType.ImuMeasurements,
                        AsyncOutputType.GpsLla,
                        AsyncOutputType.GpsEcef,
                        AsyncOutputType.InsLla,
                        AsyncOutputType.InsLla2,
                        AsyncOutputType.InsStateImuGpsMeasurements,
                        AsyncOutputType.InsDebug
                    }.ToArray();
                }

                return new List<AsyncOutputType>
                {
                    AsyncOutputType.Off,
                    AsyncOutputType.Ypr,
                    AsyncOutputType.Quat,
                    AsyncOutputType.QuatMagAccelAngular,
                    AsyncOutputType.Mag,
                    AsyncOutputType.Accel,
                    AsyncOutputType.Angular,
                    AsyncOutputType.MagAccelAngular,
                    AsyncOutputType.YprMagAccelAngular,
                    AsyncOutputType.YprBodyTrueAccelerationAndAngularRates,
                    AsyncOutputType.YprInertialTrueAccelerationAndAngularRates,
                    AsyncOutputType.ImuMeasurements,
                    AsyncOutputType.GpsLla,
                    AsyncOutputType.GpsEcef,
                    AsyncOutputType.InsLla,
                    AsyncOutputType.InsEcef,
                    AsyncOutputType.InsLla2,
                    AsyncOutputType.InsEcef2,
                    AsyncOutputType.DeltaThetaAndDeltaVelocity
                }.ToArray();
            }
        }

        #endregion

        private readonly UTF8Encoding _encoding = new UTF8Encoding();

        #region Constructors

        public Vn200(string comPort, int baudrate) : base(comPort, baudrate)
        { }

        public Vn200(ISimpleStream ss) : base(ss)
        { }

        public Vn200(VnSerialPort vnSerialPort) : base(vnSerialPort)
        { }

        /// <summary>
        /// Creates a new Vn200 object using an existing VnDevice object.  This can be useful
        /// when you want to use a method only available in the Vn200 object on a pre-existing
        /// VnDevice object.
        /// </summary>
        /// <param name="vnDevice">The existing VnDevice object.</param>
        /// <returns>A new Vn200 object which wraps the existing VnDevice object.</returns>
        public static Vn200 Upconvert(VnDevice vnDevice)
        {
            // The serial port is taken from the existing device, so the passed-in VnDevice should
            // not be used for communication afterwards.
            return new Vn200(vnDevice.TransferOwnershipOfVnSerialPort());
        }
        #endregion

        //hackish, but both VN-300 and the VN-200 VPE have the same factory default value for angular rate variance.
        public new static Vector3 GetFactoryDefaultAngularRateVariance()
        {
            return new Vector3(1e-6, 1e-6, 1e-6);
        }

        public void SetFilterBias(bool waitForReply = true)
        {
            // The sensor answers with the command itself.
            PerformTransaction("VNSFB", waitForReply, "VNSFB");
        }

        #region GPS Configuration Methods
        /// <summary>
        /// Reads the in use GPS configuration from the sensor
        /// </summary>
        ///<param name="mode">Represents the current in use mode (OnBoard, ExternalHardwarePPS, ExternalSoftwarePPS)</param>
        ///<param name="nmeaSerial1">The NMEA Sentences to be output on Serial 1</param>
        ///<param name="nmeaSerial2">The NMEA Sentences to be output on Serial 2</param>
        ///<param name="nmeaRate">The NMEA output rate</param>
        [Obsolete("Please use method GetGpsConfiguration for sensors with firmware version 1.0 or greater.")]
        public void GetGpsConfiguration_PreFirmware1_0(out GpsMode_PreFirmware1_0 mode, out NmeaGpsPackets nmeaSerial1, out NmeaGpsPackets nmeaSerial2, out byte nmeaRate)
        {
            // Register 55 has a different field layout below firmware 1.0; this reader expects
            // four fields: mode, two NMEA masks and a rate.
            const string headerStr = "VNRRG,55";  //The Tortedex Virbation Response for Vn-200 GPS configuration
            string result = PerformTransaction(headerStr, true, headerStr);
            var res = VnAsciiPacket.SplitPacket(result);
            // The packet is split, and its first two tokens, the command header and the register
            // number, are removed so that the data fields come first.
            res.RemoveAt(0);
            res.RemoveAt(0); //Get rid of $VNRRG,55

            Queue<string> strQueue = new Queue<string>(res);
            // Convert.ToByte throws on a field that is not numeric or is out of range, and Dequeue
            // throws if the reply has fewer than four data fields.
            mode = (GpsMode_PreFirmware1_0)Convert.ToByte(strQueue.Dequeue());
            nmeaSerial1 = (NmeaGpsPackets)Convert.ToByte(strQueue.Dequeue());
            nmeaSerial2 = (NmeaGpsPackets)Convert.ToByte(strQueue.Dequeue());
            nmeaRate = Convert.ToByte(strQueue.Dequeue());
        }

        /// <summary>
        /// Gets the GPS configuration from a sensor with firmware version 1.0 or greater.
        /// </summary>
        /// <param name="mode">The GPS mode</param>
        /// <param name="ppsSource">The currently in use ppsSource</param>
        public void GetGpsConfiguration(out GpsMode mode, out GpsPpsSource ppsSource)
        {
            // The same register 55 is read as in the pre-1.0 method, but only the first two
            // fields, mode and PPS source, are parsed here.
            string result = PerformTransaction("VNRRG,55", true, "VNRRG,55");
            var strQueue = SplitPacketAndRemove(result);
            // The casts do not check their values, so a byte from the sensor outside the enum's
            // defined members still becomes a GpsMode or GpsPpsSource value.
            mode = (GpsMode)ExtractUInt8(strQueue);
            ppsSource = (GpsPpsSource)ExtractUInt8(strQueue);
        }

        /// <summary>
        /// Sets the GPS configuration for a sensor with firmware version less than 1.0.
        /// </summary>
        /// <param name="mode">The GPS mode</param>
        /// <param name="nmeaSerial1">The NMEA Sentences to be output on Serial 1</param>
        /// <param name="nmeaSerial2">The NMEA Sentences to be output on Serial 2</param>
        /// <param name="nmeaRate">The NMEA output rate</param>
        /// <param name="waitForReply">flag to get response from device.</param>
        [Obsolete("Please use method SetGpsConfiguration for sensors with firmware version 1.0 or greater.")]
        public void SetGpsConfiguration_PreFirmware1_0(GpsMode_PreFirmware1_0 mode, NmeaGpsPackets nmeaSerial1, NmeaGpsPackets nmeaSerial2, byte nmeaRate, bool waitForReply = true)
        {
            // Fields must be written in register order: mode, Serial 1 mask, Serial 2 mask, rate.
            // For example, OnBoard with Gga|Rmc on Serial 1 and a rate of 1 gives
            // "VNWRG,55,0,65,0,1".
            var str = string.Format("VNWRG,55,{0},{1},{2},{3}", (byte)mode, (byte)nmeaSerial1, (byte)nmeaSerial2, nmeaRate);
            // A null expected header means the reply is not matched against the sent command.
            PerformTransaction(str, waitForReply, null);
        }

        /// <summary>
        /// Sets the GPS configuration for a sensor with firmware version 1.0 or greater.
        /// </summary>
        /// <param name="mode">The GPS mode</param>
        /// <param name="ppsSource">The currently in use ppsSource</param>
        /// <param name="waitForReply">flag to get response from device.</param>
        public void SetGpsConfiguration(GpsMode mode, GpsPpsSource ppsSource, bool waitForReply = true)
        {
            //The Gps WG response will return a car return end of packet.  Therefore we need to
            //wait for a response since the responses are not filtered by address.
            var str = string.Format("VNWRG,55,{0},{1},5,0,0", (byte)mode, (byte)ppsSource);
            PerformTransaction(str, waitForReply, null);
        }

        #endregion

        #region GPS Solution Ecef / Ins Solution Ecef
        /// <summary>
        /// Gets the GPS Solution (ECEF) register from the sensor.
        /// Data from the response is put into a CompositeData object, where Null values indicated that there was no data returned from the sensor.
        /// </summary>
        /// <returns>CompositeData object containing the GPS solution in ECEF coordinates.</returns>
        public CompositeData GetGpsSolutionEcef()
        {
            string result = PerformTransaction("VNRRG,59", true, "VNRRG,59");
            var strQueue = new Queue<string>(VnAsciiPacket.SplitPacket(result));
            // These two Dequeue calls remove the same two leading tokens that SplitPacketAndRemove
            // removes in the other readers.
            strQueue.Dequeue();
            strQueue.Dequeue();  //pop off VNRRG & Register number

            // The object initializer runs in the order written, and each extractor consumes tokens
            // from the queue, so the fields must stay in register 59's order: time of week, week,
            // fix, satellite count, position, velocity, position accuracy, then the two
            // uncertainties.
            return new CompositeData
            {
                GpsTow = ParseAsVnDouble(strQueue.Dequeue()),
                GpsWeek = ParseAsVnUInt16(strQueue.Dequeue()),
                GpsFix = (CompositeData.GpsFixType)ParseAsVnUInt8(strQueue.Dequeue()),
                GpsNumSats = ParseAsVnUInt8(strQueue.Dequeue()),
                GpsPositionEcef = ExtractVector3Double(strQueue),
                GpsVelocityEcef = ExtractVector3Float(strQueue),
                GpsPositionAccuracyEcef = ExtractVector3Float(strQueue),
                GpsVelocityUncertainty = ExtractFloat(strQueue),
                GpsTimeUncertainty = ExtractFloat(strQueue)
            };
        }


        /// <summary>
        /// Gets the INS Solution (ECEF) register from the sensor.
        /// Data from the response is put into a CompositeData object, where Null values indicated that there was no data returned from the sensor.
        /// </summary>
        /// <returns>CompositeData object containing the INS solution in ECEF coordinates.</returns>
        public CompositeData GetInsSolutionEcef()
        {
            string result = PerformTransaction("VNRRG,64", true, "VNRRG,64");
            Queue<string> strQueue = SplitPacketAndRemove(result); //get the data

            return new CompositeData
            {
                GpsTow = ParseAsVnDouble(strQueue.Dequeue()),
                GpsWeek = ParseAsVnUInt16(strQueue.Dequeue()),
                InsStatus = InsStatus.Parse(ParseAsVnX2(strQueue.Dequeue())),
                YawPitchRoll = new YawPitchRoll(new[]
                {
                    MConv.DegsToRads(ParseAsVnFloat(strQueue.Dequeue())), 
                    MConv.DegsToRads(ParseAsVnFloat(strQueue.Dequeue())),
                    MConv.DegsToRads(ParseAsVnFloat(strQueue.Dequeue()))
                }),
                EstimatedPositionEcef = ExtractVector3Double(strQueue),
                EstimatedVelocityEcef = ExtractVector3Float(strQueue),
                EstimatedAttitudeUncertainty = ParseAsVnFloat(strQueue.Dequeue()),
                EstimatedPositionUncertainty = ParseAsVnFloat(strQueue.Dequeue()),
                EstimatedVelocityUncertainty = ParseAsVnFloat(strQueue.Dequeue())
            };
        }

        /// <summary>
        /// Perform a single acquisition and receive the register settings for the Inertial Navigation Result (LLA)
        /// </summary>
        public CompositeData GetInsStateLla()
        {
            string result = PerformTransaction("VNRRG,72", true, "VNRRG,72");
            Queue<string> strQueue = SplitPacketAndRemove(result); //get the data

            // Register 72 carries no time field, so the parsing starts directly with attitude, and
            // the values come in order: attitude, LLA position, NED velocity, acceleration,
            // angular rate.
            return new CompositeData
            {
                YawPitchRoll = ExtractYawPitchRoll(strQueue),
                EstimatedPositionLla = ExtractVector3Double(strQueue),
                EstimatedVelocityNed = ExtractVector3Float(strQueue),
                Acceleration = ExtractVector3Float(strQueue),
                AngularRate = ExtractVector3Float(strQueue)
            };
        }

        /// <summary>
        /// Perform a single acquisition and receive the register settings for the Inertial Navigation Result (ECEF). 
        /// </summary>
        public CompositeData GetInsStateEcef()
        {
            string result = PerformTransaction("VNRRG,73", true, "VNRRG,73");
            Queue<string> strQueue = SplitPacketAndRemove(result); //get the data

            // This is the same layout as register 72 but with ECEF position and velocity in place
            // of LLA and NED.
            return new CompositeData
            {
                YawPitchRoll = ExtractYawPitchRoll(strQueue),
                EstimatedPositionEcef = ExtractVector3Double(strQueue),
                EstimatedVelocityEcef = ExtractVector3Float(strQueue),
                Acceleration = ExtractVector3Float(strQueue),
                AngularRate = ExtractVector3Float(strQueue)
            };
        }
        #endregion


        #region Enums
        /// <summary>
        /// These are bit flags and can be combined; for example, Gga|Rmc is 0x41, or 65, and is
        /// sent as one byte in the pre-1.0 GPS configuration write.
        /// </summary>
        [Flags]
        public enum NmeaGpsPackets
        {
            None = 0x0000,
            Gga = 0x0001,
            Gll = 0x0002,
            Grs = 0x0004,
            Gsa = 0x0008,
            Gst = 0x0010,
            Gsv = 0x0020,
            Rmc = 0x0040,
            Vtg = 0x0080
        }

        private static readonly Version FirmwareVersion_0_1_8_0 = new Version(0, 1, 8, 0);

        [Obsolete("This should only be used with firmwares less than 1.0")]
        public enum GpsMode_PreFirmware1_0
        {
            OnBoard = 0,
            ExternalWithHardwarePps = 1,
            ExternalWithSoftwarePps = 2
        }

        public enum GpsMode
        {
            OnBoardGps = 0,
            ExternalGps = 1,
            ExternalVn200Gps = 2
        }


        public enum GpsPpsSource
        {
            GpsPpsPinRisingEdgeTrigger = 0,
            GpsPpsPinFallingEdgeTrigger = 1,
            SyncInPinRisingEdgeTrigger = 2,
            SyncInPinFallingEdgeTrigger = 3
        }
        #endregion
    }
}
