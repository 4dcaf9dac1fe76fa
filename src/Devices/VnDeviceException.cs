using System;
using JetBrains.Annotations;

namespace TorteDex.Devices
{
	/// <summary>
	/// An exception that is thrown whenever the TorteDex device notifies of an error via the VnDevice class.
	/// </summary>
	public class VnDeviceException : Exception
	{
		/// <summary>
		/// Gets the error code that the device responded with.
		/// </summary>
		public VnDevice.ErrorCode ErrorCode { get; set; }

		/// <summary>
		/// Create an instance of VnDeviceException with the desired error code and message.
		/// </summary>
		/// <param name="errorCode">The error code that the VnDevice responded with.</param>
		/// <param name="message"></param>
		public VnDeviceException(VnDevice.ErrorCode errorCode, string message)
			: base(message)
		{
			ErrorCode = errorCode;
		}

		/// <summary>
		/// Create an instance of VnDeviceException with the appropriate error message for the specified error code.
		/// </summary>
		/// <param name="errorCode">The error code that the VnDevice responded with.</param>
		[NotNull]
		internal static VnDeviceException MakeExceptionFromErrorCode(VnDevice.ErrorCode errorCode)
		{
			// Checked before the switch so that raw numeric codes from the device with no enum
			// member still yield an exception instead of failing.
			if (!Enum.IsDefined(typeof (VnDevice.ErrorCode), errorCode))
				return new VnDeviceException(errorCode, "Unknown error received from TorteDex device.");

			string message;
			switch (errorCode)
			{
			case VnDevice.ErrorCode.HardFault:
				message = "The TorteDex device has experienced a hard fault and will attempt to recover by restarting itself.";
				break;
			case VnDevice.ErrorCode.SerialBufferOverflow:
				message = "The TorteDex device's serial input buffer has overflown.";
				break;
			case VnDevice.ErrorCode.InvalidChecksum:
				message = "The checksum of the received command is invalid.";
				break;
			case VnDevice.ErrorCode.InvalidCommand:
				message = "The TorteDex device received an invalid command.";
				break;
			case VnDevice.ErrorCode.NotEnoughParameters:
				message = "Not enough parameters were provided with the command.";
				break;
			case VnDevice.ErrorCode.TooManyParameters:
				message = "Too many parameters were provided with the command.";
				break;
			case VnDevice.ErrorCode.InvalidParameter:
				message = "One of the provided parameters is invalid.";
				break;
			case VnDevice.ErrorCode.InvalidRegister:
				message = "The requested register is invalid.";
				break;
			case VnDevice.ErrorCode.UnauthorizedAccess:
				message = "Unable to write to a read-only register.";
				break;
			case VnDevice.ErrorCode.WatchdogReset:
				message = "A watchdog timer reset has occurred.";
				break;
			case VnDevice.ErrorCode.OutputBufferOverflow:
				message = "The TorteDex device's serial output buffer has overflown.";
				break;
			case VnDevice.ErrorCode.InsufficientBaudRate:
				message = "The specified serial baud rate is not fast enough to handle the asynchronous output data volume.";
				break;
			// Reached only by defined enum members that have no message of their own here.
			default:
				message = "Unknown error received from TorteDex device.";
				break;
			}

			// A new exception is always returned; callers decide whether to throw it.
			return new VnDeviceException(errorCode, message);
		}
	}
}
