using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using TorteDex.Common;
using TorteDex.Communication;
using TorteDex.Maths;
using TorteDex.Maths.Kinematics;
using TorteDex.Maths.LinearAlgebra;

namespace TorteDex.Devices
{
    /// <summary>
    /// Contains methods for interacting with a TorteDex sensor.
    /// </summary>
    public class VnDevice : IDisposable
    {
        #region Constants.
        /// <summary>
        /// The maximum length of the user tag in characters.
        /// </summary>
        protected const int MaxTagLength = 20;
        /// <summary>
        /// The default response timeout, i.e., the timeout to receive an expected response to a command.
        /// </summary>
        private const int DefaultResponseTimeout = 1000;
        /// <summary>
        /// By default, any transaction initiated with the device using the TorteDex API will be retransmitted at a fixed
        /// interval if no response is received from the sensor.
        /// </summary>
        private const bool DefaultRetransmitsEnabled = true;
        /// <summary>
        /// The delay between each retransmission of a command to the TorteDex sensor if no response is received.
        /// We use a conservative time to allow for the slowest baudrate setting.
        /// </summary>
        private const int DefaultRetransmitDelay = 200;
        #endregion
        #region Variables
        /// <summary>
        /// The timeout period (in ms) to wait for expected command responses from the sensor.
        /// By default this is set to <see cref="DefaultResponseTimeout"/>, However, via this property,
        /// the value can be lowered if higher baudrates are being used, as much quicker response are
        /// possible. The value should never be lowered beyond 5ms, as this may cause invalid or unexpected
        /// responses which may break the functionality of the API.
        /// </summary>
        /// <remarks>
        /// Note that if <see cref="RetransmitsEnabled"/> is true, then we also must be sure that the timeout
        /// is also lower than the retransmission delay, <see cref="RetransmitDelay"/>. Otherwise, it is
        /// guarenteed that you will recieve timeout exceptions.
        /// </remarks>
        private int _responseTimeout = DefaultResponseTimeout;
        /// <summary>
        /// = true, will retransmit a command if a response is not received.
        /// = false, will throw a <see cref="TimeoutException"/> if a response is not received.
        /// Note, under any circumstance if an improperly formed response is received, an error event
        /// occurs or anything of that nature, a <see cref="VnCommandFailedException"/> is thrown.
        /// </summary>
        /// <remarks>
        /// By default, this is set to <see cref="DefaultRetransmitsEnabled"/>.
        /// It is recommended that this always stay true to make the class more robust, however,
        /// if is required to disable this feature, it is recommended that you enable it again when
        /// large transactions are expected, such as loading a config from a file or for cleanup
        /// purposed when the serial port interface is about to be discarded. In other words, the
        /// most recommended use is to disable it temporarily during timing sensitive or high speed
        /// code block execution.
        /// </remarks>
        private bool _retransmitsEnabled = DefaultRetransmitsEnabled;
        /// <summary>
        /// The delay between each retransmission of a single command.
        /// </summary>
        private int _retransmitDelay = DefaultRetransmitDelay;
        /// <summary>
        /// A synchronization object for use in thread-safe manner for <see cref="_currentAttitude"/> and
        /// <see cref="_currentMeasurements"/>.
        /// </summary>
        private readonly object _currentFieldLock = new object();
        /// <summary>
        /// The last computed attitude value.
        /// </summary>
        private Attitude _currentAttitude;
        /// <summary>
        /// The last measured quantities available.
        /// </summary>
        private CompositeData _currentMeasurements;
        /// <summary>
        /// Signalled by the temporary error handler during ChangeBaudrate and reset before each
        /// use. Being auto-reset, a successful WaitOne clears it again.
        /// </summary>
        private readonly AutoResetEvent _waitForErrorDuringChangeBaudRate = new AutoResetEvent(false);
        protected Version FirmwareVersion = new Version(0, 0, 0, 0);
        /// <summary>
        /// Supplies the checksum append and the packet check that each new command reader is given.
        /// </summary>
        private readonly VnAsciiPacket _vnAsciiPacket = new VnAsciiPacket();
        /// <summary>
        /// The stream used to communicate with the sensor.
        /// </summary>
        protected ISimpleStream _ss;
        /// <summary>
        /// The command reader/writer used to perform transactions with the sensor.
        /// </summary>
        protected CommandReaderWriter _cmdRw;
        /// <summary>
        /// The parser for binary output received from the sensor.
        /// </summary>
        private BinaryOutputStream _binStream;
        /// <summary>
        /// The serial port the sensor is connected on, when in serial port mode.
        /// </summary>
        protected VnSerialPort _vnSerialPort;
        /// <summary>
        /// Indicates whether this object has been disposed.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// The last acquired hardware revision of the sensor.
        /// </summary>
        protected int HardwareRevision;
        /// <summary>
        /// A cached copy of the sensor's serial number.
        /// </summary>
        protected string CachedSerialNumber;
        /// <summary>
        /// The culture used to format and parse numbers exchanged with the sensor.
        /// </summary>
        private static readonly CultureInfo UsaCulture = new CultureInfo("en-US");
        #endregion

        #region Properties
        /// <summary>
        /// Gets the supported serial port baudrates.
        /// </summary>
        public static int[] SupportedBaudrates
        {
            // A new array on every call, so a caller that sorts or edits the result cannot change
            // what IsBaudrateSupported and FindSensorWithUnknownBaudrate see.
            get { return new[] { 9600, 19200, 38400, 57600, 115200, 128000, 230400, 460800, 921600 }; }
        }

        /// <summary>
        /// Gets the supported asynchronous data output frequencies.
        /// </summary>
        public static int[] SupportedAsyncOutputDataFrequencies
        {
            // A new array on every call, like SupportedBaudrates.
            get { return new[] { 1, 2, 4, 5, 10, 20, 25, 40, 50, 100, 200 }; }
        }

        #region Factory setting properties
        /// <summary>
        /// The IMU rate setting in Hz that is used by default from the factory.
        /// </summary>
        public static ushort FactoryDefaultImuRate
        {
            get { return 800; }
        }

        /// <summary>
        /// The navigation divisor default that is used from the factory.
        /// </summary>
        public static ushort FactoryDefaultNavDivisor
        {
            // Under the IMU rate divided by the nav divisor rule, 800 Hz / 2 gives a 400 Hz output
            // rate.
            get { return 2; }
        }

        /// <summary>
        /// The INS Target Rate setting in Hz that is used by default from the factory.
        /// </summary>
        public static float FactoryDefaultFilterTargetRate
        {
            get { return 200; }
        }

        /// <summary>
        /// The INS Minimum Rate setting in Hz that is used by default from the factory.
        /// </summary>
        public static float FactoryDefaultFilterMinRate
        {
            get { return 100; }
        }

        /// <summary>
        /// The baudrate setting that is used by default on all TorteDex sensors from the factory.
        /// </summary>
        public virtual int FactoryDefaultBaudrate
        {
            // RestoreFactorySettings switches the host port to this value. An override must
            // therefore be a rate the host port accepts; 115200 is in SupportedBaudrates.
            get { return 115200; }
        }

        /// <summary>
        /// The async data output frequency setting that is used by default on all TorteDex sensors
        /// from the factory.
        /// </summary>
        public virtual int FactoryDefaultAsyncOutputDataFrequency
        {
            // 40 is one of SupportedAsyncOutputDataFrequencies, so it passes
            // EnsureAsyncDataOuputFrequencyIsValid.
            get { return 40; }
        }

        ///<summary>
        /// The default behavior mode for generating Yaw Pitch Roll solutions.
        /// </summary>
        public virtual HeadingMode FactoryDefaultVpeHeadingMode
        {
            // This and every other virtual FactoryDefault member below that throws must be
            // overridden by the device class. Reading one on a plain VnDevice throws
            // NotImplementedException.
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The reference vector for the magnetometer residual compensation.
        /// </summary>
        public virtual Vector3 FactoryDefaultVpeMagnetometerBaseTuning
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The default operation mode of the soft and hard iron calibration engine upon startup.
        /// </summary>
        public virtual HsiMode FactoryDefaultHsiMode
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The default type of output when the soft and hard iron calibration is running on the VN-100.
        /// </summary>
        public virtual HsiOutput FactoryDefaultHsiOutput
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The default convergence rate for the soft and hard iron calibration algorithm.
        /// </summary>
        public virtual byte FactoryDefaultHsiConvergeRate
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The default asynchronous output type / register that is used from the factory.
        /// </summary>
        public virtual AsyncOutputType FactoryDefaultAsyncOutputType
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The default magnetic model usage setting.
        /// </summary>
        public virtual bool FactoryDefaultUseMagModel
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The default gravity model usage setting.
        /// </summary>
        public virtual bool FactoryDefaultUseGravityModel
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The default recalculation threshold (in meters) used in updating the reference vectors.
        /// </summary>
        public virtual uint FactoryDefaultRecalcThreshold
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The default year used in updating the reference vectors.
        /// </summary>
        public virtual float FactoryDefaultYear
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The default position used in updating the reference vectors.
        /// </summary>
        public virtual Vector3 FactoryDefaultLatitudeLongitudeAltitude
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The default magnetic reference vector.
        /// </summary>
        public virtual Vector3 FactoryDefaultMagneticReferenceVector
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }
        /// <summary>
        /// The magnetometer/acclerometer disturbance window in seconds.
        /// </summary>
        public virtual float FactoryDefaultMagnetometerDisturbanceWindow
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The magnetometer minimum filtering value.
        /// </summary>
        public virtual Vector3 FactoryDefaultMagnetometerMinFiltering
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The magnetometer maximum filtering value.
        /// </summary>
        public virtual Vector3 FactoryDefaultMagnetometerMaxFiltering
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The magnetometer tuning maximum adaption rate value.
        /// </summary>
        public virtual float FactoryDefaultMagnetometerMaxAdaptRate
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The magnetometer tuning maximum tuning value.
        /// </summary>
        public virtual float FactoryDefaultMagnetometerMaxTuning
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The accelerometer min filtering value.
        /// </summary>
        public virtual Vector3 FactoryDefaultAccelerometerMinFiltering
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The accelerometer max filtering value.
        /// </summary>
        public virtual Vector3 FactoryDefaultAccelerometerMaxFiltering
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The accelerometer tuning maximum adaption rate value.
        /// </summary>
        public virtual float FactoryDefaultAccelerometerMaxAdaptRate
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The accelerometer disturbance window in seconds.
        /// </summary>
        public virtual float FactoryDefaultAccelerometerDisturbanceWindow
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The accelerometer tuning maximum tuning value.
        /// </summary>
        public virtual float FactoryDefaultAccelerometerMaxTuning
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The gyro angular random walk.
        /// </summary>
        public virtual Vector3 FactoryDefaultGyroAngularWalk
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The gyro base tuning.
        /// </summary>
        public virtual Vector3 FactoryDefaultGyroBaseTuning
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The gyro tuning adaptive filtering.
        /// </summary>
        public virtual Vector3 FactoryDefaultGyroAdaptiveTuning
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The variance in the angular random walk.
        /// </summary>
        public virtual float FactoryDefaultVarianceAngularWalk
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The angular rate variance.
        /// </summary>
        public virtual Vector3 FactoryDefaultAngularRateVariance
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The magnetic variance.
        /// </summary>
        public virtual Vector3 FactoryDefaultMagneticVariance
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The acceleration variance.
        /// </summary>
        public virtual Vector3 FactoryDefaultAccelerationVariance
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The magnetometer disturbance gain.
        /// </summary>
        public virtual float FactoryDefaultMagGain
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The accelerometer disturbance gain.
        /// </summary>
        public virtual float FactoryDefaultAccGain
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The magnetometer disturbance memory.
        /// </summary>
        public virtual float FactoryDefaultMagMemory
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The accelerometer disturbance memory
        /// </summary>
        public virtual float FactoryDefaultAccMemory
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The maximum rate error.
        /// </summary>
        public virtual float FactoryDefaultMaxRateError
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The 2D/3D magnetic magnetometer fusion algorithm mode.
        /// </summary>
        public virtual MagneticMode FactoryDefaultMagMode
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// Indicates the mode for using an external magnetometer in the VPE.
        /// </summary>
        public virtual ExternalSensorMode FactoryDefaultExtMagMode
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// Indicates the mode for using an external accelerometer in the VPE.
        /// </summary>
        public virtual ExternalSensorMode FactoryDefaultExtAccMode
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// Indicates the mode for using an external gyroscope in the VPE.
        /// </summary>
        public virtual ExternalSensorMode FactoryDefaultExtGyroMode
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The gyro limits.
        /// </summary>
        public virtual Vector3 FactoryDefaultGyroLimit
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The gyro bias estimate.
        /// </summary>
        public virtual Vector3 FactoryDefaultGyroBiasEstimate
        {
            get { throw new NotImplementedException("Needs to be overridden."); }
        }

        /// <summary>
        /// The factory default gravity vector for use in the indoor navigation mode..
        /// </summary>
        public static Vector3 FactoryDefaultGravityReferenceVector
        {
            // Only the Z component is nonzero, and it is negative.
            get { return new Vector3(0.0, 0.0, -9.79375); }
        }

        /// <summary>
        /// The factory default reference frame rotation.
        /// </summary>
        public static Dcm FactoryDefaultReferenceFrameRotation
        {
            // Identity matrix: no rotation. A new instance on every read, so callers may change it
            // freely.
            get { return new Dcm(1, 0, 0, 0, 1, 0, 0, 0, 1); }
        }

        /// <summary>
        /// Factory default for the accelerometer compensation matrix.
        /// </summary>
        public static Matrix FactoryDefaultAccelerometerCompensationMatrix
        {
            // Identity, a new matrix on every read. Together with the zero vector below it is the
            // factory default for accelerometer compensation.
            get { return Matrix.CreateIdentity(3); }
        }

        /// <summary>
        /// Factory default for the accelerometer compensation vector.
        /// </summary>
        public static Vector3 FactoryDefaultAccelerometerCompensationVector
        {
            get { return Vector3.Zero; }
        }

        /// <summary>
        /// Factory default for the gyro compensation matrix.
        /// </summary>
        public static Matrix FactoryDefaultGyroCompensationMatrix
        {
            // Identity and a zero vector, the same defaults as for the accelerometer.
            get { return Matrix.CreateIdentity(3); }
        }

        /// <summary>
        /// Factory default for the gyro compensation vector.
        /// </summary>
        public static Vector3 FactoryDefaultGyroCompensationVector
        {
            get { return Vector3.Zero; }
        }

        /// <summary>
        /// Factory Default for the VPE 'enabled' state.
        /// </summary>
        public static bool FactoryDefaultVpeEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// Factory Default for the filtering mode.
        /// </summary>
        public static FilteringMode FactoryDefaultVpeFilteringMode
        {
            get { return FilteringMode.Mode1; }
        }

        /// <summary>
        /// Factory Default for the tuning mode.
        /// </summary>
        public static TuningMode FactoryDefaultVpeTuningMode
        {
            get { return TuningMode.Mode1; }
        }

        /// <summary>
        /// Factory default for the magnetometer tuning parameters.
        /// </summary>
        public static Vector3 FactoryDefaultMagnetometerAdaptiveTuning
        {
            get { return new Vector3(5, 5, 5); }
        }

        /// <summary>
        /// Factory default for the magnetometer adaptive filtering.
        /// </summary>
        public static Vector3 FactoryDefaultMagnetometerAdaptiveFiltering
        {
            get { return new Vector3(5.5, 5.5, 5.5); }
        }

        /// <summary>
        /// Factory default for the accelerometer base tuning.
        /// </summary>
        public static Vector3 FactoryDefaultAccelerometerBaseTuning
        {
            get { return new Vector3(6, 6, 6); }
        }

        /// <summary>
        /// Factory default for the accelerometer adaptive tuning.
        /// </summary>
        public static Vector3 FactoryDefaultAccelerometerAdaptiveTuning
        {
            get { return new Vector3(3, 3, 3); }
        }

        /// <summary>
        /// Factory default for the accelerometer adaptive filtering.
        /// </summary>
        public static Vector3 FactoryDefaultAccelerometerAdaptiveFiltering
        {
            get { return new Vector3(5, 5, 5); }
        }

        /// <summary>
        /// Factory default for serial count mode.
        /// </summary>
        public static CountMode FactoryDefaultSerialCount
        {
            get { return CountMode.Off; }
        }

        /// <summary>
        /// Factory default for status mode.
        /// </summary>
        public static StatusMode FactoryDefaultSerialStatus
        {
            get { return StatusMode.Off; }
        }

        /// <summary>
        /// Factory default for serial count mode.
        /// </summary>
        public static CountMode FactoryDefaultSpiCount
        {
            get { return CountMode.Off; }
        }

        /// <summary>
        /// Factory default for status mode.
        /// </summary>
        public static StatusMode FactoryDefaultSpiStatus
        {
            get { return StatusMode.Off; }
        }

        /// <summary>
        /// Factory default for serial checksum mode.
        /// </summary>
        public static ChecksumMode FactoryDefaultSerialChecksum
        {
            get { return ChecksumMode.Crc8; }
        }

        /// <summary>
        /// Factory default for SPI checksum mode.
        /// </summary>
        public static ChecksumMode FactoryDefaultSpiChecksum
        {
            get { return ChecksumMode.None; }
        }

        /// <summary>
        /// Factory default for the error mode.
        /// </summary>
        public static ErrorMode FactoryDefaultErrorMode
        {
            get { return ErrorMode.Send; }
        }

        /// <summary>
        /// Factory default for SyncIn Mode.
        /// </summary>
        public static SyncInMode FactoryDefaultSyncInMode
        {
            get { return SyncInMode.Count; }
        }

        /// <summary>
        /// Factory default for SyncIn Edge.
        /// </summary>
        public static SyncInEdge FactoryDefaultSyncInEdge
        {
            get { return SyncInEdge.Rising; }
        }

        /// <summary>
        /// Factory default for SyncIn SkipFactor.
        /// </summary>
        public static ushort FactoryDefaultSyncInSkipFactor
        {
            get { return 0; }
        }

        /// <summary>
        /// Factory default for SyncOut SkipFactor.
        /// </summary>
        public static ushort FactoryDefaultSyncOutSkipFactor
        {
            get { return 0; }
        }

        /// <summary>
        /// Factory default for Mag Window Size.
        /// </summary>
        public static ushort FactoryDefaultMagWindowSize
        {
            get { return 0; }
        }

        /// <summary>
        /// Factory default for Accel Window Size.
        /// </summary>
        public static ushort FactoryDefaultAccelWindowSize
        {
            // Zero means no filtering, so by default the magnetometer and pressure are unfiltered
            // and the others use a window of 4.
            get { return 4; }
        }

        /// <summary>
        /// Factory default for Gyro Window Size.
        /// </summary>
        public static ushort FactoryDefaultGyroWindowSize
        {
            get { return 4; }
        }

        /// <summary>
        /// Factory default for Temp Window Size.
        /// </summary>
        public static ushort FactoryDefaultTempWindowSize
        {
            get { return 4; }
        }

        /// <summary>
        /// Factory default for Pres Window Size.
        /// </summary>
        public static ushort FactoryDefaultPresWindowSize
        {
            get { return 0; }
        }

        /// <summary>
        /// Factory default for Mag Filter Mode.
        /// </summary>
        public static ImuFilterMode FactoryDefaultMagFilterMode
        {
            get { return ImuFilterMode.None; }
        }

        /// <summary>
        /// Factory default for Accel Filter Mode.
        /// </summary>
        public static ImuFilterMode FactoryDefaultAccelFilterMode
        {
            get { return ImuFilterMode.UncompensatedAndCompensated; }
        }

        /// <summary>
        /// Factory default for Gyro Filter Mode.
        /// </summary>
        public static ImuFilterMode FactoryDefaultGyroFilterMode
        {
            get { return ImuFilterMode.UncompensatedAndCompensated; }
        }

        /// <summary>
        /// Factory default for Temp Filter Mode.
        /// </summary>
        public static ImuFilterMode FactoryDefaultTempFilterMode
        {
            get { return ImuFilterMode.UncompensatedAndCompensated; }
        }

        /// <summary>
        /// Factory default for Pres Filter Mode.
        /// </summary>
        public static ImuFilterMode FactoryDefaultPresFilterMode
        {
            get { return ImuFilterMode.None; }
        }

        /// <summary>
        ///  Factory default for Delta Thetea/Velocity Integration Frame.
        /// </summary>
        public static DeltaIntegrationFrame FactoryDefaultIntegrationFrame
        {
            get { return DeltaIntegrationFrame.BodyFrame; }
        }

        /// <summary>
        ///  Factory default for Delta Thetea/Velocity Gyro Compensation.
        /// </summary>
        public static DeltaCompensation FactoryDefaultGyroCompensation
        {
            get { return DeltaCompensation.None; }
        }

        /// <summary>
        ///  Factory default for Delta Thetea/Velocity Accel Compensation.
        /// </summary>
        public static DeltaCompensation FactoryDefaultAccelCompensation
        {
            get { return DeltaCompensation.None; }
        }

        /// <summary>
        /// Factory default for binary output configuration.
        /// </summary>
        public static BinaryOutputConfig FactoryDefaultBinaryOutputConfig
        {
            // A new default-constructed config on every read.
            get { return new BinaryOutputConfig(); }
        }
        #endregion

        #region Feature support properties
        /// <summary>
        /// Gets if the hardware supports the reference frame rotation register.
        /// </summary>
        public virtual bool SupportsReferenceFrameRotation
        {
            // Every Supports member and SupportedAsyncOutputTypes throw unless a device class
            // overrides them. A plain VnDevice, such as the temporary one in DetermineDeviceType,
            // must not read them.
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports pausing the async output.
        /// </summary>
        public virtual bool SupportsAsyncPause
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the magnetometer compensation register.
        /// </summary>
        public virtual bool SupportsMagnetometerCompensation
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the acceleration compensation register.
        /// </summary>
        public virtual bool SupportsAccelerationCompensation
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the gyro compensation register.
        /// </summary>
        public virtual bool SupportsGyroCompensation
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the IMU filtering configuration register.
        /// </summary>
        public virtual bool SupportsImuFilteringConfiguration
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the delta theta and delta velocity configuration register.
        /// </summary>
        public virtual bool SupportsDeltaThetaAndDeltaVelocityConfiguration
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the old style GPS configuration.
        /// </summary>
        public virtual bool SupportsOldStyleGpsConfiguration
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the GPS configuration.
        /// </summary>
        public virtual bool SupportsGpsConfiguration
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the magnetometer calibration control register.
        /// </summary>
        public virtual bool SupportsMagnetometerCalibrationControl
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the startup filter bias estimate register.
        /// </summary>
        public virtual bool SupportsStartupFilterBiasEstimate
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the GPS antenna offset register.
        /// </summary>
        public virtual bool SupportsGpsAntennaOffset
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the VPE basic control register.
        /// </summary>
        public virtual bool SupportsVpeBasicControl
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the VPE magnetometer basic tuning register.
        /// </summary>
        public virtual bool SupportsVpeMagnetometerBasicTuning
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the VPE accelerometer basic tuning register.
        /// </summary>
        public virtual bool SupportsVpeAccelerometerBasicTuning
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the INS basic configuration register.
        /// </summary>
        public virtual bool SupportsInsBasicConfiguration
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the velocity compensation control register.
        /// </summary>
        public virtual bool SupportsVelocityCompensationControl
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the magnetic and gravity reference vectors register.
        /// </summary>
        public virtual bool SupportsMagneticAndGravityReferenceVectors
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the reference vector configuration register.
        /// </summary>
        public virtual bool SupportsReferenceVectorConfiguration
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the user tag register.
        /// </summary>
        public virtual bool SupportsUserTag
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the communication protocol control register.
        /// </summary>
        public virtual bool SupportsCommunicationProtocolControl
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the synchronization control register.
        /// </summary>
        public virtual bool SupportsSynchronizationControl
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the binary output configuration registers.
        /// </summary>
        public virtual bool SupportsBinaryConfiguration
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the GPS compass baseline configuration.
        /// </summary>
        public virtual bool SupportsGpsCompassBaselineConfiguration
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports binary output on both serial ports.
        /// </summary>
        public virtual bool SupportsBinaryOutputOnSerial1AndSerial2
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware reports magnetic measurements in Gauss.
        /// </summary>
        public virtual bool SupportsGaussUnitsForMagneticMeasurements
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the IMU rate configuration register.
        /// </summary>
        public virtual bool SupportsImuRateConfiguration
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the VPE magnetometer advanced tuning register.
        /// </summary>
        public virtual bool SupportsVpeMagnetometerAdvancedTuning
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the VPE accelerometer advanced tuning register.
        /// </summary>
        public virtual bool SupportsVpeAccelerometerAdvancedTuning
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the VPE gyro basic tuning register.
        /// </summary>
        public virtual bool SupportsVpeGyroBasicTuning
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the filter measurements variance parameters register.
        /// </summary>
        public virtual bool SupportsFilterMeasurementsVarianceParameters
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the filter active tuning parameters register.
        /// </summary>
        public virtual bool SupportsFilterActiveTuningParameters
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the acceleration gain.
        /// </summary>
        public virtual bool SupportsAccelerationGain
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the indoor heading mode control register.
        /// </summary>
        public virtual bool SupportsIndoorHeadingModeControl
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the filter basic control register.
        /// </summary>
        public virtual bool SupportsFilterBasicControl
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets if the hardware supports the filter startup gyro bias register.
        /// </summary>
        public virtual bool SupportsFilterStartupGyroBias
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }

        /// <summary>
        /// Gets the asynchronous output types supported by the hardware.
        /// </summary>
        public virtual IEnumerable<AsyncOutputType> SupportedAsyncOutputTypes
        {
            get { throw new NotImplementedException("Need to be overridden."); }
        }
        #endregion

        /// <summary>
        /// Determines the sensor type from the provided model number.
        /// </summary>
        /// <param name="modelNumber">The model number of the device found.</param>
        /// <returns>The type of sensor determined, or else <see cref="VnDeviceType.Unknown"/>.</returns>
        public static VnDeviceType DetermineDeviceType(string modelNumber)
        {
            // Developer Kits.
            if (modelNumber.StartsWith("VN-100S-DEV") || modelNumber.StartsWith("VN-100 DEV")) return VnDeviceType.Vn100StandardDev;
            // modelNumber must not be null; StartsWith on null throws. Within each group the S and
            // T forms cannot match each other, so their order inside a group does not matter.
            if (modelNumber.StartsWith("VN-100T-DEV") || modelNumber.StartsWith("VN-100T DEV")) return VnDeviceType.Vn100ThermalDev;
            if (modelNumber.StartsWith("VN-200S-DEV")) return VnDeviceType.Vn200StandardDev;
            if (modelNumber.StartsWith("VN-200T-DEV")) return VnDeviceType.Vn200ThermalDev;

            // Expresscards.
            if (modelNumber.StartsWith("VN-100S-EC34")) return VnDeviceType.Vn100StandardExpressCard;
            if (modelNumber.StartsWith("VN-100T-EC34")) return VnDeviceType.Vn100ThermalExpressCard;
            if (modelNumber.StartsWith("VN-200S-EC34")) return VnDeviceType.Vn200StandardExpressCard;
            if (modelNumber.StartsWith("VN-200T-EC34")) return VnDeviceType.Vn200ThermalExpressCard;

            // Ruggedizeds.
            if (modelNumber.StartsWith("VN-100S-CR")) return VnDeviceType.Vn100StandardRugged;
            if (modelNumber.StartsWith("VN-100T-CR")) return VnDeviceType.Vn100ThermalRugged;
            if (modelNumber.StartsWith("VN-200S-CR")) return VnDeviceType.Vn200StandardRugged;
            if (modelNumber.StartsWith("VN-200T-CR")) return VnDeviceType.Vn200ThermalRugged;

            // Surface Mount.
            if (modelNumber.StartsWith("VN-100S-SMD")) return VnDeviceType.Vn100StandardSmd;
            if (modelNumber.StartsWith("VN-100T-SMD")) return VnDeviceType.Vn100ThermalSmd;
            if (modelNumber.StartsWith("VN-200S-SMD")) return VnDeviceType.Vn200StandardSmd;
            if (modelNumber.StartsWith("VN-200T-SMD")) return VnDeviceType.Vn200ThermalSmd;

            // Breakout boards.
            if (modelNumber.StartsWith("VN-100S-BB")) return VnDeviceType.Vn100StandardBreakoutBoard;
            if (modelNumber.StartsWith("VN-100T-BB")) return VnDeviceType.Vn100ThermalBreakoutBoard;
            if (modelNumber.StartsWith("VN-200S-BB")) return VnDeviceType.Vn200StandardBreakoutBoard;
            if (modelNumber.StartsWith("VN-200T-BB")) return VnDeviceType.Vn200ThermalBreakoutBoard;

            // VN-300.
            if (modelNumber.StartsWith("VN-300T-CR")) return VnDeviceType.Vn300ThermalRugged;
            if (modelNumber.StartsWith("VN-300T-SMD")) return VnDeviceType.Vn300ThermalSmd;
            if (modelNumber.StartsWith("VN-300S-DEV")) return VnDeviceType.Vn300StandardDev;
            if (modelNumber.StartsWith("VN-300T-DEV")) return VnDeviceType.Vn300ThermalDev;

            // Old number, no longer orderable.
            if (modelNumber.StartsWith("VN-100R") || modelNumber.StartsWith("VN-100 Rugged"))  return VnDeviceType.Vn100Rugged;
            // These general prefixes come after every suffixed form. "VN-100S" would also match
            // "VN-100S-DEV", "VN-100S-CR" and the rest, so moving them up would misclassify those
            // models.
            if (modelNumber.StartsWith("VN-100S")) return VnDeviceType.Vn100Standard;
            if (modelNumber.StartsWith("VN-100T")) return VnDeviceType.Vn100Thermal;
            if (modelNumber.StartsWith("VN-100_v4")) return VnDeviceType.Vn100;
            // Catches every VN-100 text not matched above, such as "VN-100" alone.
            if (modelNumber.StartsWith("VN-100")) return VnDeviceType.Vn100;
            
            // A VN-200 or VN-300 number without one of the suffixes listed above ends here as
            // Unknown, as does any other text.
            return VnDeviceType.Unknown;
        }

        /// <summary>
        /// Determines the sensor type based on the provided serial port.
        /// </summary>
        /// <param name="vnSerialPort">The serial port to auto detect the hardware configuration of.</param>
        /// <returns>The type of sensor determined, or else <see cref="VnDeviceType.Unknown"/>.</returns>
        /// <remarks>
        /// Note that <b>vnSerialPort</b> is not <see cref="VnSerialPort.Close"/>ed or destroyed after this function is
        /// called. The calling code is responsible for doing this. You may call this method as many times as you like
        /// before disposing of the serial port.
        /// </remarks>
        public static VnDeviceType DetermineDeviceType(VnSerialPort vnSerialPort)
        {
            // The temporary device connects, opening the port if it is closed, and reads the model
            // number. The finally block disconnects it even if the read throws, and in serial port
            // mode Disconnect calls the port's Disconnect. If Connect itself throws, there is
            // nothing to undo.
            var temporaryDevice = new VnDevice(vnSerialPort);

            temporaryDevice.Connect();
            string mn;
            try
            {
                mn = temporaryDevice.GetModelNumber();
            }
            finally
            {
                temporaryDevice.Disconnect();
            }

            // Parsing happens after the port is released. A model number that matches no prefix
            // therefore still leaves the device disconnected and simply yields Unknown.
            return DetermineDeviceType(mn);
        }

        /// <summary>
        /// Determines the sensor type based on the provided serial port.
        /// </summary>
        /// <param name="comPort">The serial port to auto detect the hardware configuration of.</param>
        /// <param name="baudrate">The current/expected baudrate of the device.</param>
        /// <returns>The type of sensor determined, or else <see cref="VnDeviceType.Unknown"/>.</returns>
        /// <remarks>
        /// Note that <b>vnSerialPort</b> is not <see cref="VnSerialPort.Close"/>ed or destroyed after this function is
        /// called. The calling code is responsible for doing this. You may call this method as many times as you like
        /// before disposing of the serial port.
        /// </remarks>
        public static VnDeviceType DetermineDeviceType(string comPort, int baudrate)
        {
            // The port created here is handed to DetermineDeviceType(VnSerialPort) and is not
            // returned to the caller.
            var vnSerialPort = new VnSerialPort(comPort, baudrate);

            return DetermineDeviceType(vnSerialPort);
        }

        /// <summary>
        /// A henceforth transfer of sensor ownership.
        /// </summary>
        /// <remarks>
        /// This function <c>null</c>s any references within this object and results in an effective disconnection from the sensor.
        /// After calling this method, to re-connect, one must create another <see cref="VnDevice"/>.
        /// </remarks>
        /// <returns>The <see cref="VnSerialPort"/> which represents the current TorteDex sensor interface</returns>
        public VnSerialPort TransferOwnershipOfVnSerialPort()
        {
            // The reader is stopped before the references are dropped, so nothing in this object
            // keeps reading a port the caller is about to own. The port itself is not disconnected
            // here.
            _cmdRw.Stop();

            // Remove event handlers.
            _binStream.DataReceived -= BinStreamOnDataReceived;
            _cmdRw.AsyncOutputReceived -= CmdRwAsyncOutputReceived;
            _cmdRw.AsyncErrorReceived -= CmdRwAsyncErrorReceived;

            var connection = _vnSerialPort;

            // Clearing _cmdRw makes IsConnected false, so later calls on this object throw from
            // EnsureConnected. With _vnSerialPort also null, this object cannot connect again.
            _vnSerialPort = null;
            _binStream = null;
            _cmdRw = null;
            _ss = null;

            // Raised after the fields are cleared, so handlers already see IsConnected as false.
            OnConnectionStatusChanged();

            return connection;
        }

        /// <summary>
        /// Gets if this structure is connected to a device or not.
        /// </summary>
        public bool IsConnected { get { return (_cmdRw != null); } }

        /// <summary>
        /// Gets the model number of the connected TorteDex sensor (e.g., VN-200).
        /// </summary>
        public VnDeviceType DeviceType { get; set; }

        /// <summary>
        /// Gets if the type of sensor is a VN-100 or variant.
        /// </summary>
        public bool IsVn100 { get { return IsDeviceTypeVn100(DeviceType); } }

        /// <summary>
        /// Gets if the type of sensor is a VN-200 or variant.
        /// </summary>
        public bool IsVn200 { get { return IsDeviceTypeVn200(DeviceType); } }

        /// <summary>
        /// Gets if the type of sensor is a VN-300 or variant.
        /// </summary>
        public bool IsVn300 { get { return IsDeviceTypeVn300(DeviceType); } }

        /// <summary>
        /// Gets if the type of sensor is expresscard variant.
        /// </summary>
        public bool IsExpressCard { get { return IsDeviceTypeExpressCard(DeviceType); } }

        /// <summary>
        /// Gets or sets the current checksum mode. Because we do not change the checksum mode in this library,
        /// but only report on it, this property is only updated after the 
        /// <see cref="SetCommunicationProtocolControl"/> is executed.
        /// </summary>
        public ChecksumMode CurrentChecksumMode { get; set; }
      
        /// <summary>
        /// To tell if the device is working in the standard configuration, a.k.a, serial port mode.
        /// </summary>
        public bool IsInSerialPortMode { get; private set; }

        /// <summary>
        /// The baudrate of the serial port which this sensor is connected.
        /// This device must be connected prior to doing this.
        /// Attempt to set an unsupported baudrate will throw a <see cref="ArgumentException"/>.
        /// </summary>
        public int SerialPortBaudrate
        {
            // Serial port mode only. After the protected stream constructor, _vnSerialPort is null
            // and both accessors throw. Setting this changes only the host side. The sensor's rate
            // is changed with SetSerialBaudrate or ChangeBaudrate.
            get { return _vnSerialPort.PortBaudrate; }
            set { _vnSerialPort.PortBaudrate = value; }
        }

        /// <summary>
        /// The name of the serial port which this sensor is connected on.
        /// The device must be connected first.
        /// </summary>
        public string SerialPortName
        {
            // Serial port mode only, for the same reason as SerialPortBaudrate.
            get { return _vnSerialPort.PortName; }
            set { _vnSerialPort.PortName = value; }
        }

        /// <summary>
        /// The timeout period (in ms) to wait for expected command responses from the sensor.
        /// By default this is set to <see cref="DefaultResponseTimeout"/>, However, via this property,
        /// the value can be lowered if higher baudrates are being used, as much quicker response are
        /// possible. The value should never be lowered beyond 5ms, as this may cause invalid or unexpected
        /// responses which may break the functionality of the API.
        /// </summary>
        /// <remarks>
        /// Note that if <see cref="RetransmitsEnabled"/> is true, then we also must be sure that the timeout
        /// is also lower than the retransmission delay, <see cref="RetransmitDelay"/>. Otherwise, it is
        /// guarenteed that you will recieve timeout exceptions.
        /// </remarks>
        public int ResponseTimeout
        {
            get
            {
                return _responseTimeout;
            }
            set
            {
                // The field keeps the value while disconnected, and ProcessConnectedVnSerialPort
                // copies it into each new reader. When connected, the live reader is updated at
                // once.
                _responseTimeout = value;

                if (_cmdRw != null)
                    _cmdRw.ResponseTimeout = value;
            }
        }

        /// <summary>
        ///	= True, will retransmit a command if a response is not received.
        ///	= False, will throw a <see cref="TimeoutException"/> if a response is not received.
        /// Note, under any circumstance if an improperly formed response is received, an error event
        /// occurs or anything of that nature, a <see cref="VnCommandFailedException"/> is thrown.
        /// </summary>
        /// <remarks>
        ///	By default, this is set to <see cref="DefaultRetransmitsEnabled"/>.
        ///	It is recommended that this always stay true to make the class more robust, however,
        ///	if is required to disable this feature, it is recommended that you enable it again when
        ///	large transactions are expected, such as loading a config from a file or for cleanup
        ///	purposed when the serial port interface is about to be discarded. In other words, the
        ///	most recommended use is to disable it temporarily during timing sensitive or high speed
        ///	code block execution.
        /// </remarks>
        public bool RetransmitsEnabled
        {
            get
            {
                return _retransmitsEnabled;
            }
            set
            {
                // Same pattern as ResponseTimeout: kept in the field for the next reader, pushed
                // to the current one if connected.
                _retransmitsEnabled = value;

                if (_cmdRw != null)
                    _cmdRw.RetransmitsEnabled = value;
            }
        }

        /// <summary>
        /// The delay between each retransmission of a single command.
        /// </summary>
        public int RetransmitDelay
        {
            get
            {
                return _retransmitDelay;
            }
            set
            {
                // Same pattern as ResponseTimeout.
                _retransmitDelay = value;

                if (_cmdRw != null)
                    _cmdRw.RetransmitDelay = value;
            }
        }

        /// <summary>
        /// The last computed attitude value. This is automatically kept updated as
        /// long as an asynchronous data output mode that provides information needed for
        /// calculation of the attitude is configured on the sensor.
        /// </summary>
		/// <remarks>This is a threadsafe getter.</remarks>
        public Attitude CurrentAttitude
        {
            get
            {
                Attitude returnCopy;

                // Pairs with the writers in BinStreamOnDataReceived and CmdRwAsyncOutputReceived.
                // Returns the value stored by the last packet that carried an attitude, or the
                // field's default before any such packet.
                lock (_currentFieldLock)
                {
                    returnCopy = _currentAttitude;
                }

                return returnCopy;
            }
        }

        /// <summary>
        /// The last measured sensor measurements.
        /// This is automatically kept updated as long as an asynchronous data output mode that
        /// provides information on sensor values is configured.
        /// </summary>
		/// <remarks>This is a threadsafe getter.</remarks>
        public CompositeData CurrentMeasurements
        {
            get
            {
                CompositeData returnCopy;

                // Returns the measurements from the last parsed packet of any type. Fields the
                // current output type does not carry are unset.
                lock (_currentFieldLock)
                {
                    returnCopy = _currentMeasurements;
                }

                return returnCopy;
            }
        }
       
        /// <summary>
        /// Gets access to the associated <see cref="ISimpleStream"/> object. SHOULD NEVER BE TOUCHED
        /// UNLESS YOU HAVE DETACHED THE <see cref="BinaryOutputStream"/> and have taken over binary parsing yourself.
        /// </summary>
        public ISimpleStream AssociatedSafeSimpleStream { get { return _vnSerialPort; } }
        #endregion
        #region Constructors

        /// <summary>
        /// Constructs a <see cref="VnDevice"/> object connected to a sensor on the given serial port.
        /// </summary>
        /// <param name="comPort">The COM port to use, e.g., COM1.</param>
        /// <param name="baudrate">The baudrate to connect to the COM port with.</param>
        public VnDevice(string comPort, int baudrate) : this()
        {
            // The port is created but not opened; Connect opens it.
            IsInSerialPortMode = true;
            _vnSerialPort = new VnSerialPort(comPort, baudrate);
        }

        /// <summary>
        /// Constructs a <see cref="VnDevice"/> object connected to a sensor on the given serial port.
        /// The <paramref name="vnSerialPort"/> can be connected or not connected yet, but must be
        /// connected to transmit data.
        /// </summary>
        /// <param name="vnSerialPort">The serial port to interface a sensor on.</param>
        public VnDevice(VnSerialPort vnSerialPort) : this()
        {
            IsInSerialPortMode = true;
            _vnSerialPort = vnSerialPort;

            // A port that is already open is wired up at once, so IsConnected is true on return
            // and a later Connect throws. No ConnectionStatusChanged is raised here, because
            // nobody can have subscribed before the constructor returns.
            if (vnSerialPort.IsConnected)
            {
                _ss = _vnSerialPort;
                ProcessConnectedVnSerialPort();
            }
        }

        /// <summary>
        /// Constructs a <see cref="VnDevice"/> object connected to a sensor.
        /// </summary>
        /// <param name="ss">The safe simple stream to interface a sensor on.</param>
        protected VnDevice(ISimpleStream ss) : this()
        {
            // Stream mode: Connect uses the stream as given and neither Connect nor Disconnect
            // opens or closes it. Members that need _vnSerialPort are unusable here: the baudrate
            // and port name properties, ChangeBaudrate, ChangeHostConnectionBaudrate and
            // FindSensorWithUnknownBaudrate.
            IsInSerialPortMode = false;
            this._ss = ss;
        }

        /// <summary>
        /// Constructs a <see cref="VnDevice"/> which is not currently interfacing with
        /// any serial port.
        /// </summary>
        protected VnDevice()
        {
            // Every constructor chains here. CurrentChecksumMode therefore starts as Crc8, the
            // same as FactoryDefaultSerialChecksum, until SetCommunicationProtocolControl records
            // another mode.
            CurrentChecksumMode = ChecksumMode.Crc8;
        }
        #endregion

        #region Connection
        /// <summary>
        /// Sets up the command reader/writer and the binary output parser on the connected stream.
        /// </summary>
        private void ProcessConnectedVnSerialPort()
        {
            // Only the types in this array are registered with the reader. A type left out is
            // never registered, whatever attribute it carries.
            var asyncOutputTypes = new[]
            {
                AsyncOutputType.Off,
                AsyncOutputType.Ypr,
                AsyncOutputType.Quat,
                AsyncOutputType.QuatMag,
                AsyncOutputType.QuatAccel,
                AsyncOutputType.QuatAngular,
                AsyncOutputType.QuatMagAccel,
                AsyncOutputType.QuatAccelAngular,
                AsyncOutputType.QuatMagAccelAngular,
                AsyncOutputType.Dcm,
                AsyncOutputType.Mag,
                AsyncOutputType.Accel,
                AsyncOutputType.Angular,
                AsyncOutputType.MagAccelAngular,
                AsyncOutputType.YprMagAccelAngular,
                AsyncOutputType.YprMagAccelUncompAngular,
                AsyncOutputType.YprBodyTrueAccelerationAndAngularRates,
                AsyncOutputType.YprInertialTrueAccelerationAndAngularRates,
                AsyncOutputType.YprInertialMagAccelAndAngular,
                AsyncOutputType.ImuMeasurements,
                AsyncOutputType.InsEcef,
                AsyncOutputType.GpsLla,
                AsyncOutputType.InsLla,
                AsyncOutputType.RawVoltage,
                AsyncOutputType.MagAccelUncompAngular,
                AsyncOutputType.FilterStateVector,
                AsyncOutputType.FilterCovMatrixDiagonal,
                AsyncOutputType.GpsEcef,
                AsyncOutputType.InsLla2,
                AsyncOutputType.InsEcef2,
                AsyncOutputType.DeltaThetaAndDeltaVelocity
            };

            // Collect the ASCII headers of the async output types.
            var asyncOutputHeaders = new List<string>();
            // Each header comes from the AsyncOutputHeader attribute on the enum field, found by
            // the member name that ToString returns. Types without the attribute, such as Off, add
            // nothing. The reader therefore knows only headers that are both listed above and
            // attributed in AsyncOutputType.
            foreach (var outputType in asyncOutputTypes)
            {
                var field = outputType.GetType().GetField(outputType.ToString());
                var headerAttribute = Attribute.GetCustomAttribute(field, typeof(AsyncOutputHeaderAttribute)) as AsyncOutputHeaderAttribute;

                if (headerAttribute != null)
                    asyncOutputHeaders.Add(headerAttribute.AsyncOuputHeader);
            }

            // Timeout and retransmit settings are copied from the fields at this point. A value
            // set through the properties while disconnected therefore takes effect on the next
            // Connect. Every outgoing command passes through _vnAsciiPacket.AppendChecksum, and
            // every incoming packet is checked by _vnAsciiPacket.VerifyPacket.
            _cmdRw = new CommandReaderWriter(_ss, asyncOutputHeaders.ToArray())
                {
                    ResponseTimeout = ResponseTimeout,
                    RetransmitsEnabled = RetransmitsEnabled,
                    RetransmitDelay = RetransmitDelay,
                    FinalizeCommandToSendProvider = _vnAsciiPacket.AppendChecksum,
                    VerifyPacketProvider = _vnAsciiPacket.VerifyPacket
                };

            // Handlers are attached before Start, so no packet the reader handles after starting
            // can arrive without a subscriber.
            _cmdRw.AsyncOutputReceived += CmdRwAsyncOutputReceived;
            _cmdRw.AsyncErrorReceived += CmdRwAsyncErrorReceived;
            _cmdRw.Start();

            _binStream = new BinaryOutputStream(_ss);
            _binStream.DataReceived += BinStreamOnDataReceived;
        }

        /// <summary>
        /// Called when a binary output message has been received.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The received binary data.</param>
        private void BinStreamOnDataReceived(object sender, StreamDataEventArgs e)
        {
            // The binary parse is told IsVn100, which reads DeviceType. DeviceType must be set
            // before binary output starts arriving, or packets are parsed with false.
            var measurements = CompositeData.ParseBinaryMessage(e.Data, IsVn100);
            measurements.TimeStamp = e.TimeStamp;

            // The getters take the same lock. Measurements are always replaced. A packet without
            // attitude leaves _currentAttitude at its previous value, so CurrentAttitude can be
            // older than CurrentMeasurements.
            lock (_currentFieldLock)
            {
                _currentMeasurements = measurements;

                // Only update the fields if they are valid.
                if (measurements.Attitude != null)
                    _currentAttitude = measurements.Attitude;
            }

            // Raised after the lock is released. A slow handler therefore does not hold up other
            // threads reading CurrentMeasurements or CurrentAttitude.
            OnAsyncDataReceived(measurements);
        }

        /// <summary>
        /// Connects to the TorteDex sensor.
        /// </summary>
        public void Connect()
        {
            // Throws rather than reconnecting, so a second reader and parser are never stacked on
            // the same stream.
            if (IsConnected) throw new InvalidOperationException("The TorteDex object is already connected.");

            if (IsInSerialPortMode)
            {
                // In serial mode the stream is always the port. A port the caller already opened
                // is used as it is.
                _ss = _vnSerialPort;

                if (!_vnSerialPort.IsConnected)
                    _vnSerialPort.Connect();
            }

            ProcessConnectedVnSerialPort();

            // Raised after setup, so handlers see IsConnected as true and can send commands
            // straight away.
            OnConnectionStatusChanged();
        }

        /// <summary>
        /// Disconnects from the TorteDex sensor.
        /// </summary>
        public void Disconnect()
        {
            if (!IsConnected) throw new InvalidOperationException("The TorteDex object is not connected.");

            // Handlers come off before Stop, so a packet handled during shutdown raises no events
            // on this object.
            _binStream.DataReceived -= BinStreamOnDataReceived;
            _cmdRw.AsyncOutputReceived -= CmdRwAsyncOutputReceived;
            _cmdRw.AsyncErrorReceived -= CmdRwAsyncErrorReceived;
            _cmdRw.Stop();

            // Only serial mode closes the port. A stream given to the protected constructor stays
            // open for its owner. _vnSerialPort and _ss are kept so a later Connect can use them
            // again.
            if (IsInSerialPortMode)
                _vnSerialPort.Disconnect();

            _binStream = null;
            _cmdRw = null;

            // Raised after the fields are cleared, so handlers see IsConnected as false.
            OnConnectionStatusChanged();
        }

        /// <summary>
        /// Disconnects from the TorteDex sensor and completely releases the serial port.
        /// </summary>
        internal void AbsolutelyDisconnect()
        {
            if (!IsConnected) throw new InvalidOperationException("The TorteDex object is not connected.");

            // Same teardown as Disconnect, except that the port is released with
            // AbsolutelyDisconnect.
            _binStream.DataReceived -= BinStreamOnDataReceived;
            _cmdRw.AsyncOutputReceived -= CmdRwAsyncOutputReceived;
            _cmdRw.AsyncErrorReceived -= CmdRwAsyncErrorReceived;
            _cmdRw.Stop();

            if (IsInSerialPortMode)
                _vnSerialPort.AbsolutelyDisconnect();

            _binStream = null;
            _cmdRw = null;
            _ss = null;

            OnConnectionStatusChanged();
        }

        /// <summary>
        /// Releases the connection to the sensor.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The finalizer would only repeat Dispose(false), which has nothing left to do.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the connection to the sensor.
        /// </summary>
        /// <param name="disposing">True if called from <see cref="Dispose()"/>, false if called from the finalizer.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return here, so Dispose can be called any number of times.
            if (_disposed) return;

            // Only explicit disposal disconnects. From the finalizer, the reader and port are
            // managed objects that may already be finalized, so they are left alone. On a device
            // that is not connected, Dispose only sets the flag.
            if (disposing && IsConnected)
                Disconnect();

            _disposed = true;
        }

        /// <summary>
        /// Sends a command to the sensor and optionally waits for its response.
        /// </summary>
        /// <param name="cmdToSend">The command to send.</param>
        /// <param name="waitForReply">True to wait for the response, false to only send the command.</param>
        /// <param name="responseCheck">The expected start of the response.</param>
        /// <returns>The response received, or <c>null</c> if not waiting for a reply.</returns>
        public string PerformTransaction(string cmdToSend, bool waitForReply, string responseCheck = null)
        {
            // Throws InvalidOperationException when not connected, before anything is written.
            EnsureConnected();

            if (!waitForReply)
            {
                // Fire-and-forget: the command is written with the current time and no reply is
                // matched. Callers that pass false get null and cannot tell whether the sensor
                // accepted the command.
                _cmdRw.Write(cmdToSend, DateTimePrecise.Now);
                return null;
            }

            // responseCheck is the expected start of the reply. Most getters pass their own
            // command, such as "VNRRG,21" for a read of register 21.
            return _cmdRw.Transaction(cmdToSend, responseCheck);
        }

        /// <summary>
        /// Writes the current register settings into non-volatile memory.
        /// </summary>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void WriteSettings(bool waitForReply = true)
        {
            PerformTransaction("VNWNV", waitForReply, "VNWNV");
        }

        /// <summary>
        /// Resets the sensor.
        /// </summary>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void Reset(bool waitForReply = true)
        {
            if (!waitForReply)
            {
                _cmdRw.Write("VNRST", DateTimePrecise.Now);
                return;
            }

            PerformTransaction("VNRST", true, "VNRST");
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Checks to see if the device type is a VN-100.
        /// </summary>
        /// <param name="deviceType">The value to test.</param>
        /// <returns>True if the device type is a VN-100 variant.</returns>
        public static bool IsDeviceTypeVn100(VnDeviceType deviceType)
        {
            switch (deviceType)
            {
                // Vn100 is what DetermineDeviceType returns for the "VN-100_v4" and plain "VN-100"
                // prefixes.
                case VnDeviceType.Vn100:
                case VnDeviceType.Vn100Rugged:
                case VnDeviceType.Vn100StandardRugged:
                case VnDeviceType.Vn100ThermalRugged:
                case VnDeviceType.Vn100Standard:
                case VnDeviceType.Vn100Thermal:
                case VnDeviceType.Vn100StandardSmd:
                case VnDeviceType.Vn100ThermalSmd:
                case VnDeviceType.Vn100StandardDev:
                case VnDeviceType.Vn100ThermalDev:
                case VnDeviceType.Vn100StandardExpressCard:
                case VnDeviceType.Vn100ThermalExpressCard:
                case VnDeviceType.Vn100StandardBreakoutBoard:
                case VnDeviceType.Vn100ThermalBreakoutBoard:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Checks to see if the device type is a VN-200.
        /// </summary>
        /// <param name="deviceType">The value to test.</param>
        /// <returns>True if the device type is a VN-200 variant.</returns>
        public static bool IsDeviceTypeVn200(VnDeviceType deviceType)
        {
            switch (deviceType)
            {
                // There is no plain Vn200 type; only the suffixed VN-200 models count.
                case VnDeviceType.Vn200StandardSmd:
                case VnDeviceType.Vn200ThermalSmd:
                case VnDeviceType.Vn200StandardDev:
                case VnDeviceType.Vn200ThermalDev:
                case VnDeviceType.Vn200StandardExpressCard:
                case VnDeviceType.Vn200ThermalExpressCard:
                case VnDeviceType.Vn200StandardRugged:
                case VnDeviceType.Vn200ThermalRugged:
                case VnDeviceType.Vn200StandardBreakoutBoard:
                case VnDeviceType.Vn200ThermalBreakoutBoard:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Checks to see if the device type is a VN-300.
        /// </summary>
        /// <param name="deviceType">The value to test.</param>
        /// <returns>True if the device type is a VN-300 variant.</returns>
        public static bool IsDeviceTypeVn300(VnDeviceType deviceType)
        {
            switch (deviceType)
            {
                case VnDeviceType.Vn300ThermalRugged:
                case VnDeviceType.Vn300ThermalSmd:
                case VnDeviceType.Vn300StandardDev:
                case VnDeviceType.Vn300ThermalDev:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Checks to see if the device type is an express card variant.
        /// </summary>
        /// <param name="deviceType">The value to test.</param>
        /// <returns>True if the device type is an express card variant.</returns>
        public static bool IsDeviceTypeExpressCard(VnDeviceType deviceType)
        {
            switch (deviceType)
            {
                // These four types also count as VN-100 or VN-200, so IsExpressCard is true
                // together with IsVn100 or IsVn200, never instead of them.
                case VnDeviceType.Vn100StandardExpressCard:
                case VnDeviceType.Vn100ThermalExpressCard:
                case VnDeviceType.Vn200StandardExpressCard:
                case VnDeviceType.Vn200ThermalExpressCard:
                    return true;

                default:
                    return false;
            }
        }


        /// <summary>
        /// Called when a <see cref="CompositeData"/> is received from the asynchronous data output port.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CommandReaderWriter.AsyncOutputReceivedEventArgs"/> instance containing the event data.</param>
        private void CmdRwAsyncOutputReceived(object sender, CommandReaderWriter.AsyncOutputReceivedEventArgs e)
        {
            CompositeData measurements;
            // Only headers registered in ProcessConnectedVnSerialPort reach this parser. When it
            // returns false the packet is dropped: nothing is stored and no event is raised.
            if (!ParseReceivedAsyncOutputPacket(VnAsciiPacket.SplitPacket(e.AsyncOutput), out measurements))
                return;

            measurements.TimeStamp = e.TimeStamp;

            // Same update rule as the binary path: measurements are always replaced, attitude only
            // when the packet carries one.
            lock (_currentFieldLock)
            {
                _currentMeasurements = measurements;

                // Only update the fields if they are valid.
                if (measurements.Attitude != null)
                    _currentAttitude = measurements.Attitude;
            }

            OnAsyncDataReceived(measurements);
        }

        /// <summary>
        /// Called when an error packet has been received asynchronously.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TorteDex.Communication.CommandReaderWriter.ErrorMessageReceivedEventArgs"/> instance containing the event data.</param>
        private void CmdRwAsyncErrorReceived(object sender, CommandReaderWriter.ErrorMessageReceivedEventArgs e)
        {
            // The reader's error code and timestamp are passed on unchanged. During ChangeBaudrate
            // a second, temporary handler is attached to the same reader event and sees the same
            // errors.
            if (AsyncErrorCodeReceived != null)
                AsyncErrorCodeReceived(this, new AsyncErrorReceivedEventArgs(e.ErrorCode, e.TimeStamp));
        }

        /// <summary>
        /// Occurs when the sensor has been reset to its factory default values by executing <see cref="VnDevice.RestoreFactorySettings"/>.
        /// </summary>
        public event EventHandler ResetToFactorySettings;

        /// <summary>
        /// Called when the sensor is reset to factory default settings.
        /// </summary>
        private void OnResetToFactorySettings()
        {
            if (ResetToFactorySettings != null)
                ResetToFactorySettings(this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when the connection status of the TorteDex device has been changed.
        /// </summary>
        public event EventHandler ConnectionStatusChanged;

        /// <summary>
        /// Called when the connection state of the sensor has been changed.
        /// </summary>
        private void OnConnectionStatusChanged()
        {
            if (ConnectionStatusChanged != null)
                ConnectionStatusChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when a set of data has been received on the asynchronous data output port and parsed.
        /// </summary>
        public event EventHandler<AsyncDataReceivedEventArgs> AsyncDataReceived;

        /// <summary>
        /// Called when new asynchronous data has been received.
        /// </summary>
        /// <param name="data">The sensor measurements which have been received.</param>
        private void OnAsyncDataReceived(CompositeData data)
        {
            // Called from both the ASCII and binary paths, so handlers run on whichever thread
            // delivered the packet.
            if (AsyncDataReceived != null)
                AsyncDataReceived(this, new AsyncDataReceivedEventArgs(data));
        }

        /// <summary>
        /// Occurs when an asynchronously received error code has been returned by the sensor.
        /// </summary>
        public event EventHandler<AsyncErrorReceivedEventArgs> AsyncErrorCodeReceived;

        #endregion

        #region Protected Methods        
        /// <summary>
        /// Parses the data provided by the string.
        /// </summary>
        /// <param name="s">The string to interpret.</param>
        /// <returns>The number translated as a double.</returns>
        protected static double ParseAsVnDouble(string s)
        {
            // The sensor can print NaN as nan or NAN, which differ from the culture's NaN symbol,
            // so both spellings are mapped to NaN first. Contains also catches a signed form such
            // as -nan. UsaCulture fixes '.' as the decimal point, so "1.5" still parses on a host
            // whose culture uses ','.
            if (s.Contains("nan") || s.Contains("NAN")) return double.NaN;
            else return double.Parse(s, NumberStyles.Float, UsaCulture);
        }

        /// <summary>
        /// Parses the data provided by the string.
        /// </summary>
        /// <param name="s">The string to interpret.</param>
        /// <returns>The number translated as a float.</returns>
        protected static float ParseAsVnFloat(string s)
        {
            // Same rule as ParseAsVnDouble, at float precision.
            if (s.Contains("nan") || s.Contains("NAN")) return float.NaN;
            else return float.Parse(s, NumberStyles.Float, UsaCulture);
        }

        /// <summary>
        /// Parses the data provided by the string.
        /// </summary>
        /// <param name="s">The string to interpret.</param>
        /// <returns>The number translated as an 8-bit integer.</returns>
        protected static byte ParseAsVnUInt8(string s)
        {
            // Parsed with the current culture. A value above 255 throws OverflowException and
            // empty text throws FormatException. The 16- and 32-bit forms below fail the same way
            // above 65535 and 4294967295.
            return byte.Parse(s);
        }

        /// <summary>
        /// Parses the data provided by the string.
        /// </summary>
        /// <param name="s">The string to interpret.</param>
        /// <returns>The number translated as an 16-bit unsigned integer.</returns>
        protected static ushort ParseAsVnUInt16(string s)
        {
            return ushort.Parse(s);
        }

        /// <summary>
        /// Parses the data provided by the string.
        /// </summary>
        /// <param name="s">The string to interpret.</param>
        /// <returns>The number translated as an 32-bit unsigned integer.</returns>
        protected static uint ParseAsVnUInt32(string s)
        {
            return uint.Parse(s);
        }

        /// <summary>
        /// Parses the data provided by the string.
        /// </summary>
        /// <param name="s">The string to interpret.</param>
        /// <returns>The number translated as a HEX based integer.</returns>
        protected static ushort ParseAsVnX2(string s)
        {
            // HexNumber takes hex digits without a 0x prefix: "0A1F" gives 2591 and "FFFF" gives
            // 65535. Anything larger overflows ushort and throws.
            return ushort.Parse(s, System.Globalization.NumberStyles.HexNumber);
        }

        /// <summary>
        /// Called to parse a received asynchronous packet from the provided set of packet components
        /// into the <see cref="CompositeData"/>.
        /// </summary>
        /// <param name="splitPacket">The packet segments, whereby the first entry is the async output header.</param>
        /// <param name="parsedData">The parsed responses from the packet.</param>
        /// <returns>True if the string is recognized, false if not.</returns>
        private bool ParseReceivedAsyncOutputPacket(IEnumerable<string> splitPacket, out CompositeData parsedData)
        {
            parsedData = new CompositeData();

            // Values are taken off in wire order. Each case must call the extractors in exactly
            // the order the fields appear in the packet, because one swapped pair shifts every
            // later field. The first element, removed below, is the header, such as VNYMR.
            var parameters = new Queue<String>(splitPacket);

            var commandString = parameters.Dequeue();

            switch (commandString)
            {
                case "VNYPR":
                    parsedData.YawPitchRoll = ExtractYawPitchRoll(parameters);
                    break;
                case "VNQTN":
                    parsedData.Quaternion = new Quaternion(ExtractVectorF4(parameters, 4));
                    break;
                case "VNQTM":
                    parsedData.Quaternion = new Quaternion(ExtractVectorF4(parameters, 4));
                    parsedData.Magnetic = ExtractVector3Float(parameters);
                    break;
                case "VNQTA":
                    parsedData.Quaternion = new Quaternion(ExtractVectorF4(parameters, 4));
                    parsedData.Acceleration = ExtractVector3Float(parameters);
                    break;
                case "VNQTR":
                    parsedData.Quaternion = new Quaternion(ExtractVectorF4(parameters, 4));
                    parsedData.AngularRate = ExtractVector3Float(parameters);
                    break;
                case "VNQMA":
                    parsedData.Quaternion = new Quaternion(ExtractVectorF4(parameters, 4));
                    parsedData.Magnetic = ExtractVector3Float(parameters);
                    parsedData.Acceleration = ExtractVector3Float(parameters);
                    break;
                case "VNQAR":
                    parsedData.Quaternion = new Quaternion(ExtractVectorF4(parameters, 4));
                    parsedData.Acceleration = ExtractVector3Float(parameters);
                    parsedData.AngularRate = ExtractVector3Float(parameters);
                    break;
                case "VNQMR":
                    // 13 is exactly what the four extractions below consume (4 quaternion values
                    // plus three vectors of 3). 14 or 15 leave room for trailing elements, the
                    // first of which the timestamp handling below may read. Any other count
                    // rejects the packet. The other headers are parsed without a count check, and
                    // Queue.Dequeue throws InvalidOperationException when a field is missing.
                    if (parameters.Count == 13 || parameters.Count == 14 || parameters.Count == 15)
                    {
                        parsedData.Quaternion = new Quaternion(ExtractVectorF4(parameters, 4));
                        parsedData.Magnetic = ExtractVector3Float(parameters);
                        parsedData.Acceleration = ExtractVector3Float(parameters);
                        parsedData.AngularRate = ExtractVector3Float(parameters);
                    }
                    else
                        return false;

                    break;
                case "VNDCM":
                    var c00 = ParseAsVnFloat(parameters.Dequeue());
                    var c10 = ParseAsVnFloat(parameters.Dequeue());
                    var c20 = ParseAsVnFloat(parameters.Dequeue());
                    var c01 = ParseAsVnFloat(parameters.Dequeue());
                    var c11 = ParseAsVnFloat(parameters.Dequeue());
                    var c21 = ParseAsVnFloat(parameters.Dequeue());
                    var c02 = ParseAsVnFloat(parameters.Dequeue());
                    var c12 = ParseAsVnFloat(parameters.Dequeue());
                    var c22 = ParseAsVnFloat(parameters.Dequeue());

                    // The nine DCM values arrive column by column: the first three fill column 0
                    // (c00, c10, c20), the next three column 1, the last three column 2. The
                    // register reads of matrices further down take their values row by row
                    // instead, so neither order may be copied onto the other.
                    var dcmMatrixInt = new double[3, 3];
                    dcmMatrixInt[0, 0] = c00;
                    dcmMatrixInt[0, 1] = c01;
                    dcmMatrixInt[0, 2] = c02;
                    dcmMatrixInt[1, 0] = c10;
                    dcmMatrixInt[1, 1] = c11;
                    dcmMatrixInt[1, 2] = c12;
                    dcmMatrixInt[2, 0] = c20;
                    dcmMatrixInt[2, 1] = c21;
                    dcmMatrixInt[2, 2] = c22;
                    var dcmMatrix = new Dcm(dcmMatrixInt);

                    // Firmware versions prior to 1.1.143 report the matrix transposed.
                    if (FirmwareVersion.CompareTo(new Version(1, 1, 143, 0)) < 0)
                        dcmMatrix = dcmMatrix.Transpose();

                    parsedData.Dcm = dcmMatrix;

                    break;
                case "VNMAG":
                    parsedData.Magnetic = ExtractVector3Float(parameters);
                    break;
                case "VNACC":
                    parsedData.Acceleration = ExtractVector3Float(parameters);
                    break;
                case "VNGYR":
                    parsedData.AngularRate = ExtractVector3Float(parameters);
                    break;
                case "VNMAR":
                    parsedData.Magnetic = ExtractVector3Float(parameters);
                    parsedData.Acceleration = ExtractVector3Float(parameters);
                    parsedData.AngularRate = ExtractVector3Float(parameters);
                    break;
                case "VNYMR":
                    parsedData.YawPitchRoll = ExtractYawPitchRoll(parameters);
                    parsedData.Magnetic = ExtractVector3Float(parameters);
                    parsedData.Acceleration = ExtractVector3Float(parameters);
                    parsedData.AngularRate = ExtractVector3Float(parameters);
                    break;
                case "VNYCM":
                    parsedData.YawPitchRoll = ExtractYawPitchRoll(parameters);
                    parsedData.Magnetic = ExtractVector3Float(parameters);
                    parsedData.Acceleration = ExtractVector3Float(parameters);
                    parsedData.AngularUncompensated = ExtractVector3Float(parameters);
                    // The sensor's Celsius reading is stored in Kelvin: 25.0 becomes 298.15. The
                    // same conversion is applied in the VNCMV and VNIMU cases.
                    parsedData.Temperature = MConv.CelsiusToKelvin(ParseAsVnFloat(parameters.Dequeue()));
                    break;
                case "VNYBA":
                    parsedData.YawPitchRoll = ExtractYawPitchRoll(parameters);
                    parsedData.LinearAccelerationBody = ExtractVector3Float(parameters);
                    parsedData.AngularRate = ExtractVector3Float(parameters);
                    break;
                case "VNYIA":
                    parsedData.YawPitchRoll = ExtractYawPitchRoll(parameters);
                    parsedData.LinearAccelerationNed = ExtractVector3Float(parameters);
                    parsedData.AngularRate = ExtractVector3Float(parameters);
                    break;
                case "VNICM":
                    parsedData.YawPitchRoll = ExtractYawPitchRoll(parameters);
                    parsedData.Magnetic = ExtractVector3Float(parameters);
                    parsedData.Acceleration = ExtractVector3Float(parameters);
                    parsedData.AngularUncompensated = ExtractVector3Float(parameters);
                    break;
                case "VNRAW":
                    parsedData.MagnetometerRawVoltage = ExtractVector3Float(parameters);
                    parsedData.AccelerometerRawVoltage = ExtractVector3Float(parameters);
                    parsedData.GyroRawVoltage = ExtractVector3Float(parameters);
                    parsedData.TemperatureRawVoltage = ParseAsVnFloat(parameters.Dequeue());
                    break;
                case "VNCMV":
                    parsedData.Magnetic = ExtractVector3Float(parameters);
                    parsedData.Acceleration = ExtractVector3Float(parameters);
                    parsedData.AngularUncompensated = ExtractVector3Float(parameters);
                    parsedData.Temperature = MConv.CelsiusToKelvin(ParseAsVnFloat(parameters.Dequeue()));
                    break;
                case "VNSTV":
                    parsedData.Quaternion = new Quaternion(ExtractVectorF4(parameters, 4));
                    parsedData.GyroBiasEstimate = ExtractVector3Float(parameters);
                    break;
                case "VNCOV":
                    // In this case the covariance is the diagonal covariance matrix elements.
                    parsedData.QuaternionVariance = ExtractVector3Float(parameters);
                    parsedData.GyroBiasVariance = ExtractVector3Float(parameters);
                    break;
                case "VNIMU":
                    parsedData.Magnetic = ExtractVector3Float(parameters);
                    parsedData.Acceleration = ExtractVector3Float(parameters);
                    parsedData.AngularUncompensated = ExtractVector3Float(parameters);
                    parsedData.Temperature = MConv.CelsiusToKelvin(ParseAsVnFloat(parameters.Dequeue()));
                    parsedData.Pressure = ParseAsVnFloat(parameters.Dequeue());
                    break;
                case "VNGPS":
                    parsedData.GpsTow = ParseAsVnDouble(parameters.Dequeue());
                    parsedData.GpsWeek = ParseAsVnUInt16(parameters.Dequeue());
                    parsedData.GpsFix = (CompositeData.GpsFixType)ParseAsVnUInt8(parameters.Dequeue());
                    parsedData.GpsNumSats = ParseAsVnUInt8(parameters.Dequeue());
                    parsedData.GpsPositionLla = ExtractVector3Double(parameters);
                    parsedData.GpsVelocityNed = ExtractVector3Float(parameters);
                    parsedData.GpsPositionUncertaintyNed = ExtractVector3Float(parameters);
                    parsedData.GpsVelocityUncertainty = ParseAsVnFloat(parameters.Dequeue());
                    parsedData.GpsTimeUncertainty = ParseAsVnFloat(parameters.Dequeue());
                    break;
                case "VNINS":
                    parsedData.GpsTow = ParseAsVnDouble(parameters.Dequeue());
                    parsedData.GpsWeek = ParseAsVnUInt16(parameters.Dequeue());
                    // The status arrives as hex text and is turned into a number before
                    // InsStatus.Parse sees it: "0A1F" gives 2591.
                    parsedData.InsStatus = InsStatus.Parse(ParseAsVnX2(parameters.Dequeue()));
                    parsedData.YawPitchRoll = ExtractYawPitchRoll(parameters);
                    parsedData.EstimatedPositionLla = ExtractVector3Double(parameters);
                    parsedData.EstimatedVelocityNed = ExtractVector3Float(parameters);
                    parsedData.EstimatedAttitudeUncertainty = ParseAsVnFloat(parameters.Dequeue());
                    parsedData.EstimatedPositionUncertainty = ParseAsVnFloat(parameters.Dequeue());
                    parsedData.EstimatedVelocityUncertainty = ParseAsVnFloat(parameters.Dequeue());
                    break;
                case "VNGPE":
                    parsedData.GpsTow = ParseAsVnDouble(parameters.Dequeue());
                    parsedData.GpsWeek = ParseAsVnUInt16(parameters.Dequeue());
                    parsedData.GpsFix = (CompositeData.GpsFixType)ParseAsVnUInt8(parameters.Dequeue());
                    parsedData.GpsNumSats = ParseAsVnUInt8(parameters.Dequeue());
                    parsedData.GpsPositionEcef = ExtractVector3Double(parameters);
                    parsedData.GpsVelocityEcef = ExtractVector3Float(parameters);
                    parsedData.GpsPositionAccuracyEcef = ExtractVector3Float(parameters);
                    parsedData.GpsVelocityUncertainty = ParseAsVnFloat(parameters.Dequeue());
                    parsedData.GpsTimeUncertainty = ParseAsVnFloat(parameters.Dequeue());
                    break;
                case "VNINE":
                    parsedData.GpsTow = ParseAsVnDouble(parameters.Dequeue());
                    parsedData.GpsWeek = ParseAsVnUInt16(parameters.Dequeue());
                    parsedData.InsStatus = InsStatus.Parse(ParseAsVnX2(parameters.Dequeue()));
                    parsedData.YawPitchRoll = ExtractYawPitchRoll(parameters);
                    parsedData.EstimatedPositionEcef = ExtractVector3Double(parameters);
                    parsedData.EstimatedVelocityEcef = ExtractVector3Float(parameters);
                    parsedData.EstimatedAttitudeUncertainty = ParseAsVnFloat(parameters.Dequeue());
                    parsedData.EstimatedPositionUncertainty = ParseAsVnFloat(parameters.Dequeue());
                    parsedData.EstimatedVelocityUncertainty = ParseAsVnFloat(parameters.Dequeue());
                    break;
                case "VNISL":
                    parsedData.YawPitchRoll = ExtractYawPitchRoll(parameters);
                    parsedData.EstimatedPositionLla = ExtractVector3Double(parameters);
                    parsedData.EstimatedVelocityNed = ExtractVector3Float(parameters);
                    parsedData.Acceleration = ExtractVector3Float(parameters);
                    parsedData.AngularRate = ExtractVector3Float(parameters);
                    break;
                case "VNISE":
                    parsedData.YawPitchRoll = ExtractYawPitchRoll(parameters);
                    parsedData.EstimatedPositionEcef = ExtractVector3Double(parameters);
                    parsedData.EstimatedVelocityEcef = ExtractVector3Float(parameters);
                    parsedData.Acceleration = ExtractVector3Float(parameters);
                    parsedData.AngularRate = ExtractVector3Float(parameters);
                    break;
                case "VNDTV":
                    parsedData.DeltaTime = ParseAsVnFloat(parameters.Dequeue());
                    parsedData.DeltaTheta = ExtractVector3Float(parameters);
                    parsedData.DeltaVelocity = ExtractVector3Float(parameters);
                    break;
                // A header with no case here is not recognized, so nothing is stored or published.
                default:
                    return false;
            }

            // Process optional timestamp.
            if (parameters.Count > 0)
            {
                // Only one element after the fixed fields is examined. If it starts with T, the
                // rest is parsed as the onboard timer: "T12345" gives 12345. Any other leftover
                // element is ignored. A T followed by non-digits makes int.Parse throw.
                var optionalTimestamp = parameters.Dequeue();

                if (optionalTimestamp.StartsWith("T"))
                {
                    parsedData.OnboardTimer = int.Parse(optionalTimestamp.Substring(1));
                }
            }

            // Successfully parsed!
            return true;
        }

        /// <summary>
        /// Extracts the float(4) value representing the YawPitchRoll.
        /// </summary>
        /// <param name="valQ">The list of string values to extract from.</param>
        /// <returns>YawPitchRoll value containing the values converted from degrees to radians.</returns>
        protected YawPitchRoll ExtractYawPitchRoll(Queue<String> valQ)
        {
            // Yaw, pitch and roll arrive in degrees, in that order, and are stored in radians: 90
            // becomes about 1.5708.
            return new YawPitchRoll(new double[]
                                        {
                                            MConv.DegsToRads(ParseAsVnFloat(valQ.Dequeue())),
                                            MConv.DegsToRads(ParseAsVnFloat(valQ.Dequeue())),
                                            MConv.DegsToRads(ParseAsVnFloat(valQ.Dequeue()))
                                        });
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Utility method to ensure that we dispose of any used resources if user did not call Disconnect()
        /// manually before connection object is destoryed.
        /// </summary>
        ~VnDevice()
        {
            // Passes false, so the finalizer thread never touches the reader or the port.
            Dispose(false);
        }

        /// <summary>
        /// Ensures that the sensor object is connected to a TorteDex sensor.
        /// </summary>
        protected void EnsureConnected()
        {
            // Connection is judged only by the command reader being present.
            if (!IsConnected) throw new InvalidOperationException("TorteDex device must be connected first.");
        }

        /// <summary>
        /// Turns the returned series of strings into a Vector of Float(4) values.
        /// </summary>
        /// <param name="valStr">The value to convert to the Vector of Float(4).</param>
        /// <param name="dim">The dimension of the vector to produce.</param>
        /// <returns>A Float(4) Vector3f of the values.</returns>
        protected static Vector ExtractVectorF4(Queue<String> valStr, int dim)
        {
            // Each value is parsed at float precision and then widened to double, so digits beyond
            // float precision are lost.
            var vector = new List<double>();
            for (int i = 0; i < dim; i++)
                vector.Add(ParseAsVnFloat(valStr.Dequeue()));

            return new Vector(vector);
        }

        /// <summary>
        /// Breaks down packet into components.
        /// </summary>
        /// <param name="packet">Packet to be broken down.</param>
        /// <returns>A array of all broken down packet components.</returns>
        protected Queue<String> SplitPacketAndRemove(String packet)
        {
            // Drops the first two parts, the command name and the register number. From a reply to
            // "VNRRG,21", only the values after 21 remain. Callers read fields from the front of
            // the returned queue in register order.
            var splitString = new Queue<string>(VnAsciiPacket.SplitPacket(packet));
            splitString.Dequeue();
            splitString.Dequeue();

            return splitString;
        }

        /// <summary>
        /// Extracts a byte from a Queue{string}.
        /// </summary>
        /// <param name="valStr">String containing a byte value. </param>
        protected static Byte ExtractUInt8(Queue<String> valStr)
        {
            return ParseAsVnUInt8(valStr.Dequeue());
        }

        /// <summary>
        /// Extracts a UInt16 from a Queue{string}.
        /// </summary>
        /// <param name="valStr">String containing a UInt16value. </param>
        protected static UInt16 ExtractUInt16(Queue<String> valStr)
        {
            return ParseAsVnUInt16(valStr.Dequeue());
        }

        /// <summary>
        /// Extracts a UInt32 from a Queue{string}.
        /// </summary>
        /// <param name="valStr">String containing a UInt32value. </param>
        protected static UInt32 ExtractUInt32(Queue<String> valStr)
        {
            return ParseAsVnUInt32(valStr.Dequeue());
        }

        /// <summary>
        /// Extracts a float from a Queue{string}.
        /// </summary>
        /// <param name="valStr">String containing a float value. </param>
        protected static float ExtractFloat(Queue<String> valStr)
        {
            return ParseAsVnFloat(valStr.Dequeue());
        }

        /// <summary>
        /// Extracts a double from a Queue{string}.
        /// </summary>
        /// <param name="valStr">String containing a double value. </param>
        protected static double ExtractDouble(Queue<String> valStr)
        {
            return ParseAsVnDouble(valStr.Dequeue());
        }

        /// <summary>
        /// Extracts a Vector3 from a Queue{string}.
        /// </summary>
        /// <param name="valStr">String containing a Vector3 value. </param>
        protected static Vector3 ExtractVector3Float(Queue<String> valStr)
        {
            // Three values in X, Y, Z order, each parsed at float precision.
            return new Vector3(ParseAsVnFloat(valStr.Dequeue()), ParseAsVnFloat(valStr.Dequeue()), ParseAsVnFloat(valStr.Dequeue()));
        }

        /// <summary>
        /// Extracts a Vector3Double from a Queue{string}.
        /// </summary>
        /// <param name="valStr">String containing a Vector3Double value. </param>
        protected static Vector3 ExtractVector3Double(Queue<String> valStr)
        {
            // Same order as ExtractVector3Float but at double precision. The position fields (LLA,
            // ECEF, reference-model position) are read with this one.
            return new Vector3(ParseAsVnDouble(valStr.Dequeue()), ParseAsVnDouble(valStr.Dequeue()), ParseAsVnDouble(valStr.Dequeue()));
        }
        #endregion

        #region Private and Internal Methods
        /// <summary>
        /// Due to issues in firmware version 1.1.141 and earlier, allows us to maintain proper io tools compatibility
        /// with the fix firmware version. This funciton is only valid for the VN-100 hardware and should be
        /// ignored on other hardware.
        /// </summary>
        /// <returns>True, causes high level function to alter the provided code to mimic the old state, else false.</returns>
        private bool ShouldMimicEarlierVersionOfSyncInModeEnum()
        {
            return IsVn100 && FirmwareVersion.CompareTo(new Version(0, 0, 0, 0)) != 0 && FirmwareVersion.CompareTo(new Version(1, 1, 141, 0)) < 0;
        }

        /// <summary>
        /// Converts a string to a positive 32-bit decimal integer.
        /// </summary>
        public static bool TryParse(string s, out uint result)
        {
            // Returns false instead of throwing for text that is not a uint, such as "-1" or
            // "4294967296". UsaCulture keeps the result independent of the host culture.
            return UInt32.TryParse(s, NumberStyles.Integer, UsaCulture, out result);
        }

        /// <summary>
        /// Converts a double to a string formatted as a TorteDex sensor expects.
        /// </summary>
        /// <param name="d">The value to format.</param>
        /// <param name="format">The format to use.</param>
        /// <returns>The number formatted to a string.</returns>
        public static string DoubleToDeviceString(double d, string format)
        {
            // Uses UsaCulture, so the decimal point is '.' on any host. The register setters pass
            // VnAsciiPacket.SinglePointFormat, the same seven-digit signed form as
            // ToDeviceString(float).
            return d.ToString(format, UsaCulture);
        }

        /// <summary>
        /// Converts a double to a string formatted as a TorteDex sensor expects.
        /// </summary>
        /// <param name="d">The value to format.</param>
        /// <returns>The number formatted to a string.</returns>
        public static string ToDeviceString(double d)
        {
            // The two-section format always gives an explicit sign and eleven significant digits:
            // 9.79375 becomes "+9.7937500000E+00" and -0.5 becomes "-5.0000000000E-01". Zero takes
            // the first section: "+0.0000000000E+00".
            return d.ToString(VnAsciiPacket.DoublePointFormat, UsaCulture);
        }

        /// <summary>
        /// Converts a float to a string formatted as a TorteDex sensor expects.
        /// </summary>
        /// <param name="d">The value to format.</param>
        /// <returns>The number formatted to a string.</returns>
        public static string ToDeviceString(float d)
        {
            // Float form with seven significant digits and an explicit sign: 1234.5 becomes
            // "+1.234500E+03" and -9.79375 becomes "-9.793750E+00".
            return d.ToString(VnAsciiPacket.SinglePointFormat, UsaCulture);
        }       
        #endregion
        #region Protected methods.

        /// <summary>
        /// Used to determine device specific custom version of the hardware.
        /// </summary>
        /// <param name="versionString">String to convert.</param>
        /// <returns>
        /// The custom version data, <c>null</c> if this hardware version does not use a custom version.
        /// </returns>
        protected virtual Version DetermineCustomVersion(string versionString)
        {
            return null; // Default for no custom version implementation provided.
        }

        /// <summary>
        /// Determines if the hardware currently supports multiple serial ports or not.
        /// </summary>
        /// <returns>True if hardware can use serial port 2, else false.</returns>
        protected virtual bool IsMultipleSerialPortsSupported()
        {
            // An override that returns false makes every overload taking a serial port index throw
            // InvalidOperationException before any command is sent.
            return true;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Determines if the baudrate is supported by the sensor hardware.
        /// </summary>
        /// <param name="baudrate">The baudrate to test.</param>
        /// <returns>True of supported, else false.</returns>
        private bool IsBaudrateSupported(int baudrate)
        {
            // Exact match against SupportedBaudrates: 115200 passes, 14400 fails.
            foreach (var baud in SupportedBaudrates)
            {
                // Found a matching baudrate, it is supported!
                if (baud == baudrate) return true;
            }

            return false;   // Not supported, ERROR!
        }

        /// <summary>
        /// Ensures that the provided list of data is valid else it throws an exception.
        /// </summary>
        /// <param name="baudrate">The baudrate to check the state of.</param>
        private void EnsureBaudrateIsValid(int baudrate)
        {
            if (!IsBaudrateSupported(baudrate))
                throw new ArgumentException(string.Format("The baudrate '{0}' is invalid for the TorteDex device.", baudrate));
        }

        /// <summary>
        /// Ensures that the desired serial port index is valid.
        /// </summary>
        /// <param name="serialPortIndex">Index of the serial port.</param>
        private static void EnsureValidSerialPortIndex(int serialPortIndex)
        {
            // Port indices start at 1. Only 1 and 2 are accepted; 0 or 3 throws ArgumentException.
            if (serialPortIndex != 1 && serialPortIndex != 2)
                throw new ArgumentException("Invalid option for the serial port.", "serialPort");
        }

        /// <summary>
        /// Ensures that serial port 2 is supported by the sensor hardware.
        /// </summary>
        private void EnsureMultipleSerialPortsSupported()
        {
            if (!IsMultipleSerialPortsSupported())
                throw new InvalidOperationException("The hardware does not support multiple serial ports.");
        }

        /// <summary>
        /// Ensures that the sensor hardware supports the provided async data output frequency.
        /// </summary>
        /// <param name="frequency">The frequency to test.</param>
        private static void EnsureAsyncDataOuputFrequencyIsValid(int frequency)
        {
            // Exact match against SupportedAsyncOutputDataFrequencies: 25 passes, 30 throws
            // ArgumentException.
            foreach (var freq in SupportedAsyncOutputDataFrequencies)
            {
                // Frequency is valid!
                if (freq == frequency) return;
            }

            throw new ArgumentException(string.Format("The async output data frequency '{0} Hz' is invalid for the TorteDex device.", frequency));
        }
        #endregion

        #region EventArgs

        /// <summary>
        /// The event arguments provided when an async error code is recieved.
        /// </summary>
        public class AsyncErrorReceivedEventArgs : EventArgs
        {
            /// <summary>
            /// Gets or sets the error code.
            /// </summary>
            public int ErrorCode { get; set; }

            /// <summary>
            /// Gets or sets the timestamp that the data was taken.
            /// </summary>
            /// <remarks>Timestamp is a property for legacy reasons.</remarks>
            public DateTime Timestamp { get; set; }

            /// <summary>
            /// Default constructor for <see cref="AsyncErrorReceivedEventArgs"/>.
            /// </summary>
            /// <param name="errorCode">The error code observed.</param>
            /// <param name="timestamp">The timestamp for when the error occurred.</param>
            public AsyncErrorReceivedEventArgs(int errorCode, DateTime timestamp)
            {
                this.ErrorCode = errorCode;
                Timestamp = timestamp;
            }
        }

        /// <summary>
        /// Event arguments for when async data is receieved from the sensor.
        /// </summary>
        public class AsyncDataReceivedEventArgs : EventArgs
        {
            /// <summary>
            /// Gets or sets the data received.
            /// </summary>
            public CompositeData Data { get; set; }

            /// <summary>
            /// Constructor for <see cref="AsyncDataReceivedEventArgs"/>.
            /// </summary>
            /// <param name="cd">The value to assign</param>
            public AsyncDataReceivedEventArgs(CompositeData cd)
            {
                Data = cd;
            }
        }
        #endregion
        /// <summary>
        /// Adds attribute to async output module templates.
        /// </summary>
        protected class AsyncOutputHeaderAttribute : Attribute
        {
            /// <summary>
            /// Gets or sets the ascii async output type header for <see cref="VnDevice.AsyncOutputType"/>.
            /// </summary>
            public string AsyncOuputHeader { get; set; }

            /// <summary>
            /// Constructor sets default values of the asyncOutputHeader.
            /// </summary>
            /// <param name="asyncOutputHeader">The async output string header.</param>
            public AsyncOutputHeaderAttribute(string asyncOutputHeader)
            {
                // ProcessConnectedVnSerialPort reads this text through AsyncOuputHeader, spelled
                // as it stands.
                AsyncOuputHeader = asyncOutputHeader;
            }
        }

        #region Public Methods

        #region Event from API
        /// <summary>
        /// Occurs when the magnetometer compensation has been set.
        /// </summary>
        public event EventHandler<MagHsiSetEventArgs> MagHsiSet;

        /// <summary>
        /// Raised by SetMagnetometerCompensation with the values it sent.
        /// </summary>
        private void OnMagHsiSet(Matrix c, Vector b)
        {
            if (MagHsiSet != null)
                MagHsiSet(this, new MagHsiSetEventArgs(c, b));
        }

        /// <summary>
        /// Event arguments for the case when HSI correction is performed.
        /// </summary>
        public class MagHsiSetEventArgs : EventArgs
        {
            /// <summary>
            /// Gets or sets the calculated magnetic calibration matrix c.
            /// </summary>
            public Matrix C { get; set; }

            /// <summary>
            /// Gets or sets the magnetometer offset vector.
            /// </summary>
            public Vector B { get; set; }

            /// <summary>
            /// Default constructor for <see cref="MagHsiSetEventArgs"/>.
            /// </summary>
            /// <param name="c">The calculated magnetic calibration matrix.</param>
            /// <param name="b">The norecalculated magnetometer offset vector.</param>
            public MagHsiSetEventArgs(Matrix c, Vector b)
            {
                C = c;
                B = b;
            }
        }
        #endregion

        #region Register 21
        /// <summary>
        /// Acquires the current set of reference vectors.
        /// </summary>
        /// <param name="magVector">The output magnetometer reference vector.</param>
        /// <param name="gravityVector">The output gravity reference vector.</param>
        public void GetMagneticAndGravityReferenceVectors(out Vector3 magVector, out Vector3 gravityVector)
        {
            // Six floats: the magnetic vector first, then gravity, each in X, Y, Z order.
            var result = PerformTransaction("VNRRG,21", true, "VNRRG,21");

            var extract = SplitPacketAndRemove(result);

            magVector = ExtractVector3Float(extract);
            gravityVector = ExtractVector3Float(extract);
        }

        /// <summary>
        /// Sets the current set of reference vectors.
        /// </summary>
        /// <param name="magVector">The input magnetometer reference vector.</param>
        /// <param name="gravityVector">The input gravity reference vector.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetMagneticAndGravityReferenceVectors(Vector3 magVector, Vector3 gravityVector, bool waitForReply = true)
        {
            // Written in the order GetMagneticAndGravityReferenceVectors reads them: magnetic X,
            // Y, Z, then gravity X, Y, Z.
            var cmdStr = string.Format("VNWRG,21,{0},{1},{2},{3},{4},{5}",
                DoubleToDeviceString(magVector[0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(magVector[1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(magVector[2], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(gravityVector[0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(gravityVector[1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(gravityVector[2], VnAsciiPacket.SinglePointFormat));

            PerformTransaction(cmdStr, waitForReply, "VNWRG,21");
        }

        #endregion

        #region Register 83
        /// <summary>
        /// Acquire the reference vector configuratin register information.
        /// </summary>
        /// <param name="useMagModel">Indicates whether to use the World Magnetic Model to update the magnetic reference vector.</param>
        /// <param name="useGravityModel">Indicates whether to use the World Gravity Model to update the gravity reference vector.</param>
        /// <param name="recalcThreshold">The allowable distance traveled (in meters) before the reference vectors are
        /// recalculated using the World Magnetic and Gravity Models.</param>
        /// <param name="year">The year used to update the reference vectors rather than using the onboard time.</param>
        /// <param name="lla">The latitude, longitude, and altitude used in the World Magnetic and Gravity Models.</param>
        public void GetReferenceVectorConfiguration(out byte useMagModel, out byte useGravityModel, out uint recalcThreshold, out float year, out Vector3 lla)
        {
            var result = PerformTransaction("VNRRG,83", true, "VNRRG,83");
            var extract = SplitPacketAndRemove(result);

            useMagModel = ExtractUInt8(extract);
            useGravityModel = ExtractUInt8(extract);
            // The two reserved values are read and discarded to keep the later fields aligned. The
            // setter writes 0 in both places.
            var reserved1 = ExtractUInt8(extract);
            var reserved2 = ExtractUInt8(extract);
            recalcThreshold = ExtractUInt32(extract);
            year = ExtractFloat(extract);
            // The position is parsed at double precision, the year at float precision.
            lla = ExtractVector3Double(extract);
        }

        /// <summary>
        /// Sets the reference vector configuration register information.
        /// </summary>
        /// <param name="useMagModel">Indicates whether to use the World Magnetic Model to update the magnetic reference vector.</param>
        /// <param name="useGravityModel">Indicates whether to use the World Gravity Model to update the gravity reference vector.</param>
        /// <param name="recalcThreshold">The allowable distance traveled (in meters) before the reference vectors are
        /// recalculated using the World Magnetic and Gravity Models.</param>
        /// <param name="year">The year used to update the reference vectors rather than using the onboard time.</param>
        /// <param name="lla">The latitude, longitude, and altitude used in the World Magnetic and Gravity Models.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetReferenceVectorConfiguration(byte useMagModel, byte useGravityModel, uint recalcThreshold, float year, Vector3 lla, bool waitForReply = true)
        {
            // The literal 0,0 fills the two reserved positions that the getter skips. Year and
            // position go out through ToDeviceString.
            var cmdStr = String.Format("VNWRG,83,{0},{1},0,0,{2},{3},{4},{5},{6}", useMagModel, useGravityModel,
                recalcThreshold, ToDeviceString(year), ToDeviceString(lla.X), ToDeviceString(lla.Y), ToDeviceString(lla.Z));
            PerformTransaction(cmdStr, waitForReply, "VNWRG,83");
        }
        #endregion

        #region Register 8
        /// <summary>
        /// Acquires the asynchronous data output type concurrently with a polling request of
        /// what is likely to be the current measured attitude (yaw, pitch, roll).
        /// </summary>
        /// <returns>The current YawPitchRoll solution..</returns>
        public YawPitchRoll GetYawPitchRoll()
        {
            var result = PerformTransaction("VNRRG,8", true, "VNRRG,8");
            var extract = SplitPacketAndRemove(result);

            return ExtractYawPitchRoll(extract);
        }

        /// <summary>
        /// Acquires all the sensor data which would come at the YawPitchRoll async output type.
        /// </summary>
        /// <returns>Container containing the output data.</returns>
        public CompositeData GetYawPitchRollAsCompositeData()
        {
            var ypr = GetYawPitchRoll();
            // Only YawPitchRoll is filled; every other field keeps its default.
            return new CompositeData
                    {
                        YawPitchRoll = ypr
                    };
        }
        #endregion

        #region Register 9
        /// <summary>
        /// Acquires the asynchronous data output type concurrently with a polling request of Quaternion.
        /// </summary>
        /// <returns>The current attitude quaternion solution.</returns>
        public Quaternion GetAttitudeQuaternion()
        {
            var result = PerformTransaction("VNRRG,9", true, "VNRRG,9");
            var outputVector = SplitPacketAndRemove(result);

            return new Quaternion(ExtractVectorF4(outputVector, 4));
        }

        #endregion

        #region Register 15
        /// <summary>
        /// Acquires the Quaternion, Magnetic, Acceleration, and Angular rates concurrently with a polling request of
        /// these values.
        /// </summary>
        /// <returns>The sensor measurements to acquire.</returns>
        public CompositeData GetQuaternionMagneticAccelerationAndAngularRates()
        {
            var result = PerformTransaction("VNRRG,15", true, "VNRRG,15");
            var extract = SplitPacketAndRemove(result);

            var packet = new CompositeData
                {
                    Quaternion = new Quaternion(ExtractVectorF4(extract, 4)),
                    Magnetic = ExtractVector3Float(extract),
                    Acceleration = ExtractVector3Float(extract),
                    AngularRate = ExtractVector3Float(extract)
                };

            return packet;
        }
        #endregion

        #region Register 17
        /// <summary>
        /// Acquires the asynchronous data output type concurrently with a polling request of a magnetic measurement.
        /// </summary>
        /// <returns>The current measured magnetic field vector.</returns>
        public Vector3 GetMagnetic()
        {
            var result = PerformTransaction("VNRRG,17", true, "VNRRG,17");
            var extract = SplitPacketAndRemove(result);

            return ExtractVector3Float(extract);
        }

        /// <summary>
        /// Acquires all the sensor data which would come at the GetMagnetic async output type.
        /// </summary>
        /// <returns>Container containing the output data.</returns>
        public CompositeData GetMagneticAsCompositeData()
        {
            var cur = GetMagnetic();
            return new CompositeData
            {
                Magnetic = cur
            };
        }
        #endregion

        #region Register 18
        /// <summary>
        /// Acquires the asynchronous data output type concurrently with a polling request of an acceleration measurement.
        /// </summary>
        /// <returns>The current measured acceleration vector.</returns>
        public Vector3 GetAcceleration()
        {
            var result = PerformTransaction("VNRRG,18", true, "VNRRG,18");
            var extract = SplitPacketAndRemove(result);

            return ExtractVector3Float(extract);
        }

        /// <summary>
        /// Acquires all the sensor data which would come at the Acceleration async output type.
        /// </summary>
        /// <returns>Container containing the output data.</returns>
        public CompositeData GetAccelerationAsCompositeData()
        {
            var cur = GetAcceleration();
            return new CompositeData
            {
                Acceleration = cur
            };
        }
        #endregion

        #region Register 19
        /// <summary>
        /// Acquires the asynchronous data output type concurrently with a polling request of angular rates.
        /// </summary>
        /// <returns>The angular rates measured in rad/s.</returns>
        public Vector3 GetAngularRates()
        {
            var result = PerformTransaction("VNRRG,19", true, "VNRRG,19");
            var extract = SplitPacketAndRemove(result);

            return ExtractVector3Float(extract);
        }

        /// <summary>
        /// Acquires all the sensor data which would come at the AngularRates async output type.
        /// </summary>
        /// <returns>Container containing the output data.</returns>
        public CompositeData GetAngularRatesAsCompositeData()
        {
            var cur = GetAngularRates();
            return new CompositeData
            {
                AngularRate = cur
            };
        }
        #endregion

        #region Register 20
        /// <summary>
        /// Acquires the Magnetic, Acceleration, and Angular rates concurrently with a polling request of these values.
        /// </summary>
        /// <returns>The sensor measurements to acquire.</returns>
        public CompositeData GetMagneticAccelerationAndAngularRates()
        {
            var result = PerformTransaction("VNRRG,20", true, "VNRRG,20");
            var extract = SplitPacketAndRemove(result);

            var packet = new CompositeData
                {
                    Magnetic = ExtractVector3Float(extract),
                    Acceleration = ExtractVector3Float(extract),
                    AngularRate = ExtractVector3Float(extract)
                };

            return packet;
        }
        #endregion

        #region Register 22
        /// <summary>
        /// Acquires the current set of filter measurement variance related parameters.
        /// </summary>
        /// <param name="angularWalkVariance">The angular walk variance.</param>
        /// <param name="angularVariance">The angular rate variance.</param>
        /// <param name="magVariance">The magnetic variance.</param>
        /// <param name="accelVariance">The acceleration variance.</param>
        public void GetFilterMeasurementsVarianceParameters(out float angularWalkVariance, out Vector3 angularVariance, out Vector3 magVariance, out Vector3 accelVariance)
        {
            var result = PerformTransaction("VNRRG,22", true, "VNRRG,22");
            var extract = SplitPacketAndRemove(result);

            angularWalkVariance = ParseAsVnFloat(extract.Dequeue());
            angularVariance = ExtractVector3Float(extract);
            magVariance = ExtractVector3Float(extract);
            accelVariance = ExtractVector3Float(extract);
        }

        /// <summary>
        /// Sets the current set of filter measurement variance related parameters.
        /// </summary>
        /// <param name="angularWalkVariance">The angular walk variance.</param>
        /// <param name="angularVariance">The angular rate variance.</param>
        /// <param name="magVariance">The magnetic variance.</param>
        /// <param name="accelVariance">The acceleration variance.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetFilterMeasurementsVarianceParameters(float angularWalkVariance, Vector angularVariance, Vector magVariance, Vector accelVariance, bool waitForReply = true)
        {
            // Ten values in the order the getter reads them: angular walk, then the angular rate,
            // magnetic and acceleration vectors.
            PerformTransaction(String.Format("VNWRG,22,{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}",
                DoubleToDeviceString(angularWalkVariance, VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(angularVariance[0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(angularVariance[1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(angularVariance[2], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(magVariance[0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(magVariance[1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(magVariance[2], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(accelVariance[0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(accelVariance[1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(accelVariance[2], VnAsciiPacket.SinglePointFormat)), waitForReply, "VNWRG,22");
        }
        #endregion

        #region Register 23
        /// <summary>
        /// Acquires the current magnetometer calibration parameters.
        /// </summary>
        /// <param name="sMatrix">3x3 compensation matrix.</param>
        /// <param name="mVector">3x1 hard-iron compensation vector.</param>
        public void GetMagnetometerCompensation(out Matrix sMatrix, out Vector mVector)
        {
            var result = PerformTransaction("VNRRG,23", true, "VNRRG,23");
            var extract = SplitPacketAndRemove(result);

            // Values come row by row, so the first three form row 0. The VNDCM async packet is
            // column first instead.
            var c00 = ParseAsVnFloat(extract.Dequeue());
            var c01 = ParseAsVnFloat(extract.Dequeue());
            var c02 = ParseAsVnFloat(extract.Dequeue());
            var c10 = ParseAsVnFloat(extract.Dequeue());
            var c11 = ParseAsVnFloat(extract.Dequeue());
            var c12 = ParseAsVnFloat(extract.Dequeue());
            var c20 = ParseAsVnFloat(extract.Dequeue());
            var c21 = ParseAsVnFloat(extract.Dequeue());
            var c22 = ParseAsVnFloat(extract.Dequeue());

            sMatrix = new Matrix(new double[,] { { c00, c01, c02 }, { c10, c11, c12 }, { c20, c21, c22 } });
            mVector = ExtractVector3Float(extract);
        }

        /// <summary>
        /// Sets the current magnetometer calibration parameters.
        /// </summary>
        /// <param name="sMatrix">3x3 compensation matrix.</param>
        /// <param name="mVector">3x1 hard-iron compensation vector.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetMagnetometerCompensation(Matrix sMatrix, Vector mVector, bool waitForReply = true)
        {
            // Written row by row, matching GetMagnetometerCompensation.
            PerformTransaction(String.Format("VNWRG,23,{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11}",
                DoubleToDeviceString(sMatrix[0, 0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(sMatrix[0, 1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(sMatrix[0, 2], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(sMatrix[1, 0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(sMatrix[1, 1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(sMatrix[1, 2], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(sMatrix[2, 0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(sMatrix[2, 1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(sMatrix[2, 2], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(mVector[0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(mVector[1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(mVector[2], VnAsciiPacket.SinglePointFormat)), waitForReply, "VNWRG,23");

            // Raised right after the write. With waitForReply false the sensor has not
            // acknowledged the values when handlers run. With true, a transaction that throws
            // leaves the event unraised.
            OnMagHsiSet(sMatrix, mVector);
        }
        #endregion

        #region Register 24
        /// <summary>
        /// Acquires the current set of filter active tuning related parameters.
        /// </summary>
        /// <param name="magDistGain">The magnetic disturbance gain.</param>
        /// <param name="accelDistGain">The acceleration disturbance gain.</param>
        /// <param name="magDistMem">The magnetic disturbance memory.</param>
        /// <param name="accelDistMem">The acceleration disturbance memory.</param>
        public void GetFilterActiveTuningParameters(out float magDistGain, out float accelDistGain, out float magDistMem, out float accelDistMem)
        {
            var result = PerformTransaction("VNRRG,24", true, "VNRRG,24");
            var extract = SplitPacketAndRemove(result);

            magDistGain = ParseAsVnFloat(extract.Dequeue());
            accelDistGain = ParseAsVnFloat(extract.Dequeue());
            magDistMem = ParseAsVnFloat(extract.Dequeue());
            accelDistMem = ParseAsVnFloat(extract.Dequeue());
        }

        /// <summary>
        /// Sets the current set of filter active tuning related parameters.
        /// </summary>
        /// <param name="magDistGain">The magnetic disturbance gain.</param>
        /// <param name="accelDistGain">The acceleration disturbance gain.</param>
        /// <param name="magDistMem">The magnetic disturbance memory.</param>
        /// <param name="accelDistMem">The acceleration disturbance memory.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetFilterActiveTuningParameters(float magDistGain, float accelDistGain, float magDistMem, float accelDistMem, bool waitForReply = true)
        {
            // Limits are inclusive: the gains must be 0 to 10,000 and the memories 0 to 1, so a
            // memory of 1.0 passes and 1.01 throws. All four are checked before anything is sent,
            // so a rejected value leaves the sensor unchanged.
            if (magDistGain > 10000 || magDistGain < 0) 
                throw new ArgumentException(string.Format("The provided 'Magnetic Disturbance Gain' parameter is out of bounds. Received value '{0}'. Must be within 0 to 10,000.", magDistGain));

            if (accelDistGain > 10000 || accelDistGain < 0) 
                throw new ArgumentException(string.Format("The provided 'Acceleration Disturbance Gain' parameter is out of bounds. Received value '{0}'. Must be within 0 to 10,000.", accelDistGain));
            
            if (magDistMem > 1 || magDistMem < 0) 
                throw new ArgumentException(string.Format("The provided 'Magnetic Disturbance Memory' parameter is out of bounds. Received value '{0}'. Must be within 0 to 1.", magDistMem));

			if (accelDistMem > 1 || accelDistMem < 0) 
                throw new ArgumentException(string.Format("The provided 'Acceleration Disturbance Memory' parameter is out of bounds. Received value '{0}'. Must be within 0 to 1.", accelDistMem));

            var cmdStr = String.Format("VNWRG,24,{0},{1},{2},{3}",
                DoubleToDeviceString(magDistGain, VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(accelDistGain, VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(magDistMem, VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(accelDistMem, VnAsciiPacket.SinglePointFormat));

            PerformTransaction(cmdStr, waitForReply, "VNWRG,24");
        }
        #endregion

        #region Register 25
        /// <summary>
        /// Acquires the current accelerometer calibration parameters.
        /// </summary>
        /// <param name="cMatrix">3x3 compensation matrix.</param>
        /// <param name="bVector">3x1 bias compensation vector.</param>
        public void GetAccelerationCompensation(out Matrix cMatrix, out Vector3 bVector)
        {
            var result = PerformTransaction("VNRRG,25", true, "VNRRG,25");
            var extract = SplitPacketAndRemove(result);

            // Row by row, like the magnetometer compensation.
            var c00 = ParseAsVnFloat(extract.Dequeue());
            var c01 = ParseAsVnFloat(extract.Dequeue());
            var c02 = ParseAsVnFloat(extract.Dequeue());
            var c10 = ParseAsVnFloat(extract.Dequeue());
            var c11 = ParseAsVnFloat(extract.Dequeue());
            var c12 = ParseAsVnFloat(extract.Dequeue());
            var c20 = ParseAsVnFloat(extract.Dequeue());
            var c21 = ParseAsVnFloat(extract.Dequeue());
            var c22 = ParseAsVnFloat(extract.Dequeue());

            cMatrix = new Matrix(new double[,] { { c00, c01, c02 }, { c10, c11, c12 }, { c20, c21, c22 } });
            bVector = ExtractVector3Float(extract);
        }

        /// <summary>
        /// Sets the current accelerometer calibration parameters.
        /// </summary>
        /// <param name="cMatrix">3x3 compensation matrix.</param>
        /// <param name="bVector">3x1 bias compensation vector.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetAccelerationCompensation(Matrix cMatrix, Vector bVector, bool waitForReply = true)
        {
            // Written row by row, matching GetAccelerationCompensation.
            PerformTransaction(String.Format("VNWRG,25,{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11}",
                DoubleToDeviceString(cMatrix[0, 0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(cMatrix[0, 1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(cMatrix[0, 2], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(cMatrix[1, 0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(cMatrix[1, 1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(cMatrix[1, 2], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(cMatrix[2, 0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(cMatrix[2, 1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(cMatrix[2, 2], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(bVector[0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(bVector[1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(bVector[2], VnAsciiPacket.SinglePointFormat)), waitForReply, "VNWRG,25");
        }
        #endregion

        #region Register 84
        /// <summary>
        /// Acquires the current gyro calibration parameters.
        /// </summary>
        /// <param name="cMatrix">3x3 compensation matrix.</param>
        /// <param name="bVector">3x1 bias compensation vector.</param>
        public void GetGyroCompensation(out Matrix cMatrix, out Vector3 bVector)
        {
            var result = PerformTransaction("VNRRG,84", true, "VNRRG,84");
            var extract = SplitPacketAndRemove(result);

            // Row by row, like the magnetometer compensation.
            var c00 = ParseAsVnFloat(extract.Dequeue());
            var c01 = ParseAsVnFloat(extract.Dequeue());
            var c02 = ParseAsVnFloat(extract.Dequeue());
            var c10 = ParseAsVnFloat(extract.Dequeue());
            var c11 = ParseAsVnFloat(extract.Dequeue());
            var c12 = ParseAsVnFloat(extract.Dequeue());
            var c20 = ParseAsVnFloat(extract.Dequeue());
            var c21 = ParseAsVnFloat(extract.Dequeue());
            var c22 = ParseAsVnFloat(extract.Dequeue());

            cMatrix = new Matrix(new double[,] { { c00, c01, c02 }, { c10, c11, c12 }, { c20, c21, c22 } });
            bVector = ExtractVector3Float(extract);
        }

        /// <summary>
        /// Sets the current gyro calibration parameters.
        /// </summary>
        /// <param name="cMatrix">3x3 compensation matrix.</param>
        /// <param name="bVector">3x1 bias compensation vector.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetGyroCompensation(Matrix cMatrix, Vector bVector, bool waitForReply = true)
        {
            // Written row by row, matching GetGyroCompensation.
            PerformTransaction(String.Format("VNWRG,84,{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11}",
                DoubleToDeviceString(cMatrix[0, 0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(cMatrix[0, 1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(cMatrix[0, 2], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(cMatrix[1, 0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(cMatrix[1, 1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(cMatrix[1, 2], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(cMatrix[2, 0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(cMatrix[2, 1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(cMatrix[2, 2], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(bVector[0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(bVector[1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(bVector[2], VnAsciiPacket.SinglePointFormat)), waitForReply, "VNWRG,84");
        }
        #endregion

        #region Register 26
        /// <summary>
        /// Acquires the current set reference frame rotation matrix.
        /// </summary>
        /// <returns>The current set of reference frame rotation matrix.</returns>
        public Dcm GetReferenceFrameRotation()
        {
            var extract = new Queue<string>(VnAsciiPacket.SplitPacket(PerformTransaction("VNRRG,26", true, "VNRRG,26")));
            // Drops the command name and register number, the same as SplitPacketAndRemove.
            extract.Dequeue();
            extract.Dequeue();
            var c00 = ParseAsVnFloat(extract.Dequeue());
            var c01 = ParseAsVnFloat(extract.Dequeue());
            var c02 = ParseAsVnFloat(extract.Dequeue());
            var c10 = ParseAsVnFloat(extract.Dequeue());
            var c11 = ParseAsVnFloat(extract.Dequeue());
            var c12 = ParseAsVnFloat(extract.Dequeue());
            var c20 = ParseAsVnFloat(extract.Dequeue());
            var c21 = ParseAsVnFloat(extract.Dequeue());
            var c22 = ParseAsVnFloat(extract.Dequeue());
            // Built row by row, the order SetReferenceFrameRotation writes.
            return new Dcm(new double[,] { { c00, c01, c02 }, { c10, c11, c12 }, { c20, c21, c22 } });
        }

        /// <summary>
        /// Sets the current set reference frame rotation matrix.
        /// </summary>
        /// <param name="matrix">Matrix to set for the reference frame rotation.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetReferenceFrameRotation(Dcm matrix, bool waitForReply = true)
        {
            PerformTransaction(String.Format("VNWRG,26,{0},{1},{2},{3},{4},{5},{6},{7},{8}",
                DoubleToDeviceString(matrix[0, 0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(matrix[0, 1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(matrix[0, 2], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(matrix[1, 0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(matrix[1, 1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(matrix[1, 2], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(matrix[2, 0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(matrix[2, 1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(matrix[2, 2], VnAsciiPacket.SinglePointFormat)), waitForReply, "VNWRG,26");
        }
        #endregion

        #region Register 27
        /// <summary>
        /// Acquires the asynchronous data output type concurrently with a polling request of the YPR, 
        /// magnetic, acceleration and anglular rates.
        /// </summary>
        /// <returns>The current attitude and sensor measurements.</returns>
        public CompositeData GetYawPitchRollMagneticAccelerationAndAngularRates()
        {
            var result = PerformTransaction("VNRRG,27", true, "VNRRG,27");
            var extract = SplitPacketAndRemove(result);

            var packet = new CompositeData
                                    {
                                        YawPitchRoll = new YawPitchRoll(new[]
                                                                                {
                                                                                    MConv.DegsToRads(ParseAsVnFloat(extract.Dequeue())),
                                                                                    MConv.DegsToRads(ParseAsVnFloat(extract.Dequeue())),
                                                                                    MConv.DegsToRads(ParseAsVnFloat(extract.Dequeue()))
                                                                                }),
                                        Magnetic = ExtractVector3Float(extract),
                                        Acceleration = ExtractVector3Float(extract),
                                        AngularRate = ExtractVector3Float(extract)
                                    };

            return packet;
        }
        #endregion

        #region Register 239
        /// <summary>
        /// Gets a <see cref="CompositeData"/> with the calculated yaw, pitch, roll angles,
        /// true body-frame acceleration, and compensated angular rates.
        /// </summary>
        /// <returns>
        /// Returns a <see cref="CompositeData"/> with the YawPitchRoll angles which are
        /// converted to radians from degrees because of the registers structure.
        /// </returns>
        public CompositeData GetYawPitchRollTrueBodyAccelerationAndAngularRates()
        {
            var result = PerformTransaction("VNRRG,239", true, "VNRRG,239");
            var extract = SplitPacketAndRemove(result);

            var packet = new CompositeData()
                                    {
                                        YawPitchRoll = new YawPitchRoll(new[]
                                                                                {
                                                                                    MConv.DegsToRads(ParseAsVnFloat(extract.Dequeue())),
                                                                                    MConv.DegsToRads(ParseAsVnFloat(extract.Dequeue())),
                                                                                    MConv.DegsToRads(ParseAsVnFloat(extract.Dequeue()))
                                                                                }),
                                        LinearAccelerationBody = ExtractVector3Float(extract),
                                        AngularRate = ExtractVector3Float(extract)
                                    };

            return packet;
        }
        #endregion

        #region Register 240
        /// <summary>
        /// Gets a <see cref="CompositeData"/> with the calculated yaw, pitch, roll angles, 
        /// true inertial-frame acceleration, and compensated angular rates.
        /// </summary>
        /// <returns>
        /// Returns a <see cref="CompositeData"/> with the YawPitchRoll angles which are
        /// converted to radians from degrees because of the registers structure.
        /// </returns>
        public CompositeData GetYawPitchRollTrueInertialAccelerationAndAngularRates()
        {
            var result = PerformTransaction("VNRRG,240", true, "VNRRG,240");
            var extract = SplitPacketAndRemove(result);

            var packet = new CompositeData()
                                    {
                                        YawPitchRoll = new YawPitchRoll(new[]
                                                                                {
                                                                                    MConv.DegsToRads(ParseAsVnFloat(extract.Dequeue())),
                                                                                    MConv.DegsToRads(ParseAsVnFloat(extract.Dequeue())),
                                                                                    MConv.DegsToRads(ParseAsVnFloat(extract.Dequeue()))
                                                                                }),
                                        LinearAccelerationNed = ExtractVector3Float(extract),
                                        AngularRate = ExtractVector3Float(extract)
                                    };

            return packet;
        }
        #endregion

        #region Register 30
        /// <summary>
        /// Acquires the communication protocol control settings.
        /// </summary>
        /// <param name="serialCount">The incrementing of the SyncIn and SyncOut counters.</param>
        /// <param name="serialStatus">The use of status bytes.</param>
        /// <param name="spiCount">The incrementing of the SyncIn and SyncOut counters.</param>
        /// <param name="spiStatus">The use of status bytes.</param>
        /// <param name="serialChecksum">The use of checksum or CRC.</param>
        /// <param name="spiChecksum">The use of checksum or CRC.</param>
        /// <param name="errorMode">The error mode.</param>
        public void GetCommunicationProtocolControl(out CountMode serialCount, out StatusMode serialStatus, out CountMode spiCount, out StatusMode spiStatus, out ChecksumMode serialChecksum, out ChecksumMode spiChecksum, out ErrorMode errorMode)
        {
            var result = PerformTransaction("VNRRG,30", true, "VNRRG,30");
            var splitQueue = new Queue<string>(VnAsciiPacket.SplitPacket(result));
            splitQueue.Dequeue();
            splitQueue.Dequeue();

            // Convert.ToByte uses the current culture and throws above 255. A number no enum
            // member names stays as a raw value.
            serialCount = (CountMode)Convert.ToByte(splitQueue.Dequeue());
            serialStatus = (StatusMode)Convert.ToByte(splitQueue.Dequeue());
            spiCount = (CountMode)Convert.ToByte(splitQueue.Dequeue());
            spiStatus = (StatusMode)Convert.ToByte(splitQueue.Dequeue());
            serialChecksum = (ChecksumMode) Convert.ToByte(splitQueue.Dequeue());
            spiChecksum = (ChecksumMode)Convert.ToByte(splitQueue.Dequeue());
            errorMode = (ErrorMode)Convert.ToByte(splitQueue.Dequeue());
        }

        /// <summary>
        /// Sets the communication protocol control settings.
        /// </summary>
        /// <param name="serialCount">The incrementing of the SyncIn and SyncOut counters.</param>
        /// <param name="serialStatus">The use of status bytes.</param>
        /// <param name="spiCount">The incrementing of the SyncIn and SyncOut counters.</param>
        /// <param name="spiStatus">The use of status bytes.</param>
        /// <param name="serialChecksum">The use of checksum or CRC.</param>
        /// <param name="spiChecksum">The use of checksum or CRC.</param>
        /// <param name="errorMode">The error mode.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetCommunicationProtocolControl(CountMode serialCount, StatusMode serialStatus, CountMode spiCount, StatusMode spiStatus, ChecksumMode serialChecksum, ChecksumMode spiChecksum, ErrorMode errorMode, bool waitForReply = true)
        {
            // Each enum goes out as its byte value, in the order the getter reads them.
            var str = String.Format("VNWRG,30,{0},{1},{2},{3},{4},{5},{6}", (byte)serialCount, (byte)serialStatus,
                (byte)spiCount, (byte)spiStatus, (byte)serialChecksum, (byte)spiChecksum, (byte)errorMode);
            PerformTransaction(str, waitForReply);
            // Recorded only after PerformTransaction returns, so if it throws the previous mode
            // stays. Only the serial checksum is recorded, not the SPI one.
            CurrentChecksumMode = serialChecksum;
        }
        #endregion

        #region Register 32
        /// <summary>
        /// Acquires the synchronization control settings.
        /// </summary>
        /// <param name="syncInMode">The mode in which to use the SYNC_IN signal.</param>
        /// <param name="syncInEdge">The active trigger edge of the SYNC_IN signal.</param>
        /// <param name="syncInSkipFactor">The number of SYNC_IN pulses to ignore before reacting to one.</param>
        /// <param name="syncOutMode">The mode in which the SYNC_OUT signal will be produced.</param>
        /// <param name="syncOutPolarity">The active pulse polarity of the SYNC_OUT signal.</param>
        /// <param name="syncOutSkipFactor">The number of SYNC_OUT events to skip before a pulse gets produced.</param>
        /// <param name="syncOutPulseWidth">The pulse-width of each SYNC_OUT pulse in nanoseconds.</param>
        public void GetSynchronizationControl(out SyncInMode syncInMode, out SyncInEdge syncInEdge,
            out ushort syncInSkipFactor, out SyncOutMode syncOutMode, out SyncOutPolarity syncOutPolarity,
            out ushort syncOutSkipFactor, out uint syncOutPulseWidth)
        {
            var response = PerformTransaction("VNRRG,32", true, "VNRRG,32");

            var splitQueue = new Queue<string>(VnAsciiPacket.SplitPacket(response));
            splitQueue.Dequeue();
            splitQueue.Dequeue();

            // Raw values are cast straight to the enums here. When
            // ShouldMimicEarlierVersionOfSyncInModeEnum is true, the block below adds 3 to the
            // mode: a raw 0 becomes Count (3), 1 becomes Imu (4) and 2 becomes Async (5).
            syncInMode = (SyncInMode)(Convert.ToByte(splitQueue.Dequeue()));
            syncInEdge = (SyncInEdge)(Convert.ToByte(splitQueue.Dequeue()));
            syncInSkipFactor = Convert.ToUInt16(splitQueue.Dequeue());
            // Reserved values are consumed to keep the following fields aligned.
            splitQueue.Dequeue(); // Reserved.
            syncOutMode = (SyncOutMode)(Convert.ToByte(splitQueue.Dequeue()));
            syncOutPolarity = (SyncOutPolarity)(Convert.ToByte(splitQueue.Dequeue()));
            syncOutSkipFactor = Convert.ToUInt16(splitQueue.Dequeue());
            syncOutPulseWidth = Convert.ToUInt32(splitQueue.Dequeue());
            splitQueue.Dequeue(); // Reserved.

            // Early VN-100 firmware numbers the SyncIn modes differently.
            if (this.ShouldMimicEarlierVersionOfSyncInModeEnum())
                syncInMode += 3;
        }

        /// <summary>
        /// Sets the synchronization control settings.
        /// </summary>
        /// <param name="syncInMode">The mode in which to use the SYNC_IN signal.</param>
        /// <param name="syncInEdge">The active trigger edge of the SYNC_IN signal.</param>
        /// <param name="syncInSkipFactor">The number of SYNC_IN pulses to ignore before reacting to one.</param>
        /// <param name="syncOutMode">The mode in which the SYNC_OUT signal will be produced.</param>
        /// <param name="syncOutPolarity">The active pulse polarity of the SYNC_OUT signal.</param>
        /// <param name="syncOutSkipFactor">The number of SYNC_OUT events to skip before a pulse gets produced.</param>
        /// <param name="syncOutPulseWidth">The pulse-width of each SYNC_OUT pulse in nanoseconds.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetSynchronizationControl(SyncInMode syncInMode, SyncInEdge syncInEdge, ushort syncInSkipFactor, 
            SyncOutMode syncOutMode, SyncOutPolarity syncOutPolarity, ushort syncOutSkipFactor , uint syncOutPulseWidth, bool waitForReply = true)
        {
            // Early VN-100 firmware numbers the SyncIn modes differently.
            if (this.ShouldMimicEarlierVersionOfSyncInModeEnum())
                syncInMode -= 3;

            // On that firmware the shift above sends Count (3) as 0, Imu as 1 and Async as 2, the
            // inverse of the read in GetSynchronizationControl. The two literal 0 arguments fill
            // the reserved positions that the read skips over.
            PerformTransaction(
                String.Format("VNWRG,32,{0},{1},{2},{3},{4},{5},{6},{7},{8}",
                               (byte)syncInMode,
                               (byte)syncInEdge,
                               syncInSkipFactor,
                               0,
                               (byte)syncOutMode,
                               (byte)syncOutPolarity,
                               syncOutSkipFactor,
                               syncOutPulseWidth,
                               0),
                waitForReply);
        }
        #endregion

        #region Register 33
        /// <summary>
        /// Acquires the synchronization status.
        /// </summary>
        /// <param name="syncInCount">The current SyncIn counter value.</param>
        /// <param name="syncInTime">The current SyncInTime mode GPS time.</param>
        /// <param name="syncOutCount">The current SyncOut counter value.</param>
        public void GetSynchronizationStatus(out uint syncInCount, out uint syncInTime, out uint syncOutCount)
        {
            var response = PerformTransaction("VNRRG,33", true, "VNRRG,33");

            var splitQueue = new Queue<string>(VnAsciiPacket.SplitPacket(response));
            splitQueue.Dequeue();
            splitQueue.Dequeue();

            // Three unsigned counters in order: SyncIn count, SyncIn time, SyncOut count.
            syncInCount = Convert.ToUInt32(splitQueue.Dequeue());
            syncInTime = Convert.ToUInt32(splitQueue.Dequeue());
            syncOutCount = Convert.ToUInt32(splitQueue.Dequeue());
        }

        /// <summary>
        /// Sets the synchronization status.
        /// </summary>
        /// <param name="syncInCount">The current SyncIn counter value.</param>
        /// <param name="syncInTime">The current SyncInTime mode GPS time.</param>
        /// <param name="syncOutCount">The current SyncOut counter value.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetSynchronizationStatus(uint syncInCount, uint syncInTime, uint syncOutCount, bool waitForReply = true)
        {
            PerformTransaction(String.Format("VNWRG,33,{0},{1},{2}", syncInCount, syncInTime,
                                                            syncOutCount), waitForReply);
        }
        #endregion

        #region Register 34
        /// <summary>
        /// Acquires the the filter filter mode and behavioral control.
        /// </summary>
        /// <param name="magneticMode">2D or 3D magnetic algorithm mode.</param>
        /// <param name="externalMagnetometerMode">mode of the external magnetic sensor.</param>
        /// <param name="externalAccelerometerMode">mode of the external accelerometer.</param>
        /// <param name="externalGyroscopeMode">mode of the external gyroscope.</param>
        /// <param name="gyroLimit">The gyro limits vector.</param>
        public void GetFilterBasicControl(out MagneticMode magneticMode, out ExternalSensorMode externalMagnetometerMode, out ExternalSensorMode externalAccelerometerMode, out ExternalSensorMode externalGyroscopeMode, out Vector3 gyroLimit)
        {
            var response = PerformTransaction("VNRRG,34", true, "VNRRG,34");
            var extract = SplitPacketAndRemove(response);
            magneticMode = (MagneticMode)ParseAsVnUInt8(extract.Dequeue());
            externalMagnetometerMode = (ExternalSensorMode)ParseAsVnUInt8(extract.Dequeue());
            externalAccelerometerMode = (ExternalSensorMode)ParseAsVnUInt8(extract.Dequeue());
            externalGyroscopeMode = (ExternalSensorMode)ParseAsVnUInt8(extract.Dequeue());
            gyroLimit = ExtractVector3Float(extract);
        }

        /// <summary>
        /// Sets the the filter filter mode and behavioral control.
        /// </summary>
        /// <param name="magneticMode">2D or 3D magnetic algorithm mode.</param>
        /// <param name="externalMagnetometerMode">mode of the external magnetic sensor.</param>
        /// <param name="externalAccelerometerMode">mode of the external accelerometer.</param>
        /// <param name="externalGyroscopeMode">mode of the external gyroscope.</param>
        /// <param name="gyroLimit">The gyro limits vector.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetFilterBasicControl(MagneticMode magneticMode, ExternalSensorMode externalMagnetometerMode, ExternalSensorMode externalAccelerometerMode, ExternalSensorMode externalGyroscopeMode, Vector3 gyroLimit, bool waitForReply = true)
        {
            var regValStrings = (new[]
                                     {
                                         ((byte)magneticMode).ToString(),
                                         ((byte)externalMagnetometerMode).ToString(),
                                         ((byte)externalAccelerometerMode).ToString(),
                                         ((byte)externalGyroscopeMode).ToString(),
                                         DoubleToDeviceString(gyroLimit.X, VnAsciiPacket.SinglePointFormat),
                                         DoubleToDeviceString(gyroLimit.Y, VnAsciiPacket.SinglePointFormat),
                                         DoubleToDeviceString(gyroLimit.Z, VnAsciiPacket.SinglePointFormat)
                                     });

            // Joined with commas after the register number: four byte modes, then the three gyro
            // limits in the signed E form.
            PerformTransaction("VNWRG,34," + String.Join(",", regValStrings), waitForReply);
        }
        #endregion

        #region Register 35
        /// <summary>
        /// Acquires the Vector Processing Engines (VPE) basic control register for sensor fusion filtering.
        /// </summary>
        /// <param name="enabled">Use VPE for current estimated solutions.</param>
        /// <param name="headingMode">Heading mode of the sensor.</param>
        /// <param name="filteringMode">Filtering mode of the sensor.</param>
        /// <param name="tuningMode">Dynamic tuning mode of the sensor.</param>
        public void GetVpeBasicControl(out bool enabled, out HeadingMode headingMode, out FilteringMode filteringMode, out TuningMode tuningMode)
        {
            // Query the register.
            string result = PerformTransaction("VNRRG,35", true, "VNRRG,35");
            // Removes the command name and register number, so index 0 is the first register
            // value.
            var outputList = VnAsciiPacket.SplitPacket(result);
            outputList.RemoveAt(0);
            outputList.RemoveAt(0);

            // Extract the registers values.
            enabled = !(int.Parse(outputList[0]) == 0);
            // int.Parse with the current culture. A number no enum member names stays as a raw
            // value.
            headingMode = (HeadingMode)int.Parse(outputList[1]);
            filteringMode = (FilteringMode)int.Parse(outputList[2]);
            tuningMode = (TuningMode)int.Parse(outputList[3]);
        }

        /// <summary>
        /// Sets the Vector Processing Engines (VPE) basic control register for sensor fusion filtering.
        /// </summary>
        /// <param name="enabled">Use VPE for current estimated solutions.</param>
        /// <param name="headingMode">Heading mode of the sensor.</param>
        /// <param name="filteringMode">Filtering mode of the sensor.</param>
        /// <param name="tuningMode">Dynamic tuning mode of the sensor.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetVpeBasicControl(bool enabled, HeadingMode headingMode, FilteringMode filteringMode, TuningMode tuningMode, bool waitForReply = true)
        {
            // The bool goes out as 1 or 0. The getter treats any nonzero value as enabled.
            string registerWriteString = String.Format("VNWRG,35,{0},{1},{2},{3}",
                enabled ? 1 : 0, (byte)headingMode, (byte)filteringMode, (byte)tuningMode);
            PerformTransaction(registerWriteString, waitForReply);
        }
        #endregion

        #region Register 36
        /// <summary>
        /// Acquires the Vector Processing Engines (VPE) generic tunings for the mangetometer
        /// and accelerometer.
        /// </summary>
        /// <param name="baseTuning">Vector containing the base tuning values to use.</param>
        /// <param name="adaptiveTuning">Vector containing the adaptive tuning values to use.</param>
        /// <param name="adaptiveFiltering">Vector containing the adaptive filtering values to use.</param>
        /// <param name="registerId">The register id to get values for.</param>
        protected void GetVpeGenericBasicTuning(out Vector3 baseTuning, out Vector3 adaptiveTuning, out Vector3 adaptiveFiltering, int registerId)
        {
            // Send a command requesting the register.
            string result = PerformTransaction("VNRRG," + registerId, true, "VNRRG," + registerId);
            // Shared by register 36 (magnetometer) and 38 (accelerometer): base tuning, adaptive
            // tuning and adaptive filtering, three floats each.
            var extract = SplitPacketAndRemove(result);

            baseTuning = ExtractVector3Float(extract);
            adaptiveTuning = ExtractVector3Float(extract);
            adaptiveFiltering = ExtractVector3Float(extract);
        }

        /// <summary>
        /// Acquires the Vector Processing Engines (VPE) tunings for the magnetometer fusion sensors.
        /// </summary>
        /// <param name="baseTuning">Vector containing the base tuning values to use.</param>
        /// <param name="adaptiveTuning">Vector containing the adaptive tuning values to use.</param>
        /// <param name="adaptiveFiltering">Vector containing the adaptive filtering values to use.</param>
        public void GetVpeMagnetometerBasicTuning(out Vector3 baseTuning, out Vector3 adaptiveTuning, out Vector3 adaptiveFiltering)
        {
            GetVpeGenericBasicTuning(out baseTuning, out adaptiveTuning, out adaptiveFiltering, 36);
        }

        /// <summary>
        /// Sets the Vector Processing Engines (VPE) for either the mangetometer and accelerometers.
        /// </summary>
        /// <param name="registerId">The register id to get values for.</param>
        /// <param name="baseTuning">Vector containing the base tuning values to use.</param>
        /// <param name="adaptiveTuning">Vector containing the adaptive tuning values to use.</param>
        /// <param name="adaptiveFiltering">Vector containing the adaptive filtering values to use.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        protected void SetVpeGenericBasicTuning(int registerId, Vector3 baseTuning, Vector3 adaptiveTuning, Vector3 adaptiveFiltering, bool waitForReply)
        {
            // Nine values in the order the generic getter reads them.
            string command = String.Format("VNWRG,{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}",
                registerId,
                DoubleToDeviceString(baseTuning[0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(baseTuning[1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(baseTuning[2], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(adaptiveTuning[0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(adaptiveTuning[1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(adaptiveTuning[2], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(adaptiveFiltering[0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(adaptiveFiltering[1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(adaptiveFiltering[2], VnAsciiPacket.SinglePointFormat));

            PerformTransaction(command, waitForReply);
        }

        /// <summary>
        /// Sets the Vector Processing Engines (VPE) for the magnetometer fusion algorithm.
        /// </summary>
        /// <param name="baseTuning">Vector containing the base tuning values to use.</param>
        /// <param name="adaptiveTuning">Vector containing the adaptive tuning values to use.</param>
        /// <param name="adaptiveFiltering">Vector containing the adaptive filtering values to use.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetVpeMagnetometerBasicTuning(Vector3 baseTuning, Vector3 adaptiveTuning, Vector3 adaptiveFiltering, bool waitForReply = true)
        {
            SetVpeGenericBasicTuning(36, baseTuning, adaptiveTuning, adaptiveFiltering, waitForReply);
        }

        #endregion

        #region Register 37

        /// <summary>
        /// Acquires the Vector Processing Engines (VPE) generic advanced tuning parameters.
        /// </summary>
        /// <param name="minFiltering">Vector containing the minimum filtering values to use.</param>
        /// <param name="maxFiltering">Vector containing the maximum filtering values to use.</param>
        /// <param name="maxAdaptRate">The maximum adaptation rate that may be made per second.</param>
        /// <param name="disturbanceWindow">The duration (in seconds) for which a measurement disturbance must be removed before adapting.</param>
        /// <param name="maxTuning">The maximum adaptive tuning allowed.</param>
        /// <param name="registerId">The register id to get values for.</param>
        protected void GetVpeGenericAdvancedTuning(out Vector3 minFiltering, out Vector3 maxFiltering, out double maxAdaptRate, out double disturbanceWindow, out double maxTuning, int registerId)
        {
            // Shared by register 37 (magnetometer) and 39 (accelerometer). The three scalars are
            // parsed as float and widened to double.
            string result = PerformTransaction("VNRRG," + registerId, true, "VNRRG," + registerId);
            var extract = SplitPacketAndRemove(result);

            minFiltering = ExtractVector3Float(extract);
            maxFiltering = ExtractVector3Float(extract);
            maxAdaptRate = ParseAsVnFloat(extract.Dequeue());
            disturbanceWindow = ParseAsVnFloat(extract.Dequeue());
            maxTuning = ParseAsVnFloat(extract.Dequeue());
        }

        /// <summary>
        /// Sets the Vector Processing Engines (VPE) generic advanced tuning parameters.
        /// </summary>
        /// <param name="registerId">The register id to set values for.</param>
        /// <param name="minFiltering">Vector containing the minimum filtering values to use.</param>
        /// <param name="maxFiltering">Vector containing the maximum filtering values to use.</param>
        /// <param name="maxAdaptRate">The maximum adaptation rate that may be made per second.</param>
        /// <param name="disturbanceWindow">The duration (in seconds) for which a measurement disturbance must be removed before adapting.</param>
        /// <param name="maxTuning">The maximum adaptive tuning allowed.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        protected void SetVpeGenericAdvancedTuning(int registerId, Vector3 minFiltering, Vector3 maxFiltering, double maxAdaptRate, double disturbanceWindow, double maxTuning, bool waitForReply)
        {
            // Written in the order the generic getter reads them.
            string command = String.Format("VNWRG,{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}",
                registerId,
                DoubleToDeviceString(minFiltering.X, VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(minFiltering.Y, VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(minFiltering.Z, VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(maxFiltering.X, VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(maxFiltering.Y, VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(maxFiltering.Z, VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(maxAdaptRate, VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(disturbanceWindow, VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(maxTuning, VnAsciiPacket.SinglePointFormat));

            PerformTransaction(command, waitForReply);
        }

        /// <summary>
        /// Acquires the Vector Processing Engines (VPE) advanced tuning parameters for the magnetometer filter.
        /// </summary>
        /// <param name="minFiltering">Vector containing the minimum filtering values to use.</param>
        /// <param name="maxFiltering">Vector containing the maximum filtering values to use.</param>
        /// <param name="maxAdaptRate">The maximum adaptation rate that may be made per second.</param>
        /// <param name="disturbanceWindow">The duration (in seconds) for which a measurement disturbance must be removed before adapting.</param>
        /// <param name="maxTuning">The maximum adaptive tuning allowed. An increase in this will allow more tuning at the expense of stability.</param>
        public void GetVpeMagnetometerAdvancedTuning(out Vector3 minFiltering, out Vector3 maxFiltering, out double maxAdaptRate, out double disturbanceWindow, out double maxTuning)
        {
            GetVpeGenericAdvancedTuning(out minFiltering, out maxFiltering, out maxAdaptRate, out disturbanceWindow, out maxTuning, 37);
        }

        /// <summary>
        /// Sets the Vector Processing Engines (VPE) advanced tuning parameters for the magnetometer filter.
        /// </summary>
        /// <param name="minFiltering">Vector containing the minimum filtering values to use.</param>
        /// <param name="maxFiltering">Vector containing the maximum filtering values to use.</param>
        /// <param name="maxAdaptRate">The maximum adaptation rate that may be made per second.</param>
        /// <param name="disturbanceWindow">The duration (in seconds) for which a measurement disturbance must be removed before adapting.</param>
        /// <param name="maxTuning">The maximum adaptive tuning allowed. An increase in this will allow more tuning at the expense of stability.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetVpeMagnetometerAdvancedTuning(Vector3 minFiltering, Vector3 maxFiltering, double maxAdaptRate, double disturbanceWindow, double maxTuning, bool waitForReply = true)
        {
            SetVpeGenericAdvancedTuning(37, minFiltering, maxFiltering, maxAdaptRate, disturbanceWindow, maxTuning, waitForReply);
        }
        #endregion

        #region Register 38 to 39
        /// <summary>
        /// Acquires the Vector Processing Engines (VPE) generic tunings for the accelerometer.
        /// </summary>
        /// <param name="baseTuning">Vector containing the base tuning values to use.</param>
        /// <param name="adaptiveTuning">Vector containing the adaptive tuning values to use.</param>
        /// <param name="adaptiveFiltering">Vector containing the adaptive filtering values to use.</param>
        public void GetVpeAccelerometerBasicTuning(out Vector3 baseTuning, out Vector3 adaptiveTuning, out Vector3 adaptiveFiltering)
        {
            GetVpeGenericBasicTuning(out baseTuning, out adaptiveTuning, out adaptiveFiltering, 38);
        }

        /// <summary>
        /// Sets the Vector Processing Engines (VPE) for the accelerometer fusion algorithm.
        /// </summary>
        /// <param name="baseTuning">Vector containing the base tuning values to use.</param>
        /// <param name="adaptiveTuning">Vector containing the adaptive tuning values to use.</param>
        /// <param name="adaptiveFiltering">Vector containing the adaptive filtering values to use.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetVpeAccelerometerBasicTuning(Vector3 baseTuning, Vector3 adaptiveTuning, Vector3 adaptiveFiltering, bool waitForReply = true)
        {
            SetVpeGenericBasicTuning(38, baseTuning, adaptiveTuning, adaptiveFiltering, waitForReply);
        }

        /// <summary>
        /// Gets the Vector Processing Engines (VPE) advanced tuning parameters for the accelerometer filter.
        /// </summary>
        /// <param name="minFiltering">Vector containing the minimum filtering values to use.</param>
        /// <param name="maxFiltering">Vector containing the maximum filtering values to use.</param>
        /// <param name="maxAdaptRate">The maximum adaptation rate that may be made per second.</param>
        /// <param name="disturbanceWindow">The duration (in seconds) for which a measurement disturbance must be removed before adapting.</param>
        /// <param name="maxTuning">The maximum adaptive tuning allowed. An increase in this will allow more tuning at the expense of stability.</param>
        public void GetVpeAccelerometerAdvancedTuning(out Vector3 minFiltering, out Vector3 maxFiltering, out double maxAdaptRate, out double disturbanceWindow, out double maxTuning)
        {
            GetVpeGenericAdvancedTuning(out minFiltering, out maxFiltering, out maxAdaptRate, out disturbanceWindow, out maxTuning, 39);
        }

        /// <summary>
        /// Sets the Vector Processing Engines (VPE) advanced tuning parameters for the accelerometer filter.
        /// </summary>
        /// <param name="minFiltering">Vector containing the minimum filtering values to use.</param>
        /// <param name="maxFiltering">Vector containing the maximum filtering values to use.</param>
        /// <param name="maxAdaptRate">The maximum adaptation rate that may be made per second.</param>
        /// <param name="disturbanceWindow">The duration (in seconds) for which a measurement disturbance must be removed before adapting.</param>
        /// <param name="maxTuning">The maximum adaptive tuning allowed. An increase in this will allow more tuning at the expense of stability.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetVpeAccelerometerAdvancedTuning(Vector3 minFiltering, Vector3 maxFiltering, double maxAdaptRate, double disturbanceWindow, double maxTuning, bool waitForReply = true)
        {
            SetVpeGenericAdvancedTuning(39, minFiltering, maxFiltering, maxAdaptRate, disturbanceWindow, maxTuning, waitForReply);
        }
        #endregion

        #region Register 40
        /// <summary>
        /// Acquires the Vector Processing Engines (VPE) basic gyro tuning parameters.
        /// </summary>
        /// <param name="angularWalkVariance">Vector containing the expected angular walk variance.</param>
        /// <param name="baseTuning">Vector containing the base tuning values to use.</param>
        /// <param name="adaptiveTuning">Vector containing the adaptive tuning values to use.</param>
        public void GetVpeGyroBasicTuning(out Vector3 angularWalkVariance, out Vector3 baseTuning, out Vector3 adaptiveTuning)
        {
            string result = PerformTransaction("VNRRG,40", true, "VNRRG,40");
            var extract = SplitPacketAndRemove(result);

            // Three vectors in order: angular walk variance, base tuning, adaptive tuning.
            angularWalkVariance = ExtractVector3Float(extract);
            baseTuning = ExtractVector3Float(extract);
            adaptiveTuning = ExtractVector3Float(extract);
        }

        /// <summary>
        /// Sets the Vector Processing Engines (VPE) basic control for the gyro tuning parameters.
        /// </summary>
        /// <param name="angularWalkVariance">Vector containing the expected angular walk variance.</param>
        /// <param name="baseTuning">Vector containing the base tuning values to use.</param>
        /// <param name="adaptiveTuning">Vector containing the adaptive tuning values to use.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetVpeGyroBasicTuning(Vector angularWalkVariance, Vector baseTuning, Vector adaptiveTuning, bool waitForReply = true)
        {
            string command = String.Format("VNWRG,40,{0},{1},{2},{3},{4},{5},{6},{7},{8}",
                DoubleToDeviceString(angularWalkVariance[0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(angularWalkVariance[1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(angularWalkVariance[2], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(baseTuning[0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(baseTuning[1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(baseTuning[2], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(adaptiveTuning[0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(adaptiveTuning[1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(adaptiveTuning[2], VnAsciiPacket.SinglePointFormat));
            PerformTransaction(command, waitForReply);
        }
        #endregion   
       
        #region Register 43
        /// <summary>
        /// Acquires the startup gyro bias estimate.
        /// </summary>
        /// <returns>The gyro bias estimate.</returns>
        public Vector3 GetFilterStartupGyroBias()
        {
            var result = PerformTransaction("VNRRG,43", true, "VNRRG,43");
            var extract = SplitPacketAndRemove(result);

            return ExtractVector3Float(extract);
        }

        /// <summary>
        /// Sets the startup gyro bias estimate.
        /// </summary>
        /// <param name="biasEstimate">The gyro bias estimate.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetFilterStartupGyroBias(Vector biasEstimate, bool waitForReply = true)
        {
            PerformTransaction(String.Format("VNWRG,43,{0},{1},{2}", DoubleToDeviceString(biasEstimate[0], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(biasEstimate[1], VnAsciiPacket.SinglePointFormat),
                DoubleToDeviceString(biasEstimate[2], VnAsciiPacket.SinglePointFormat)), waitForReply, "VNWRG,43");
        }
        #endregion

        #region Register 44
        /// <summary>
        /// Acquires the magnetometer basic calibration control settings.
        /// </summary>
        /// <param name="hsiMode">The soft and hard iron calibration operation mode.</param>
        /// <param name="hsiOutput">The output type to use when solving of HSI.</param>
        /// <param name="convergeRate">Convergence rate to use when in HSI running mode.</param>
        public void GetMagnetometerBasicCalibrationControl(out HsiMode hsiMode, out HsiOutput hsiOutput, out byte convergeRate)
        {
            var result = PerformTransaction("VNRRG,44", true, "VNRRG,44");
            var extract = SplitPacketAndRemove(result);

            hsiMode = (HsiMode)(ExtractUInt8(extract));
            hsiOutput = (HsiOutput)(ExtractUInt8(extract));
            convergeRate = ExtractUInt8(extract);
        }

        /// <summary>
        /// Sets the magnetometer calibration control settings.
        /// </summary>
        /// <param name="hsiMode">The soft and hard iron calibration operation mode.</param>
        /// <param name="hsiOutput">The output type to use when solving of HSI.</param>
        /// <param name="convergeRate">Convergence rate to use when in HSI running mode.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetMagnetometerBasicCalibrationControl(HsiMode hsiMode, HsiOutput hsiOutput, byte convergeRate, bool waitForReply = true)
        {
            PerformTransaction(String.Format("VNWRG,44,{0},{1},{2}", (byte)hsiMode, (byte)hsiOutput, convergeRate), waitForReply);
        }
        #endregion

        #region Restore Factory Settings
        /// <summary>
        /// Reset to factory settings.
        /// </summary>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void RestoreFactorySettings(bool waitForReply = true)
        {
            // Perform factory reset.
            PerformTransaction("VNRFS", waitForReply, "VNRFS");

            // Switch to original baudrate.
            if (IsInSerialPortMode)
            {
                // Runs after the restore command, so that command still goes out at the current
                // rate. Afterwards the host port uses FactoryDefaultBaudrate (115200 unless
                // overridden). Only the host side changes here, and only in serial mode. With
                // waitForReply false the switch happens without any confirmation that the sensor
                // restored.
                _vnSerialPort.ChangeBaudrate(FactoryDefaultBaudrate);
            }

            // Invoke change event.
            OnResetToFactorySettings();
        }
        #endregion
 
        #region Register 47
        /// <summary>
        /// Acquires the calculated magnetometer calibration.
        /// </summary>
        /// <param name="cMatrix">3x3 calibration matrix.</param>
        /// <param name="bVector">3x1 bias vector.</param>
        public void GetCalculatedMagnetometerCalibration(out Matrix cMatrix, out Vector bVector)
        {
            var result = PerformTransaction("VNRRG,47", true, "VNRRG,47");
            var extract = SplitPacketAndRemove(result);

            var c00 = ParseAsVnFloat(extract.Dequeue());
            var c01 = ParseAsVnFloat(extract.Dequeue());
            var c02 = ParseAsVnFloat(extract.Dequeue());
            var c10 = ParseAsVnFloat(extract.Dequeue());
            var c11 = ParseAsVnFloat(extract.Dequeue());
            var c12 = ParseAsVnFloat(extract.Dequeue());
            var c20 = ParseAsVnFloat(extract.Dequeue());
            var c21 = ParseAsVnFloat(extract.Dequeue());
            var c22 = ParseAsVnFloat(extract.Dequeue());

            cMatrix = new Matrix(new double[,] { { c00, c01, c02 }, { c10, c11, c12 }, { c20, c21, c22 } });
            // Row by row, like the other compensation matrices.
            bVector = ExtractVector3Float(extract);
        }
        #endregion

        #region Register 54
        /// <summary>
        /// Acquires the latest IMU measurements including calibrated data. This command allows access to the raw
        /// IMU measurements (without calibration performed) at a specific point in time.
        /// </summary>
        /// <returns>The latest IMU measurement packet.</returns>
        public CompositeData GetImuMeasurements()
        {
            var result = PerformTransaction("VNRRG,54", true, "VNRRG,54");
            var extract = SplitPacketAndRemove(result);

            // Five fields in wire order; Temperature and Pressure are the last two floats.
            var packet = new CompositeData
                            {
                                MagneticUncompensated = ExtractVector3Float(extract),
                                AccelerationUncompensated = ExtractVector3Float(extract),
                                AngularUncompensated = ExtractVector3Float(extract),
                                Temperature = MConv.CelsiusToKelvin(ExtractFloat(extract)),
                                Pressure = ExtractFloat(extract)
                            };

            return packet;
        }
        #endregion

        #region Register 57
        /// <summary>
        /// Acquires the GPS configuration antenna A position offset relative to vehicle out CG.
        /// </summary>
        /// <returns>The relative x, y, z position offsets of GPS antenna A to the vehicle body.</returns>
        public Vector3 GetGpsAntennaOffset()
        {
            var response = PerformTransaction(String.Format("VNRRG,57"), true, "VNRRG,57");

            // Drops the command name and register number, the same as SplitPacketAndRemove.
            var splitResponse = new Queue<string>(VnAsciiPacket.SplitPacket(response));
            splitResponse.Dequeue();
            splitResponse.Dequeue();

            return ExtractVector3Float(splitResponse);
        }

        /// <summary>
        /// Sets the GPS configuration antenna A position offset relative to vehicle out CG.
        /// </summary>
        /// <param name="gpsAntennaOffset">The relative x, y, z position offsets of GPS antenna A to the vehicle body.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetGpsAntennaOffset(Vector3 gpsAntennaOffset, bool waitForReply = true)
        {
            PerformTransaction(
                String.Format("VNWRG,57,{0},{1},{2}",
                               ToDeviceString(gpsAntennaOffset.X),
                               ToDeviceString(gpsAntennaOffset.Y),
                               ToDeviceString(gpsAntennaOffset.Z))
                , waitForReply);
        }
        #endregion

        #region Register 58
        /// <summary>
        /// Acquires the current GPS solution as either Lat, Lon, Alt, Ned, and accuracies.
        /// </summary>
        /// <returns>The sensor measurements to acquire.</returns>
        public CompositeData GetGpsSolutionLla()
        {
            var result = PerformTransaction("VNRRG,58", true, "VNRRG,58");
            var extract = new Queue<string>(VnAsciiPacket.SplitPacket(result));
            extract.Dequeue();
            extract.Dequeue();

            // Time of week is parsed as double, the week and counts as unsigned integers, and the
            // fix byte is cast to GpsFixType. The position uses double precision and the rest
            // float.
            var packet = new CompositeData
                {
                    GpsTow = ParseAsVnDouble(extract.Dequeue()),
                    GpsWeek = ParseAsVnUInt16(extract.Dequeue()),
                    GpsFix = (CompositeData.GpsFixType)ParseAsVnUInt8(extract.Dequeue()),
                    GpsNumSats = ParseAsVnUInt8(extract.Dequeue()),
                    GpsPositionLla = ExtractVector3Double(extract),
                    GpsVelocityNed = ExtractVector3Float(extract),
                    GpsPositionUncertaintyNed = ExtractVector3Float(extract),
                    GpsVelocityUncertainty = ParseAsVnFloat(extract.Dequeue()),
                    GpsTimeUncertainty = ParseAsVnFloat(extract.Dequeue())
                };
            return packet;
        }
        #endregion

        #region Register 63
        /// <summary>
        /// Acquires the current INS solution as either Lat, Lon, Alt, Ned, and accuracies.
        /// </summary>
        /// <returns>The sensor measurements to acquire.</returns>
        public CompositeData GetInsSolutionLla()
        {
            var result = PerformTransaction("VNRRG,63", true, "VNRRG,63");
            var extract = SplitPacketAndRemove(result);


            // Same field order as the VNINS async packet. The status is hex text, and the angles
            // are converted from degrees to radians.
            var packet = new CompositeData
                {
                    GpsTow = ParseAsVnDouble(extract.Dequeue()),
                    GpsWeek = ParseAsVnUInt16(extract.Dequeue()),
                    InsStatus = InsStatus.Parse(ParseAsVnX2(extract.Dequeue())),
                    YawPitchRoll = new YawPitchRoll(new[]
                                                        {
                                                            MConv.DegsToRads(ParseAsVnFloat(extract.Dequeue())),
                                                            MConv.DegsToRads(ParseAsVnFloat(extract.Dequeue())),
                                                            MConv.DegsToRads(ParseAsVnFloat(extract.Dequeue()))
                                                        }),
                    EstimatedPositionLla = ExtractVector3Double(extract),
                    EstimatedVelocityNed = ExtractVector3Float(extract),
                    EstimatedAttitudeUncertainty = ParseAsVnFloat(extract.Dequeue()),
                    EstimatedPositionUncertainty = ParseAsVnFloat(extract.Dequeue()),
                    EstimatedVelocityUncertainty = ParseAsVnFloat(extract.Dequeue())
                };
            return packet;
        }
        #endregion

        #region Register 67
        /// <summary>
        /// Acquires the INS basic configuration.
        /// </summary>
        /// <param name="scenario">The motion scenario in which the INS algorithm will assume the vehicle is operating to tune noise performance.
        /// 1.Unspecified motion profile 
        /// 2.Land vehicle or slow moving human.
        /// 3.Stationary operation.
        /// 4.Aerospace GA / UAV
        /// 5.Aerospace high-G</param>
        /// <param name="ahrsAiding">Enable or Disable the use of magnetometers and barometers in the INS calculations.
        /// 0: Disable, 1:Enable </param>
        /// <param name="estBaseline">Enable/Disable dual-antenna GPS baseline estimation
        /// 0:Disable, 1:Enable</param>
        public void GetInsBasicConfiguration(out byte scenario, out byte ahrsAiding, out byte estBaseline)
        {
            var result = PerformTransaction("VNRRG,67", true, "VNRRG,67");
            var extract = SplitPacketAndRemove(result);
            // Convert.ToByte throws for values above 255.
            scenario = Convert.ToByte(extract.Dequeue());
            ahrsAiding = Convert.ToByte(extract.Dequeue());
            estBaseline = Convert.ToByte(extract.Dequeue());
        }

        /// <summary>
        /// Sets the INS basic configuration.
        /// </summary>
        /// <param name="scenario">The motion scenario in which the INS algorithm will assume the vehicle is operating to tune noise performance.
        /// 1.Unspecified motion profile 
        /// 2.Land vehicle or slow moving human.
        /// 3.Stationary operation.
        /// 4.Aerospace GA / UAV
        /// 5.Aerospace high-G</param>
        /// <param name="ahrsAiding">Enable or Disable the use of magnetometers and barometers in the INS calculations.
        /// 0: Disable, 1:Enable </param>
        /// <param name="estBaseline">Enable/Disable dual-antenna GPS baseline estimation
        /// 0:Disable, 1:Enable</param>
        /// <param name="waitForReply"> Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetInsBasicConfiguration(byte scenario, byte ahrsAiding, byte estBaseline, bool waitForReply = true)
        {
            // The fourth value is a fixed 0.
            PerformTransaction(String.Format("VNWRG,67,{0},{1},{2},0", scenario, ahrsAiding, estBaseline)
                , waitForReply);
        }
        #endregion

        #region Register 74
        /// <summary>
        /// Acquires the startup filter bias estimate.
        /// </summary>
        /// <param name="gyroBias">The gyro bias estimate.</param>
        /// <param name="accelBias">The accelerometer bias estimate.</param>
        /// <param name="pressureBias">The pressure bias estimate.</param>
        public void GetStartupFilterBiasEstimate(out Vector3 gyroBias, out Vector3 accelBias, out float pressureBias)
        {
            var result = PerformTransaction("VNRRG,74", true, "VNRRG,74");
            var extract = SplitPacketAndRemove(result);

            gyroBias = ExtractVector3Float(extract);
            accelBias = ExtractVector3Float(extract);
            pressureBias = ExtractFloat(extract);
        }

        /// <summary>
        /// Sets the startup filter bias estimate.
        /// <param name="gyroBias">The gyro bias estimate.</param>
        /// <param name="accelBias">The accelerometer bias estimate.</param>
        /// <param name="pressureBias">The pressure bias estimate.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        /// </summary>
        public void SetStartupFilterBiasEstimate(Vector3 gyroBias, Vector3 accelBias, float pressureBias, bool waitForReply = true)
        {
            // Formatted with UsaCulture in the default numeric form rather than the E form used
            // elsewhere, so 0.5 goes out as "0.5".
            PerformTransaction(String.Format(UsaCulture, "VNWRG,74,{0},{1},{2},{3},{4},{5},{6}",
                gyroBias.X, gyroBias.Y, gyroBias.Z, accelBias.X, accelBias.Y, accelBias.Z, pressureBias), waitForReply);
        }
        #endregion

        #region Register 75 to 77
        /// <summary>
        /// Acquires the configuration of the given binary output register.
        /// </summary>
        /// <param name="binaryOutputRegisterId">The binary output number (1 to 3).</param>
        /// <returns>The binary output configuration.</returns>
        public BinaryOutputConfig GetBinaryOutputConfiguration(int binaryOutputRegisterId)
        {
            // Binary outputs 1 to 3 map to registers 75 to 77. The argument is not range-checked,
            // so any other value addresses register 74 plus that value.
            var registerId = 74 + binaryOutputRegisterId;
            var cmdStr = string.Format("VNRRG,{0}", registerId);
            var result = PerformTransaction(cmdStr, true, cmdStr);
            var extract = SplitPacketAndRemove(result);

            // The remaining fields, after the command name and register number, go to
            // BinaryOutputConfig.ParseSensorResponse in wire order.
            return BinaryOutputConfig.ParseSensorResponse(extract.ToArray());
        }

        /// <summary>
        /// Acquires the configuration of binary output 1.
        /// </summary>
        /// <returns>The binary output configuration.</returns>
        public BinaryOutputConfig GetBinaryOutput1Configuration()
        {
            return GetBinaryOutputConfiguration(1);
        }

        /// <summary>
        /// Acquires the configuration of binary output 2.
        /// </summary>
        /// <returns>The binary output configuration.</returns>
        public BinaryOutputConfig GetBinaryOutput2Configuration()
        {
            return GetBinaryOutputConfiguration(2);
        }

        /// <summary>
        /// Acquires the configuration of binary output 3.
        /// </summary>
        /// <returns>The binary output configuration.</returns>
        public BinaryOutputConfig GetBinaryOutput3Configuration()
        {
            return GetBinaryOutputConfiguration(3);
        }

        /// <summary>
        /// Sets the configuration of the given binary output register.
        /// </summary>
        /// <param name="binaryOutputRegisterId">The binary output number (1 to 3).</param>
        /// <param name="config">The binary output configuration to set.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetBinaryOutputConfiguration(int binaryOutputRegisterId, BinaryOutputConfig config, bool waitForReply = true)
        {
            // Same 74 plus index mapping as the getter. The reply is matched on "VNWRG," and the
            // register alone.
            var cmdStr = string.Format("VNWRG,{0},{1}", 74 + binaryOutputRegisterId, config.ConvertToCommand());
            PerformTransaction(cmdStr, waitForReply, string.Format("VNWRG,{0}", 74 + binaryOutputRegisterId));
        }

        /// <summary>
        /// Sets the configuration of binary output 1.
        /// </summary>
        /// <param name="config">The binary output configuration to set.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetBinaryOutput1Configuration(BinaryOutputConfig config, bool waitForReply = true)
        {
            SetBinaryOutputConfiguration(1, config, waitForReply);
        }

        /// <summary>
        /// Sets the configuration of binary output 2.
        /// </summary>
        /// <param name="config">The binary output configuration to set.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetBinaryOutput2Configuration(BinaryOutputConfig config, bool waitForReply = true)
        {
            SetBinaryOutputConfiguration(2, config, waitForReply);
        }

        /// <summary>
        /// Sets the configuration of binary output 3.
        /// </summary>
        /// <param name="config">The binary output configuration to set.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetBinaryOutput3Configuration(BinaryOutputConfig config, bool waitForReply = true)
        {
            SetBinaryOutputConfiguration(3, config, waitForReply);
        }
        #endregion

        #region Register 82
        /// <summary>
        /// Acquires the current Delta Theta and Delta Velocity configuration register values.
        /// </summary>
        /// <param name="integrationFrame">Frame for integration about.</param>
        /// <param name="gyroCompensation">Compensation for Gyro.</param>
        /// <param name="accelCompensation">Compensation for Accel.</param>
        public void GetDeltaThetaAndDeltaVelocityConfiguration(out DeltaIntegrationFrame integrationFrame, out DeltaCompensation gyroCompensation, out DeltaCompensation accelCompensation)
        {
            var result = PerformTransaction("VNRRG,82", true, "VNRRG,82");
            var extract = SplitPacketAndRemove(result);

            integrationFrame = (DeltaIntegrationFrame)ExtractUInt8(extract);
            gyroCompensation = (DeltaCompensation)ExtractUInt8(extract);
            accelCompensation = (DeltaCompensation)ExtractUInt8(extract);
        }

        /// <summary>
        /// Sets the current Delta Theta and Delta Velocity configuration register values.
        /// </summary>
        /// <param name="integrationFrame">Delta Theta and Delta Velocity integration frame to use.</param>
        /// <param name="gyroCompensation">Gyroscope measurement bias compensation to use when computing the delta angles in the integration frame.</param>
        /// <param name="accelCompensation">Acceleration measurement bias compensation to use when computing the delta velocities in the integration frame.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetDeltaThetaAndDeltaVelocityConfiguration(DeltaIntegrationFrame integrationFrame, DeltaCompensation gyroCompensation, DeltaCompensation accelCompensation, bool waitForReply = true)
        {
            // The two trailing values are fixed zeros.
            var command = String.Format("VNWRG,82,{0},{1},{2},0,0", (byte) integrationFrame, (byte) gyroCompensation, (byte) accelCompensation);
            PerformTransaction(command, waitForReply);
        }
        #endregion

        #region Register 227
        /// <summary>
        /// Acquires the current IMU Rate Configuration Register settings.
        /// </summary>
        /// <param name="imuRate">The IMU measurement selection rate. In Hz.</param>
        /// <param name="navDivisor">The Nav Divisor settings. IMU / Nav rate is output data rate. Min of 1.</param>
        /// <param name="filterTargetRate">The rate that the user would like the INS rate to run at in Hz.</param>
        /// <param name="filterMinRate">The minimum allowable rate the user wants the INS to run at in Hz.</param>
        public void GetImuRateConfiguration(out ushort imuRate, out ushort navDivisor, out float filterTargetRate, out float filterMinRate)
        {
            var result = PerformTransaction("VNRRG,227", true, "VNRRG,227");
            var extract = SplitPacketAndRemove(result);

            // Two unsigned rates in Hz, then the two filter rates as floats.
            imuRate = ExtractUInt16(extract);
            navDivisor = ExtractUInt16(extract);
            filterTargetRate = ExtractFloat(extract);
            filterMinRate = ExtractFloat(extract);
        }

        /// <summary>
        /// Sets the IMU Rate Configuration register settings.
        /// </summary>
        /// <param name="imuRate">The IMU measurement selection rate. In Hz.</param>
        /// <param name="navDivisor">The Nav Divisor settings. IMU / Nav rate is output data rate. Min of 1.</param>
        /// <param name="filterTargetRate">The rate that the user would like the INS rate to run at in Hz.</param>
        /// <param name="filterMinRate">The minimum allowable rate the user wants the INS to run at in Hz.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetImuRateConfiguration(ushort imuRate, ushort navDivisor, float filterTargetRate, float filterMinRate, bool waitForReply = true)
        {
            // Rate and divisor go out as plain integers, the filter rates through
            // ToDeviceString(float).
            PerformTransaction(
                String.Format("VNWRG,227,{0},{1},{2},{3}",
                               imuRate,
                               navDivisor,
                               ToDeviceString(filterTargetRate),
                               ToDeviceString(filterMinRate)),
                waitForReply);
        }
        #endregion

        #region Register 00
        /// <summary>
        /// Acquires the sensor's user tag, which is an alphanumeric string of no more than 20 characters in length.
        /// </summary>
        /// <returns>The user tag register value.</returns>
        public string GetUserTag()
        {
            string result = PerformTransaction("VNRRG,00", true, "VNRRG,00");
            var splitOutput = VnAsciiPacket.SplitPacket(result);
            // A reply with only the command name and register number means an empty tag, returned
            // as "".
            if (splitOutput.Count == 2)
                return "";

            return splitOutput[2];
        }

        /// <summary>
        /// Sets the sensor's user tag, which is an alphanumeric string of no more than 20 characters in length.
        /// </summary>
        /// <param name="tag">The string containing the tag.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetUserTag(string tag, bool waitForReply = true)
        {
            // tag must not be null. Its length is counted in characters against MaxTagLength (20),
            // so 21 characters throw before anything is sent.
            if (tag.Length > MaxTagLength) throw new ArgumentException(string.Format("The provided tag data must be {0} characters or less.", MaxTagLength));
            var cmdStr = String.Format("VNWRG,00,{0}", tag);
            PerformTransaction(cmdStr, waitForReply, "VNWRG,00");
        }
        #endregion

        #region Register 01
        /// <summary>
        /// Acquires the sensor's model number, such as "VN-100T".
        /// </summary>
        /// <returns>The model number of the sensor.</returns>
        public string GetModelNumber()
        {
            string result = PerformTransaction("VNRRG,01", true, "VNRRG,01");
            var splitOutput = VnAsciiPacket.SplitPacket(result);

            // The model text is the third part, after the command name and register number.
            return splitOutput[2];
        }
        #endregion

        #region Register 02
        /// <summary>
        /// Acquires the sensor's hardware revision code.
        /// </summary>
        /// <returns>The hardware revision of the sensor.</returns>
        public int GetHardwareRevision()
        {
            string result = PerformTransaction("VNRRG,02", true, "VNRRG,02");
            var output = VnAsciiPacket.SplitPacket(result);
            // Cached in HardwareRevision for device classes to read later.
            HardwareRevision = Convert.ToInt32(output[2]);

            return HardwareRevision;
        }
        #endregion

        #region Register 03
        /// <summary>
        /// Acquires the sensor's serial number, which is a 15-character string unique for each sensor such as "0111214C1C080B0".
        /// </summary>
        /// <returns>The serial number of the sensor.</returns>
        public string GetSerialNumber()
        {
            string result = PerformTransaction("VNRRG,03", true, "VNRRG,03");
            var output = VnAsciiPacket.SplitPacket(result);
            return output[2];
        }

        /// <summary>
        /// Acquires the sensor's serial number, which is a 15-character string unique for each sensor such as "0111214C1C080B0".
        /// </summary>
        /// <returns>The serial number of the sensor.</returns>
        public string GetOldStyleSerialNumber()
        {
            string result = PerformTransaction("VNRRG,03,1", true, "VNRRG,03");
            var output = VnAsciiPacket.SplitPacket(result);
            // With the extra argument the reply carries one more value, so the serial number is
            // the fourth part.
            return output[3];
        }
        #endregion

        #region Register 04
        /// <summary>
        /// Acquires the sensor's firmware version, such as "1.0.0.0".
        /// </summary>
        /// <returns>The firmware string of the sensor.</returns>
        public Version GetFirmwareVersion()
        {
            string result = PerformTransaction("VNRRG,04", true, "VNRRG,04");
            var output = VnAsciiPacket.SplitPacket(result);
            string versionString = output[2];

            // A device class can supply its own parse. Otherwise new Version parses the text and
            // throws unless it is two to four dot-separated numbers.
            var customVersion = DetermineCustomVersion(versionString);
            var returnVersion = customVersion  ?? new Version(versionString);

            // Cached for the VNDCM transpose and the SyncIn shift. Until this runs, both use
            // 0.0.0.0.
            FirmwareVersion = returnVersion;
            return returnVersion;
        }
        #endregion

        #region Register 05
        /// <summary>
        /// Acquires the serial port baudrate of the sensor, i.e., the serial port speed since the sensor 
        /// used this to determine the baudrate to transmit at.
        /// </summary>
        /// <returns>The current baudrate.</returns>
        public int GetSerialBaudrate()
        {
             string result = PerformTransaction("VNRRG,05", true, "VNRRG,05");
             var output = VnAsciiPacket.SplitPacket(result);
             return Convert.ToInt32(output[2]);
        }

        /// <summary>
        /// Acquires the serial port baudrate of the sensor for serial port 1 or 2, i.e., the serial port speed 
        /// since the sensor used this to determine the baudrate to transmit at.
        /// </summary>
        /// <returns>The current baudrate.</returns>
        public int GetSerialBaudrate(byte serialPortIndex)
        {
            // Hardware support is checked before the index. On single-port hardware even index 1
            // throws InvalidOperationException.
            EnsureMultipleSerialPortsSupported();
            EnsureValidSerialPortIndex(serialPortIndex);

            // The response check leaves out the index, so the reply matches "VNRRG,05" whichever
            // port was asked.
            string result = PerformTransaction(String.Format("VNRRG,05,{0}", serialPortIndex), true, "VNRRG,05");
            var output = VnAsciiPacket.SplitPacket(result);
            return Convert.ToInt32(output[2]);
        }

        /// <summary>
        /// Sets the serial port baudrate of the sensor, i.e., the serial port speed since the sensor 
        /// used this to determine the baudrate to transmit at.
        /// </summary>
        /// <param name="baudrate">The baudrate to set for the serial port.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetSerialBaudrate(int baudrate, bool waitForReply = true)
        {
            // Validated against SupportedBaudrates before anything is sent. This changes only the
            // sensor; the host port keeps its rate until ChangeBaudrate or
            // ChangeHostConnectionBaudrate follows.
            EnsureBaudrateIsValid(baudrate);

            PerformTransaction(string.Format("VNWRG,05,{0}", baudrate), waitForReply, "VNWRG,05");
        }

        /// <summary>
        /// Sets the serial port baudrate of the sensor for serial port 1 or 2, i.e., the serial port speed since 
        /// the sensor used this to determine the baudrate to transmit at.
        /// </summary>
        /// <param name="baudrate">The baudrate to set for the serial port.</param>
        /// <param name="serialPortIndex">The serial port index to set the baudrate on.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetSerialBaudrate(int baudrate, byte serialPortIndex, bool waitForReply = true)
        {
            // Checked in order: port support, baudrate, then index. The first failure throws
            // before anything is sent.
            EnsureMultipleSerialPortsSupported();
            EnsureBaudrateIsValid(baudrate);
            EnsureValidSerialPortIndex(serialPortIndex);

            PerformTransaction(String.Format("VNWRG,05,{0},{1}", baudrate, serialPortIndex), waitForReply, "VNWRG,05");
        }

        /// <summary>
        /// Changes the baudrate of the host's serial port, note that the sensor must already be set to the
        /// demanded baudrate before calling this method to ensure continued communications.
        /// If the sensor has not been set to use the demanded baudrate then a potential sensor may exist where
        /// the constructed <see cref="VnSerialPort"/> object connected with does not match the baudrate setting
        /// on the sensor.
        /// This method 1) Sets the sensor's baudrate to the desired value while temporarily setting
        /// up a <see cref="ErrorCode.InsufficientBaudRate"/> error handler, if this code is found we'll throw a <see cref="VnDeviceException"/>, else
        /// success!!
        /// 2) If success, then we set the host's baudrate to the desired value to match.
        /// This behavior may be overriden by setting <paramref name="pauseForErrorCheck"/> false and this ensures that we will
        /// not attempt to wait for that error potentially increasing program execution speed.
        /// </summary>
        /// <param name="baudrate">The baudrate to change to.</param>
        /// <param name="pauseForErrorCheck">If we should wait for an error ensuring new baudrates are not unsupported.</param>
        public void ChangeBaudrate(int baudrate, bool pauseForErrorCheck = true)
        {
            // Throws InvalidOperationException in stream mode before the connection is touched.
            if (!IsInSerialPortMode) throw new InvalidOperationException("Cannot change the baudrate on a generic stream.");

            EnsureConnected();

            // Setup a tempory event handler when doing this method for error code change. It is
            // removed again however the change ends.
            _cmdRw.AsyncErrorReceived += CmdRwAsyncErrorReceivedCheckForChangeBaudRateFunction;
            try
            {
                // Clears a signal left over from an earlier call, so only an InsufficientBaudRate
                // error during this change counts.
                _waitForErrorDuringChangeBaudRate.Reset();

                // Sent without waiting for a reply. With pauseForErrorCheck true, the next 500 ms are
                // watched for an InsufficientBaudRate error. If one arrives, the exception is thrown
                // and the host port stays at the old rate. With false, the host port switches at once.
                SetSerialBaudrate(baudrate, false);

                // Wait for async message for an async error with the baudrate.
                if(pauseForErrorCheck && _waitForErrorDuringChangeBaudRate.WaitOne(500, false))
                {
                    // If the event is received within the timeout start, then its an issue, 
                    // the sensor is probabaly pumping async messages at too high of a speed.
                    throw VnDeviceException.MakeExceptionFromErrorCode(ErrorCode.InsufficientBaudRate);
                }
            }
            finally
            {
                _cmdRw.AsyncErrorReceived -= CmdRwAsyncErrorReceivedCheckForChangeBaudRateFunction;
            }

            // If baudrate is not supported by hardware, throws a <see cref="VnSerialPort.VnSerialPortException"/>.
            _vnSerialPort.ChangeBaudrate(baudrate);
        }

        /// <summary>
        /// Changes the baudrate of the host's serial port, note that the sensor must already be set to the
        /// demanded baudrate before calling this method to ensure continued communications.
        /// If the sensor has not been set to use the demanded baudrate then a potential sensor may exist where
        /// the constructed <see cref="VnSerialPort"/> object connected with does not match the baudrate setting
        /// on the sensor.
        /// </summary>
        /// <param name="baudrate">The baudrate to change to.</param>
        public void ChangeHostConnectionBaudrate(int baudrate)
        {
            if (!IsInSerialPortMode) throw new InvalidOperationException("Cannot change the baudrate on a generic stream.");

            // Changes only the host side. The sensor must already run at this rate, or later
            // commands get no reply.
            EnsureConnected();

            // If baudrate is not supported by hardware, throws a <see cref="VnSerialPort.VnSerialPortException"/>.
            _vnSerialPort.ChangeBaudrate(baudrate);
        }

        /// <summary>
        /// Determines what baudrate the connected TorteDex sensor is running at. If no sensor
        /// is found, then false is returned.
        /// </summary>
        /// <returns>True to indicate if the sensor was found or not.</returns>
        public bool FindSensorWithUnknownBaudrate()
        {
            // Copies the rates so the sort below works on a private list.
            var sortedBaudrates = new List<int>(SupportedBaudrates);
            
            // Sort from biggest to smallest so we start our search at the fastet baudrate.
            // We want to start with the fasted baudrate since we have a three way case:
            // 1.) We successfully communicate on each of the uppper baudrates (highly unlikely)
            // 2.) We find out the sensor is at our choosen baudrate
            // 3.) We try a bunch of higher baudrates, and then one of them is the sensors natural
            //     baudrate and so we get a false positive, but in fact its lower than the last
            //     baudrate we choose. This is highly likely.
            // -----------
            // How can we prevent case 3? By iterating over all the baudrates listed, always check
            // to see if the one we are looking for (the sensors natural state) is the one we've found
            // already, we can immediatly return true for success then rather than wait for a timeout.
            sortedBaudrates.Sort((x, y) => -x.CompareTo(y));

            // Saved here and restored after the loop, because the loop overwrites them for short
            // probes at each rate.
            var origRetransmitsEnabled = RetransmitsEnabled;
            var origResponseTimeout = ResponseTimeout;
            var origRetransmitDelay = RetransmitDelay;

            var foundDevice = false;

            try
            {
                // Tries 921600 first and 9600 last. Only the host port is switched on each pass; the
                // sensor's rate is never written.
                foreach (var baudrate in sortedBaudrates)
                {
                    // Try comm.
                    _vnSerialPort.ChangeBaudrate(baudrate);

                    // We want the fast transmits enabled for the upper baudrates so set it first.
                    RetransmitsEnabled = true;

                    // Each probe waits DefaultRetransmitDelay (200 ms) for a reply, retransmitting
                    // every 50 ms below 115200 and every 25 ms from 115200 up. If every probe ends at
                    // its timeout, a search that finds nothing spends about 9 × 200 ms ≈ 1.8 s.
                    if (baudrate < 115200)
                    {
                        ResponseTimeout = DefaultRetransmitDelay;
                        RetransmitDelay = 50;
                    }
                    else
                    {
                        ResponseTimeout = DefaultRetransmitDelay;
                        RetransmitDelay = 25;
                    }

                    try
                    {
                        // Any reply to the model number read ends the search, with the host port left
                        // at that rate. Only TimeoutException moves on to the next rate; any other
                        // exception leaves the method. If no rate answers, the host port is left at
                        // 9600.
                        GetModelNumber();
                        foundDevice = true;
                        break;
                    }
                    catch (TimeoutException)
                    {
                        // Can just safely pass here.
                    }
                }
            }
            finally
            {
                // Restore parameters.
                RetransmitsEnabled = origRetransmitsEnabled;
                // Put back whether or not a sensor was found, and when a probe throws.
                ResponseTimeout = origResponseTimeout;
                RetransmitDelay = origRetransmitDelay;
            }

            // Did we find the sensor?
            return foundDevice;
        }

        /// <summary>
        /// Temporary event method while changing baudrates.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Data.</param>
        private void CmdRwAsyncErrorReceivedCheckForChangeBaudRateFunction(object sender, CommandReaderWriter.ErrorMessageReceivedEventArgs e)
        {
            // Ensure that the error code we are looking for is the only one set.
            if (e.ErrorCode == (int)ErrorCode.InsufficientBaudRate)
                _waitForErrorDuringChangeBaudRate.Set();

            // Else ignored.
        }
        #endregion

        #region Register 06
        /// <summary>
        /// Gets the asynchronous data output type that is output on the sensor. Calling this method issues a 
        /// register read request.  For the most recent values, it is best to use position 0 in the index 
        /// to <see cref="CurrentMeasurements"/>.
        /// </summary>
        /// <returns>The asynchronous data output type.</returns>
        public AsyncOutputType GetAsyncDataOutputType()
        {
            var result = PerformTransaction("VNRRG,06", true, "VNRRG,06");
            var outputVector = VnAsciiPacket.SplitPacket(result);

            // Raw integer cast, so a value without a member stays a plain number.
            return (AsyncOutputType)Convert.ToInt32(outputVector[2]);
        }

        /// <summary>
        /// Gets the asynchronous data output type that is output on the selected serial port of the sensor. 
        /// Calling this method issues a register read request.
        /// For the most recent values, it is best to use position 0 in the index to <see cref="CurrentMeasurements"/>.
        /// </summary>
        /// <param name="serialPortIndex">The serial port index to check the output type for.</param>
        /// <returns>The asynchronous data output type.</returns>
        public AsyncOutputType GetAsyncDataOutputType(byte serialPortIndex)
        {
            EnsureMultipleSerialPortsSupported();
            EnsureValidSerialPortIndex(serialPortIndex);

            // The response check leaves out the index, as in GetSerialBaudrate(byte).
            var result = PerformTransaction(String.Format("VNRRG,06,{0}", serialPortIndex), true, "VNRRG,06");
            var outputVector = VnAsciiPacket.SplitPacket(result);

            return (AsyncOutputType)Convert.ToInt32(outputVector[2]);
        }

        /// <summary>
        /// Sets the asynchronous data output type that is output on the sensor.
        /// </summary>
        /// <param name="type">The output type.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetAsyncDataOutputType(AsyncOutputType type, bool waitForReply = true)
        {
            // The enum's number is what goes out: YprMagAccelAngular sends 14.
            var str = String.Format("VNWRG,06,{0}", (int)type);
            PerformTransaction(str, waitForReply, "VNWRG,06");
        }

        /// <summary>
        /// Sets the asynchronous data output type that is output on the selected serial port of the sensor. 
        /// </summary>
        /// <param name="type">The output type.</param>
        /// <param name="serialPortIndex">The serial port index to set the output type for.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetAsyncDataOutputType(AsyncOutputType type, byte serialPortIndex, bool waitForReply = true)
        {
            EnsureMultipleSerialPortsSupported();
            EnsureValidSerialPortIndex(serialPortIndex);

            // The type comes before the port index in the command.
            var str = String.Format("VNWRG,06,{0},{1}", (int)type, serialPortIndex);
            PerformTransaction(str, waitForReply, "VNWRG,06");
        }
        #endregion

        #region Register 07
        /// <summary>
        /// Gets the asynchronous data output frequency.
        /// </summary>
        /// <returns>The async data output frequency setting.</returns>
        public int GetAsyncDataOutputFrequency()
        {
            var result = PerformTransaction("VNRRG,07", true, "VNRRG,07");
            var outputVector = VnAsciiPacket.SplitPacket(result);
            return Convert.ToInt32(outputVector[2]);
        }

        /// <summary>
        /// Gets the asynchronous data output frequency of the selected serial port on the sensor.  
        /// </summary>
        /// <returns>The async data output frequency setting.</returns>
        public int GetAsyncDataOutputFrequency(byte serialPortIndex)
        {
            EnsureMultipleSerialPortsSupported();
            EnsureValidSerialPortIndex(serialPortIndex);

            // The response check leaves out the index, as in GetSerialBaudrate(byte).
            var result = PerformTransaction(String.Format("VNRRG,07,{0}", serialPortIndex), true, "VNRRG,07");
            var outputVector = VnAsciiPacket.SplitPacket(result);
            return Convert.ToInt32(outputVector[2]);
        }

        /// <summary>
        /// Sets the asynchronous data output frequency.
        /// This value must be 1, 2, 4, 5, 10, 20, 25, 40, 50, 100, and 200 Hz.
        /// </summary>
        /// <param name="freq">The output frequency in Hz.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetAsyncDataOutputFrequency(int freq, bool waitForReply = true)
        {
            EnsureAsyncDataOuputFrequencyIsValid(freq);

            var str = string.Format("VNWRG,07,{0}", freq);
            PerformTransaction(str, waitForReply, "VNWRG,07");
        }

        /// <summary>
        /// Sets the asynchronous data output frequency of the selected serial port on the sensor.
        /// This value must be 1, 2, 4, 5, 10, 20, 25, 40, 50, 100, and 200 Hz.
        /// </summary>
        /// <param name="freq">The output frequency in Hz.</param>
        /// <param name="serialPortIndex">The serial port index to set the output frequency for.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetAsyncDataOutputFrequency(int freq, byte serialPortIndex, bool waitForReply = true)
        {
            // The frequency is checked before port support, so a bad frequency throws
            // ArgumentException even on single-port hardware.
            EnsureAsyncDataOuputFrequencyIsValid(freq);
            EnsureMultipleSerialPortsSupported();
            EnsureValidSerialPortIndex(serialPortIndex);

            var str = string.Format("VNWRG,07,{0},{1}", freq, serialPortIndex);
            PerformTransaction(str, waitForReply, "VNWRG,07");
        }
        #endregion

        #region Async Pause
        /// <summary>
        /// Pauses ASync data output. This register provides a hook to stop async data output
        /// from the sensor. This is a helpful feature when it is known that a preconfigured setting is
        /// to be written to the sensor. By pausing, the setting can be set without risking occuring a
        /// <see cref="VnCommandFailedException"/> because an async message was sent from the sensor and was parsed
        /// instead of the desired response.
        /// </summary>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void PauseAsyncDataOutput(bool waitForReply = true)
        {
            // Sent with no response check.
            PerformTransaction("VNASY,0",waitForReply);
        }

        /// <summary>
        /// Resumes ASync data output.
        /// </summary>
        /// <see cref="PauseAsyncDataOutput"/>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void ResumeAsyncDataOutput(bool waitForReply = true)
        {
            PerformTransaction("VNASY,1", waitForReply);
        }
        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the indoor heading mode control configuration setting.
        /// </summary>
        /// <returns>The max rate error. In m/s.</returns>
        public float GetIndoorHeadingModeControl()
        {
            var result = PerformTransaction("VNRRG,48", true, "VNRRG,48");
            var extract = SplitPacketAndRemove(result);
            return ParseAsVnFloat(extract.Dequeue());
        }

        /// <summary>
        /// Sets the indoor heading mode control configuration setting.
        /// </summary>
        /// <param name="maxRateError">Maximum allowed gyroscope rate error. -1 to disable. In m/s.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetIndoorHeadingModeControl(float maxRateError, bool waitForReply = true)
        {
            // Formatted with UsaCulture in the default numeric form; the second value is a fixed
            // 0.
            PerformTransaction(String.Format(UsaCulture, "VNWRG,48,{0},0", maxRateError), waitForReply);
        }
        #endregion

        #region Register 80
        /// <summary>
        /// Acquires the delta theta and delta velocity.
        /// </summary>
        /// <param name="deltaTime">DT Integration time</param>
        /// <param name="deltaTheta">Integrated angular displacement.</param>
        /// <param name="deltaVelocity">Integrated velocity increment.</param>
        public void GetDeltaThetaAndDeltaVelocity(out float deltaTime, out Vector3 deltaTheta, out Vector3 deltaVelocity)
        {
            var result = PerformTransaction("VNRRG,80", true, "VNRRG,80");
            var extract = SplitPacketAndRemove(result);

            deltaTime = ParseAsVnFloat(extract.Dequeue());
            deltaTheta = ExtractVector3Float(extract);
            deltaVelocity = ExtractVector3Float(extract);
        }
        #endregion

        #region Register 85
        /// <summary>
        /// Acquires the current IMU Filtering Configuration Register Values.
        /// </summary>
        /// <param name="magWindowSize">The moving average filtering window size. Zero for no filtering.</param>
        /// <param name="accelWindowSize">The moving average filtering window size. Zero for no filtering.</param>
        /// <param name="gyroWindowSize">The moving average filtering window size. Zero for no filtering.</param>
        /// <param name="tempWindowSize">The moving average filtering window size. Zero for no filtering.</param>
        /// <param name="presWindowSize">The moving average filtering window size. Zero for no filtering.</param>
        /// <param name="magFilterMode">The filter mode for the measurment.</param>
        /// <param name="accelFilterMode">The filter mode for the measurment.</param>
        /// <param name="gyroFilterMode">The filter mode for the measurment.</param>
        /// <param name="tempFilterMode">The filter mode for the measurment.</param>
        /// <param name="presFilterMode">The filter mode for the measurment.</param>
        public void GetImuFilteringConfiguration(out ushort magWindowSize, out ushort accelWindowSize, out ushort gyroWindowSize, out ushort tempWindowSize, out ushort presWindowSize, out ImuFilterMode magFilterMode, out ImuFilterMode accelFilterMode, out ImuFilterMode gyroFilterMode, out ImuFilterMode tempFilterMode, out ImuFilterMode presFilterMode)
        {
            var result = PerformTransaction("VNRRG,85", true, "VNRRG,85");
            var extract = SplitPacketAndRemove(result);

            magWindowSize = ExtractUInt16(extract);
            accelWindowSize = ExtractUInt16(extract);
            gyroWindowSize = ExtractUInt16(extract);
            tempWindowSize = ExtractUInt16(extract);
            presWindowSize = ExtractUInt16(extract);
            magFilterMode = (ImuFilterMode)ExtractUInt8(extract);
            accelFilterMode = (ImuFilterMode)ExtractUInt8(extract);
            gyroFilterMode = (ImuFilterMode)ExtractUInt8(extract);
            tempFilterMode = (ImuFilterMode)ExtractUInt8(extract);
            presFilterMode = (ImuFilterMode)ExtractUInt8(extract);
        }

        /// <summary>
        /// Sets the IMU Filtering Configuration Register values.
        /// </summary>
        /// <param name="magWindowSize">The moving average filtering window size. Zero for no filtering.</param>
        /// <param name="accelWindowSize">The moving average filtering window size. Zero for no filtering.</param>
        /// <param name="gyroWindowSize">The moving average filtering window size. Zero for no filtering.</param>
        /// <param name="tempWindowSize">The moving average filtering window size. Zero for no filtering.</param>
        /// <param name="presWindowSize">The moving average filtering window size. Zero for no filtering.</param>
        /// <param name="magFilterMode">The filter mode for the measurment.</param>
        /// <param name="accelFilterMode">The filter mode for the measurment.</param>
        /// <param name="gyroFilterMode">The filter mode for the measurment.</param>
        /// <param name="tempFilterMode">The filter mode for the measurment.</param>
        /// <param name="presFilterMode">The filter mode for the measurment.</param>
        /// <param name="waitForReply">Boolean which provides option to wait for reply or not. 
        /// Enter <c>true</c> to wait for the reply and <c>false</c> to only send the command.</param>
        public void SetImuFilteringConfiguration(ushort magWindowSize, ushort accelWindowSize, ushort gyroWindowSize, ushort tempWindowSize, ushort presWindowSize, ImuFilterMode magFilterMode, ImuFilterMode accelFilterMode, ImuFilterMode gyroFilterMode, ImuFilterMode tempFilterMode, ImuFilterMode presFilterMode, bool waitForReply = true)
        {
            // Window sizes go out as integers and the filter modes as bytes, in the order the
            // getter reads them.
            PerformTransaction(String.Format("VNWRG,85,{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}",
                magWindowSize, accelWindowSize, gyroWindowSize, tempWindowSize, presWindowSize, (byte)magFilterMode,
                (byte)accelFilterMode, (byte)gyroFilterMode, (byte)tempFilterMode, (byte)presFilterMode), waitForReply
                , null);
        }
        #endregion

        #region Enumerations
        /// <summary>
        /// The asynchronous data output types of the sensor.
        /// </summary>
        public enum AsyncOutputType
        {
            /// <summary>
            /// The numbers are what SetAsyncDataOutputType sends and GetAsyncDataOutputType reads.
            /// 24 to 27 and 31 to 245 have no member. ProcessConnectedVnSerialPort finds the header
            /// attribute by member name, and the header text must match a case in
            /// ParseReceivedAsyncOutputPacket for the packet to be parsed.
            /// </summary>
            [Description("No Output")]
            Off = 0,
            [Description("Yaw, Pitch, Roll")]
            [AsyncOutputHeader("VNYPR")]
            Ypr = 1,
            [Description("Quaternion")]
            [AsyncOutputHeader("VNQTN")]
            Quat = 2,
            [Description("Quaternion and Magnetic")]
            [AsyncOutputHeader("VNQTM")]
            QuatMag = 3,
            [Description("Quaternion and Acceleration")]
            [AsyncOutputHeader("VNQTA")]
            QuatAccel = 4,
            [Description("Quaternion and Angular Rate")]
            [AsyncOutputHeader("VNQTR")]
            QuatAngular = 5,
            [Description("Quaternion, Magnetic and Acceleration")]
            [AsyncOutputHeader("VNQMA")]
            QuatMagAccel = 6,
            [Description("Quaternion, Acceleration and Angular Rate")]
            [AsyncOutputHeader("VNQAR")]
            QuatAccelAngular = 7,
            [Description("Quaternion, Magnetic, Acceleration and Angular Rate")]
            [AsyncOutputHeader("VNQMR")]
            QuatMagAccelAngular = 8,
            [Description("Directional Cosine Orientation Matrix")]
            [AsyncOutputHeader("VNDCM")]
            Dcm = 9,
            [Description("Magnetic")]
            [AsyncOutputHeader("VNMAG")]
            Mag = 10,
            [Description("Acceleration")]
            [AsyncOutputHeader("VNACC")]
            Accel = 11,
            [Description("Angular Rate")]
            [AsyncOutputHeader("VNGYR")]
            Angular = 12,
            [Description("Magnetic, Acceleration and Angular Rate")]
            [AsyncOutputHeader("VNMAR")]
            MagAccelAngular = 13,
            [Description("YawPitchRoll, Magnetic, Acceleration and Angular Rate")]
            [AsyncOutputHeader("VNYMR")]
            YprMagAccelAngular = 14,
            [Description("YawPitchRoll, Magnetic, Acceleration and Uncompensated Angular Rate")]
            [AsyncOutputHeader("VNYCM")]
            YprMagAccelUncompAngular = 15,
            [Description("YawPitchRoll, True Body Acceleration and Angular Rates")]
            [AsyncOutputHeader("VNYBA")]
            YprBodyTrueAccelerationAndAngularRates = 16,
            [Description("YawPitchRoll, True Inertial Acceleration and Angular Rates")]
            [AsyncOutputHeader("VNYIA")]
            YprInertialTrueAccelerationAndAngularRates = 17,
            [Description("YawPitchRoll, Inertial Magnetic, Inertial Acceleration and Angular Rates")]
            [AsyncOutputHeader("VNICM")]
            YprInertialMagAccelAndAngular = 18,
            [Description("IMU Measurements")]
            [AsyncOutputHeader("VNIMU")]
            ImuMeasurements = 19,
            [Description("GPS LLA")]
            [AsyncOutputHeader("VNGPS")]
            GpsLla = 20,
            [Description("GPS ECEF")]
            [AsyncOutputHeader("VNGPE")]
            GpsEcef = 21,
            [Description("INS LLA")]
            [AsyncOutputHeader("VNINS")]
            InsLla = 22,
            [Description("INS ECEF")]
            [AsyncOutputHeader("VNINE")]
            InsEcef = 23,
            [Description("INS LLA 2")]
            [AsyncOutputHeader("VNISL")]
            InsLla2 = 28,
            [Description("INS ECEF 2")]
            [AsyncOutputHeader("VNISE")]
            InsEcef2 = 29,
            [Description("Delta Theta and Delta Velocity")]
            [AsyncOutputHeader("VNDTV")]
            DeltaThetaAndDeltaVelocity = 30,
            /// <summary>
            /// No header attribute, so this type is never registered as ASCII output; the same
            /// holds for InsDebug.
            /// </summary>
            [Description("INS State and IMU/GPS Measurements")]
            InsStateImuGpsMeasurements = 246,
            [Description("INS Debug")]
            InsDebug = 247,
            [Description("Raw Voltage")]
            [AsyncOutputHeader("VNRAW")]
            RawVoltage = 252,
            [Description("Magnetic, Acceleration and Uncompensated Angular Rate")]
            [AsyncOutputHeader("VNCMV")]
            MagAccelUncompAngular = 253,
            [Description("Kalman Filter State Vector")]
            [AsyncOutputHeader("VNSTV")]
            FilterStateVector = 254,
            [Description("Kalman Filter State Covariance Matrix Diagonal")]
            [AsyncOutputHeader("VNCOV")]
            FilterCovMatrixDiagonal = 255,
        }

        /// <summary>
        /// The checksum modes of the communication protocol.
        /// </summary>
        public enum ChecksumMode
        {
            /// <summary>
            /// Cast to a byte in register 30. There is no member for 2, so a read of 2 stays a raw
            /// value.
            /// </summary>
            None = 0,
            Crc8 = 1,
            Crc16 = 3,
        }

        /// <summary>
        /// The counter modes of the communication protocol.
        /// </summary>
        public enum CountMode
        {
            Off = 0,
            SyncInCount = 1,
            SyncInTime = 2,
            SyncOutCount = 3,
            GpsPps = 4,
        }

        /// <summary>
        /// The bias compensation used for delta theta and delta velocity.
        /// </summary>
        public enum DeltaCompensation
        {
            None = 0,
            Bias = 1,
        }

        /// <summary>
        /// The integration frame used for delta theta and delta velocity.
        /// </summary>
        public enum DeltaIntegrationFrame
        {
            BodyFrame = 0,
            NedFrame = 1,
        }

        /// <summary>
        /// The error codes reported by the sensor.
        /// </summary>
        public enum ErrorCode
        {
            /// <summary>
            /// Compared as an int against the codes carried by error events.
            /// </summary>
            HardFault = 1,
            SerialBufferOverflow = 2,
            InvalidChecksum = 3,
            InvalidCommand = 4,
            NotEnoughParameters = 5,
            TooManyParameters = 6,
            InvalidParameter = 7,
            InvalidRegister = 8,
            UnauthorizedAccess = 9,
            WatchdogReset = 10,
            OutputBufferOverflow = 11,
            /// <summary>
            /// The only code the temporary handler in ChangeBaudrate reacts to.
            /// </summary>
            InsufficientBaudRate = 12,
            ErrorBufferOverflow = 255,
        }

        /// <summary>
        /// The error reporting modes of the communication protocol.
        /// </summary>
        public enum ErrorMode
        {
            Ignore = 0,
            Send = 1,
            SendAndDisableAsync = 2,
        }

        /// <summary>
        /// The modes for using external sensors in the filter.
        /// </summary>
        public enum ExternalSensorMode
        {
            Internal = 0,
            ExternalAt200Hz = 1,
            ExternalOnUpdate = 2,
        }

        /// <summary>
        /// The VPE filtering modes.
        /// </summary>
        public enum FilteringMode
        {
            Off = 0,
            Mode1 = 1,
        }

        /// <summary>
        /// The VPE heading modes.
        /// </summary>
        public enum HeadingMode
        {
            Absolute = 0,
            Relative = 1,
            Indoor = 2,
        }

        /// <summary>
        /// The soft and hard iron calibration modes.
        /// </summary>
        public enum HsiMode
        {
            Off = 0,
            Run = 1,
            Reset = 2,
        }

        /// <summary>
        /// The soft and hard iron calibration output types.
        /// </summary>
        public enum HsiOutput
        {
            [Obsolete("This option is obsolete for VN-100 firmware v2.0 and greater and VN-200 firmware v1.0 and greater.")]
            CalOff = 0,
            NoOnboard = 1,
            [Obsolete("This option is obsolete for VN-100 firmware v2.0 and greater and VN-200 firmware v1.0 and greater.")]
            CalAuto = 2,
            UseOnboard = 3,
        }

        /// <summary>
        /// The IMU measurement filtering modes.
        /// </summary>
        public enum ImuFilterMode
        {
            None = 0,
            RawUncompensated = 1,
            Compensated = 2,
            UncompensatedAndCompensated = 3,
        }

        /// <summary>
        /// The magnetic fusion algorithm modes.
        /// </summary>
        public enum MagneticMode
        {
            TwoD = 0,
            ThreeD = 1,
        }

        /// <summary>
        /// The status reporting modes of the communication protocol.
        /// </summary>
        public enum StatusMode
        {
            Off = 0,
            VpeStatus = 1,
            InsStatus = 2,
        }

        /// <summary>
        /// The active edge of the SYNC_IN signal.
        /// </summary>
        public enum SyncInEdge
        {
            Rising = 0,
            Falling = 1,
        }

        /// <summary>
        /// The modes of the SYNC_IN signal.
        /// </summary>
        public enum SyncInMode
        {
            /// <summary>
            /// The obsolete raw values 0 to 2 are the ones the register 32 shift maps onto Count,
            /// Imu and Async (3 to 5) on early VN-100 firmware.
            /// </summary>
            [Obsolete("This option is obsolete for VN-100 firmware version 2.0 and greater and VN-200 firmware version 1.0 and greater.")]
            Count2 = 0,
            [Obsolete("This option is obsolete for VN-100 firmware version 2.0 and greater and VN-200 firmware version 1.0 and greater.")]
            Adc2 = 1,
            [Obsolete("This option is obsolete for VN-100 firmware version 2.0 and greater and VN-200 firmware version 1.0 and greater.")]
            Async2 = 2,
            Count = 3,
            Imu = 4,
            Async = 5,
            [Obsolete("This option is obsolete for VN-200 firmware 1.0 and greater.")]
            GpsPps = 6,
        }

        /// <summary>
        /// The modes of the SYNC_OUT signal.
        /// </summary>
        public enum SyncOutMode
        {
            None = 0,
            ImuStart = 1,
            ImuReady = 2,
            AhrsIns = 3,
            GpsPps = 6,
        }

        /// <summary>
        /// The pulse polarity of the SYNC_OUT signal.
        /// </summary>
        public enum SyncOutPolarity
        {
            NegativePulse = 0,
            PositivePulse = 1,
        }

        /// <summary>
        /// The VPE tuning modes.
        /// </summary>
        public enum TuningMode
        {
            Off = 0,
            Mode1 = 1,
        }
        #endregion

    }
}
