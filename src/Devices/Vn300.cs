using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using JetBrains.Annotations;
using TorteDex.Communication;
using TorteDex.Common;
using TorteDex.Maths.LinearAlgebra;

namespace TorteDex.Devices
{
	/// <summary>
	/// Provides methods for accessing the higher-end functionality of a TorteDex VN-300.
	/// </summary>
	public class Vn300 : VnDevice
	{
		/// <summary>
		/// Shared encoder for the plain-text console commands sent during ReadGpsMeas; received
		/// bytes are decoded separately in SsOnDataReceived.
		/// </summary>
		private readonly UTF8Encoding _encoding = new UTF8Encoding();

		/// <summary>
		/// Collects console text for the current ReadGpsMeas call only; it is replaced at the start
		/// of each call, so overlapping calls would share and clobber it.
		/// </summary>
		private StringBuilder sb;
		/// <summary>
		/// Returns whatever text the unit printed in answer to "gps meas" within a fixed
		/// five-second window, so output arriving later is lost. Blocks the caller for roughly
		/// seven seconds or more because of the fixed sleeps.
		/// </summary>
		public string ReadGpsMeas()
		{
			// Kept so the link can be put back on its original rate once the console exchange is
			// done.
			var oldBaud = SerialPortBaudrate;
			// Async output is paused first so streamed data does not mix into the captured console
			// text.
			PauseAsyncDataOutput();
			sb = new StringBuilder();
			// The console sequence below runs at 115200, so the link is switched only when it is
			// on another rate.
			if (oldBaud != 115200)
			ChangeBaudrate(115200);
			if (DeviceType == VnDeviceType.Vn300ThermalRugged)
			{
				// The thermal rugged model enters and leaves this mode with VNDBS,3,x instead of
				// the VNSPS command used for the other models.
				PerformTransaction("VNDBS,3,1", true, "VNDBS,3,1");
				Thread.Sleep(500);
				PerformTransaction("VNCMD", true, "VNCMD");
				Thread.Sleep(500);
				// The handler is attached only around the "gps meas" request, so the captured text
				// holds just the reply to it and not the echoes of the setup commands.
				_ss.DataReceived += SsOnDataReceived;
				_ss.Send(_encoding.GetBytes("gps meas\r\n"),DateTimePrecise.Now);
				Thread.Sleep(5000);
				// Detached before "exit" so the exit reply is not appended to the result.
				_ss.DataReceived -= SsOnDataReceived;
				_ss.Send(_encoding.GetBytes("exit\r\n"),DateTimePrecise.Now);
				Thread.Sleep(500);
				PerformTransaction("VNDBS,3,0", true, "VNDBS,3,0");
			}
			else
			{
				// Each setup command is followed by a 500 ms pause to give the unit time to switch
				// modes before the next command.
				PerformTransaction("VNSPS,1,1,115200", true, "VNSPS,1,1,115200");
				Thread.Sleep(500);
				PerformTransaction("VNCMD", true, "VNCMD");
				Thread.Sleep(500);
				_ss.DataReceived += SsOnDataReceived;
				_ss.Send(_encoding.GetBytes("gps meas\r\n"), DateTimePrecise.Now);
				Thread.Sleep(5000);
				_ss.DataReceived -= SsOnDataReceived;
				_ss.Send(_encoding.GetBytes("exit\r\n"), DateTimePrecise.Now);
				Thread.Sleep(500);
				PerformTransaction("VNSPS,1,0,115200", true, "VNSPS,1,0,115200");
				Thread.Sleep(500);
				// On this path "exit" is sent a second time after the VNSPS switch back; the
				// thermal rugged path does not do this.
				_ss.Send(_encoding.GetBytes("exit\r\n"), DateTimePrecise.Now);
			}
			Thread.Sleep(500);

			// Restored before resuming async output so the resume command goes out at the caller's
			// original rate.
			if (oldBaud != 115200)
				ChangeBaudrate(oldBaud);
			// If resuming fails, the link is assumed to be in a mixed state. The port is forced to
			// 115200 and the rate change is retried. A second failure propagates to the caller.
			try
			{
				ResumeAsyncDataOutput();
			}
			catch (Exception)
			{
				_vnSerialPort.ChangeBaudrate(115200);
				Thread.Sleep(100);
				ChangeBaudrate(oldBaud);
				ResumeAsyncDataOutput();
			}
			return sb.ToString();
		}

		private void SsOnDataReceived(object sender, StreamDataEventArgs e)
		{
			// Each chunk is decoded on its own, so a multi-byte UTF-8 character split across two
			// chunks will not decode correctly.
			sb.Append(Encoding.UTF8.GetString(e.Data));
		}

		#region Factory Default Configuration Register Values

		/// <summary>
		/// Default baseline from the primary to the secondary antenna: 1.0 along the first axis,
		/// zero on the others.
		/// </summary>
		public static Vector3 FactoryDefaultGpsCompassBaselineConfigurationPosition
		{
			get { return new Vector3(1.0, 0.0, 0.0); }
		}

		public static Vector3 FactoryDefaultGpsCompassBaselineConfigurationUncertainty
		{
			// 0.0254 equals one inch expressed in meters, applied on each axis.
			get { return new Vector3(0.0254, 0.0254, 0.0254); }
		}

		public override AsyncOutputType FactoryDefaultAsyncOutputType
		{
			get { return AsyncOutputType.InsLla; }
		}

		public override bool FactoryDefaultUseMagModel
		{
			get { return true; }
		}

		public override bool FactoryDefaultUseGravityModel
		{
			get { return true; }
		}

		public override uint FactoryDefaultRecalcThreshold
		{
			get { return 1000; }
		}

		public override float FactoryDefaultYear
		{
			get { return 0; }
		}

		public override Vector3 FactoryDefaultLatitudeLongitudeAltitude
		{
			get { return Vector3.Zero; }
		}

		public override Vector3 FactoryDefaultMagneticReferenceVector
		{
			get { return new Vector3(1.0, 0.0, 1.8); }
		}

		#endregion

		/// <summary>
		/// Use this constructor if you are connecting to your device over a serial port. If you are connecting over
		/// any other type of stream, use the constructor that accepts an ISimpleStream.
		/// </summary>
		/// <param name="comPort">The name of the serial port to use. Ex: "COM1".</param>
		/// <param name="baudrate">The baud rate to communicate over.</param>
		public Vn300(string comPort, int baudrate) : base(comPort, baudrate)
		{
		}

		/// <summary>
		/// Use this constructor if you are connecting to your device over a non-serial port stream, such as TCP or UDP.
		/// If you are connecting over serial ports, use the constructor that accepts a port name and/or baud rate.
		/// </summary>
		/// <param name="ss"></param>
		public Vn300(ISimpleStream ss) : base(ss)
		{
		}

		/// <summary>
		/// Use this constructor to connect through an existing VnSerialPort.
		/// </summary>
		/// <param name="vnSerialPort"></param>
		public Vn300(VnSerialPort vnSerialPort) : base(vnSerialPort)
		{
		}

		#region Supports

		public override bool SupportsReferenceFrameRotation
		{
			get { return true; }
		}

		public override bool SupportsAsyncPause
		{
			get { return true; }
		}

		public override bool SupportsMagnetometerCompensation
		{
			get { return true; }
		}

		public override bool SupportsAccelerationCompensation
		{
			get { return true; }
		}

		public override bool SupportsGyroCompensation
		{
			get { return true; }
		}

		public override bool SupportsImuFilteringConfiguration
		{
			get { return true; }
		}

		public override bool SupportsDeltaThetaAndDeltaVelocityConfiguration
		{
			get { return true; }
		}

		public override bool SupportsOldStyleGpsConfiguration
		{
			get { return false; }
		}

		public override bool SupportsGpsConfiguration
		{
			get { return false; }
		}

		public override bool SupportsMagnetometerCalibrationControl
		{
			get { return false; }
		}

		public override bool SupportsStartupFilterBiasEstimate
		{
			get { return true; }
		}

		public override bool SupportsGpsAntennaOffset
		{
			get { return true; }
		}

		public override bool SupportsVpeBasicControl
		{
			get { return false; }
		}

		public override bool SupportsVpeMagnetometerBasicTuning
		{
			get { return false; }
		}

		public override bool SupportsVpeAccelerometerBasicTuning
		{
			get { return false; }
		}

		public override bool SupportsInsBasicConfiguration
		{
			get { return true; }
		}

		public override bool SupportsVelocityCompensationControl
		{
			get { return false; }
		}

		public override bool SupportsMagneticAndGravityReferenceVectors
		{
			get { return true; }
		}

		public override bool SupportsReferenceVectorConfiguration
		{
			get { return true; }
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
			get { return true; }
		}

		public override bool SupportsBinaryConfiguration
		{
			get { return true; }
		}

		public override bool SupportsGpsCompassBaselineConfiguration
		{
			get { return true; }
		}

		public override bool SupportsBinaryOutputOnSerial1AndSerial2
		{
			get { return false; }
		}

		public override bool SupportsGaussUnitsForMagneticMeasurements
		{
			get { return true; }
		}

		public override bool SupportsImuRateConfiguration
		{
			get { return false; }
		}

		public override bool SupportsVpeMagnetometerAdvancedTuning
		{
			get { return false; }
		}

		public override bool SupportsVpeAccelerometerAdvancedTuning
		{
			get { return false; }
		}

		public override bool SupportsVpeGyroBasicTuning
		{
			get { return false; }
		}

		public override bool SupportsFilterMeasurementsVarianceParameters
		{
			get { return false; }
		}

		public override bool SupportsFilterActiveTuningParameters
		{
			get { return false; }
		}

		public override bool SupportsAccelerationGain
		{
			get { return false; }
		}

		public override bool SupportsIndoorHeadingModeControl
		{
			get { return false; }
		}

		public override bool SupportsFilterBasicControl
		{
			get { return false; }
		}

		public override bool SupportsFilterStartupGyroBias
		{
			get { return false; }
		}

		public override IEnumerable<AsyncOutputType> SupportedAsyncOutputTypes
		{
			get
			{
				// The first entry, default(AsyncOutputType), is the enum's zero value, which
				// normally means output is off. Callers receive a fresh array on every read.
				return new List<AsyncOutputType>
				{
					default(AsyncOutputType),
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

		#region Synchronization Control Sync Out Mode Factory Default
		/// <summary>
		/// Gets the factoy default sync out mode for the VN-300
		/// </summary>
		public static SyncOutMode FactoryDefaultSyncOutMode
		{
			get { return SyncOutMode.GpsPps; }
		}
		/// <summary>
		/// Gets the factory default sync out polarity for the VN-300
		/// </summary>
		public static SyncOutPolarity FactoryDefaultSyncOutPolarity
		{
			get { return SyncOutPolarity.PositivePulse; }
		}
		/// <summary>
		/// Gets the factory default pulse width for the VN-300
		/// </summary>
		public static uint FactoryDefaultSyncOutPulseWidth
		{
			// Sent to the device unscaled; its unit is whatever the sync register expects.
			get { return 100000000; }
		}

		#endregion

		/// <summary>
		/// Get current GPS compass position and uncertainty.
		/// </summary>
		/// <param name="position">The current position.</param>
		/// <param name="uncertainty">The current uncertainty. It is the Standard Deviation of position over
		/// numMeas samples in 3 axes in meters, 1 sigma.</param>
		public void GetGpsCompassBaselineConfiguration(out Vector3 position, out Vector3 uncertainty)
		{
			// Register 93 holds six floats: the three position values followed by the three
			// uncertainty values. The extraction order below must match this.
			var echo = PerformTransaction("VNRRG,93", true, "VNRRG,93");
			// The Extract calls take values from the front of this list in turn, so their order
			// decides which field each value lands in.
			var regValues = SplitPacketAndRemove(echo);
			position = ExtractVector3Float(regValues);
			uncertainty = ExtractVector3Float(regValues);
		}

		/// <summary>
		/// Get current GPS compass estimated baseline.
		/// </summary>
		/// <param name="useEstBaseline">Whether the sensor is estimating the baseline or not.</param>
		/// <param name="numMeas">The number of measurements for baseline determination.</param>
		/// <param name="position">The current position.</param>
		/// <param name="uncertainty">The current uncertainty. It is the Standard Deviation of position over
		/// numMeas samples in 3 axes in meters, 1 sigma.</param>
		public void GetGpsCompassEstimatedBaseline(out bool useEstBaseline, out ushort numMeas, out Vector3 position, out Vector3 uncertainty)
		{
			var echo = PerformTransaction("VNRRG,97", true, "VNRRG,97");
			var regValues = SplitPacketAndRemove(echo);
			// Any nonzero byte counts as true.
			useEstBaseline = ExtractUInt8(regValues) != 0;
			// The second byte is read and discarded so that numMeas lines up with the third field.
			ExtractUInt8(regValues);
			numMeas = ExtractUInt16(regValues);
			position = ExtractVector3Float(regValues);
			uncertainty = ExtractVector3Float(regValues);
		}

		/// <summary>
		/// Set GPS compass position and uncertainty.
		/// </summary>
		/// <param name="position">The current position.</param>
		/// <param name="uncertainty">The current uncertainty. It is the Standard Deviation of position over
		/// numMeas samples in 3 axes in meters, 1 sigma.</param>
		/// <param name="waitForReply">Whether VnDevice should wait until the device has received the command
		/// before returning from the method. Defaults to true</param>
		public void SetGpsCompassBaselineConfiguration(Vector3 position, Vector3 uncertainty, bool waitForReply = true)
		{
			// Writes the six fields in the same order they are read back from register 93.
			var message = String.Format("VNWRG,93,{0},{1},{2},{3},{4},{5}",
				ToDeviceString(position.X), ToDeviceString(position.Y), ToDeviceString(position.Z),
				ToDeviceString(uncertainty.X), ToDeviceString(uncertainty.Y), ToDeviceString(uncertainty.Z));
			// Passing null as the expected echo leaves reply matching to the base class.
			PerformTransaction(message, waitForReply, null);
		}

		#region Factory Default Configuration Constants

		/// <summary>
		/// Gets the factory default "Scenario" parameter.
		/// </summary>
		public static byte FactoryDefaultScenario { get { return 3; } }

		/// <summary>
		/// Gets the factory default "EstBaseline" parameter.
		/// </summary>
		public static byte FactoryDefaultEstBaseline { get { return 1; } }

		#endregion
	}
}
