using System;

namespace TorteDex.Devices
{
	/// <summary>
	/// Represents the INS (Inertial NavigationSystem) status of a Vn300.
	/// </summary>
	public class InsStatus
	{
		/// <summary>
		/// INS (Inertial NavigationSystem) mode.
		/// </summary>		
		public enum InsMode
		{
			/// <summary>
			/// Mode 0 is not tracking
			/// </summary>
			NotTracking,

			/// <summary>
			/// Mode 1 is some tracking
			/// </summary>
			SomeTracking,
			/// <summary>
			/// Mode 2 is tracking
			/// </summary>
			Tracking
		};

		/// <summary>
		/// INS (Inertial Navigation System)- Error. Each error is one of bits 3 to 6 of the
		/// status word, and its value is that bit divided by 8.
		/// </summary>
		public enum InsError
		{
			/// <summary>
			/// No Error, Everything is fine.
			/// </summary>		
			NoError,

			/// <summary>
			/// Time Error.
			/// </summary>		
			TimeError,

			/// <summary>
			/// IMU (Inertial Measurement Unit) Error.
			/// </summary>		
			ImuError,

			/// <summary>
			/// Magnetometer and Pressure Error.
			/// </summary>		
			MagPresError = 4,

			/// <summary>
			/// GPS Error.
			/// </summary>		
			GpsError = 8
		}

		/// <summary>
		/// Gets or sets the Ins Mode.
		/// </summary>
		public InsMode Mode { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether there is a GPS fix or not.
		/// </summary>
		public bool GpsFix { get; set; }

		/// <summary>
		/// Gets or sets the Error code.
		/// </summary>
		public InsError Error { get; set; }

		/// <summary>
		/// Parse 16 bits and get the INS status for the Vn-300.
		/// </summary>
		/// <param name="statusReceivedFromDevice">The 16 bits received from the Vn-300.</param>
		/// <returns>The INS status for Vn-300.</returns>
		public static InsStatus Parse(ushort statusReceivedFromDevice)
		{
			return new InsStatus
			{
				Mode = (InsMode)(statusReceivedFromDevice & (int)(Bit.Bit0 | Bit.Bit1)),
				GpsFix = (statusReceivedFromDevice & (int)Bit.Bit2) > 0,
				Error = (InsError)((statusReceivedFromDevice & 0x78) / 8),
				GpsHeadingIns = (statusReceivedFromDevice & (int)Bit.Bit8) > 0,
				GpsCompass = (statusReceivedFromDevice & (int)Bit.Bit9) > 0
			};
		}

		/// <summary>
		/// Gets a value indicating whether the gpsCompass has been detected.
		/// </summary>
		public bool GpsCompass { get; set; }

		/// <summary>
		/// Gets or sets the gpsHeadInit status bit.
		/// </summary>
		public bool GpsHeadingIns { get; set; }

		/// <summary>
		/// Create the VN-300's string representation as described by the documentation.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Only the mode, fix and error fields are written, for example "2 | True | 0".
			// GpsHeadingIns and GpsCompass are dropped, so a round trip through Parse(string)
			// loses them.
			return ((int)Mode) + " | " + GpsFix.ToString() + " | " + (int)Error;
		}

		/// <summary>
		/// Create an InsStatus from a string representation as receied from the VN-300.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static InsStatus Parse(string s)
		{
			// Splits on both '|' and spaces, so "2 | True | 0" gives three tokens. Throws if fewer
			// than three tokens are present or if a token is malformed.
			var split = s.Split(new[] { '|', ' ' }, StringSplitOptions.RemoveEmptyEntries);
			var mode = (InsMode)int.Parse(split[0]);
			var gpsFix = bool.Parse(split[1]);
			var error = (InsError)int.Parse(split[2]);
			return new InsStatus { Mode = mode, GpsFix = gpsFix, Error = error };
		}
	}
}
