namespace TorteDex.Communication
{
    using System.Collections.Generic;
    using System.Text;
    using System;
    using System.Globalization;

    /// <summary>
    /// Class for managing VnAscii packets when using the ASCII serial protocol.
    /// </summary>
    public class VnAsciiPacket
    {
        /// <summary>
        /// Newline delimiter when outputing ASCII packets from a TorteDex
        /// device.
        /// </summary>
        public const string NewLine = "\n";

        /// <summary>
        /// An example string format for a single precision floating-point
        /// number.
        /// </summary>
        public const string SinglePointFormat = "+0.000000E+00;-0.000000E+00";

        /// <summary>
        /// An example string format for a double precision floating-point
        /// number.
        /// </summary>
        public const string DoublePointFormat = "+0.0000000000E+00;-0.0000000000E+00";

        /// <summary>
        /// An example string format for a fixed decimal floating-point number.
        /// </summary>
        public const string FixedPointFormat = "+000.00;-000.00";

        /// <summary>
        /// '*' is left out because SplitPacket cuts off everything from the first '*' onward before
        /// splitting on these characters.
        /// </summary>
        private static readonly char[] SplitChars = new[] {'$', ','};

        /// <summary>
        /// Checksum mode options.
        /// </summary>
        public enum ChecksumMode
        {
            /// <summary>
            /// No checksum. Not available if Async mode is enabled.
            /// </summary>
            None,

            /// <summary>
            /// 8-bit checksum - a single XOR of all bytes in the packet.
            /// </summary>
            Crc8,

            /// <summary>
            /// 16-bit CRC - using
            /// <see href="http://en.wikipedia.org/wiki/Cyclic_redundancy_check">
            /// the CRC-CCITT algorithm </see> like you see in XMODEM and
            /// Bluetooth.
            /// </summary>
            Crc16
        }

        /// <summary>
        /// The checksum mode being used when processing and creating VnAscii
        /// packets.
        /// </summary>
        public ChecksumMode ChecksumModeUsed { get; set; }

        /// <summary>
        /// Constructs an instance of VnAsciiPacket. By default, Crc8 is specified as
        /// the checksum mode.
        /// </summary>
        public VnAsciiPacket()
        {
            // Default to 8-bit checksum.
            ChecksumModeUsed = ChecksumMode.Crc8;
        }

        /// <summary>
        /// Computes the 8 or 16-bit checksum of an ASCII packet string.
        /// </summary>
        /// <remarks>
        /// The 8-bit checksum is a single XOR the ASCII characters between the
        /// '$' and '*' in the ASCII packet. The '$' is optional and the checksum
        /// calc will process correctly "1234*" and "$1234*".
        /// </remarks>
        /// <param name="packet">ASCII packet string to compute checksum of.</param>
        /// <returns>Resulting hexidecimal checksum in string format.</returns>
        public string ComputeChecksumString(string packet)
        {
            // The Crc8 path is formatted as two hex digits and the Crc16 path as four. For
            // example, "1234" gives "04" in Crc8 mode. Mode None has no checksum to produce, so it
            // throws.
            if (ChecksumModeUsed == ChecksumMode.Crc8)
            {
                var cs = Compute8BitChecksum(packet);
                return cs.ToString("X2");
            }
            else if (ChecksumModeUsed == ChecksumMode.Crc16)
            {
                var cs = Compute16BitCrc(packet);
                return cs.ToString("X4");
            }
            else
            {
                // This is reached only for ChecksumMode.None or a value cast into the enum outside
                // its named members.
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// XOR of every character from after an optional leading '$' up to the first '*', or to the
        /// end if there is no '*'. The packet must be non-empty because packet[0] is read
        /// unconditionally. Each char is cast to byte, so only the low 8 bits of non-ASCII
        /// characters count. Example: '1','2','3','4' are 0x31^0x32^0x33^0x34 = 0x04.
        /// </summary>
        private byte Compute8BitChecksum(string packet)
        {
            var checksum = (byte) 0;

            // Skipping a leading '$' lets "1234*" and "$1234*" produce the same checksum.
            var offset = packet[0] == '$' ? 1 : 0;

            for (var i = offset; i < packet.Length; i++)
            {
                if (packet[i] == '*')
                    break;
                checksum ^= (byte) packet[i];
            }

            return checksum;
        }

        /// <summary>
        /// Same span and same non-empty precondition as the 8-bit checksum, with a starting value
        /// of zero. Each character is folded in with byte-swap and shift-XOR steps, and the result
        /// is formatted as four hex digits.
        /// </summary>
        private ushort Compute16BitCrc(string packet)
        {
            var crc = (ushort) 0x0000;

            var offset = packet[0] == '$' ? 1 : 0;

            for (var i = offset; i < packet.Length; i++)
            {
                if (packet[i] == '*')
                    break;
                crc = UpdateCrc16(crc, (byte) packet[i]);
            }

            return crc;
        }

        /// <summary>
        /// Folds one byte into a running CRC-CCITT. BinaryOutputStream checks the sensor's binary
        /// packets with the same steps.
        /// </summary>
        internal static ushort UpdateCrc16(ushort crc, byte b)
        {
            // These steps run in a fixed order on a ushort. Each one depends on the value left
            // by the one before, so reordering or widening them changes every result.
            crc = (ushort) (crc >> 8 | crc << 8);
            crc ^= b;
            crc ^= (ushort) ((byte) (crc & 0xff) >> 4);
            crc ^= (ushort) ((crc << 8) << 4);
            crc ^= (ushort) (((crc & 0xff) << 4) << 1);
            return crc;
        }

        /// <summary>
        /// Wraps an ASCII command with the '$' prefix and '*xx' suffix with the
        /// appropriate 16-bit CRC value or chosen checksum method.
        /// </summary>
        /// <param name="cmd">ASCII command (string) to wrap.</param>
        /// <returns>Output ASCII command string wrapped delimiters and
        /// checksum.</returns>
        public string WrapCommand(string cmd)
        {
            // The checksum is computed over cmd alone, before '$' and '*' are added. The '$' would
            // be skipped anyway, but the '*' would end the span early.
            var sb = new StringBuilder("$" + cmd + "*");
            // The checksum text comes from ChecksumModeUsed, so it is two or four hex digits. In
            // mode None this throws.
            sb.Append(ComputeChecksumString(cmd));
            return sb.ToString();
        }

        /// <summary>
        /// Appends the checksum to the ASCII command string with a '*'
        /// delimiter.
        /// </summary>
        /// <param name="cmd">ASCII command (string) to append checksum to with
        /// '*' delimiter.</param>
        /// <returns>Original ASCII command string with * delimiter and checksum
        /// appended to end.</returns>
        public string AppendChecksum(string cmd)
        {
            // Unlike WrapCommand, no '$' is added. A '$' already at the start of cmd is kept in
            // the output and skipped by the checksum.
            var sb = new StringBuilder(cmd + "*");
            sb.Append(ComputeChecksumString(cmd));
            return sb.ToString();
        }

        /// <summary>
        /// Verifies the xx checksum of an ASCII string.
        /// </summary>
        /// <remarks>
        /// The checksum should be at the end of the ASCII packet and includes a
        /// preceding asterisk ('*'). Therefore this method expects a checksum denoted
        /// with *xx. As an example VerifyPacket("1234*04") would return
        /// true. Also VerifyPacket("$1234*04") will return true.
        /// </remarks>
        /// <param name="packet">ASCII packet to verify.</param>
        /// <returns>True is returned if the checksum in the ASCII packet equals the
        /// computed checksum.</returns>
        public bool VerifyPacket(string packet)
        {
            // These guards keep VerifyChecksum from indexing an empty string and reject a bare
            // "$".
            if (packet.Length == 0)
                // there are no characters...
                return false;

            if (packet.Length == 1 && packet[0] == '$')
                // the only character is '$', so there is nothing to verify
                return false;

            // In Crc16 mode the four hex digits after '*' must equal the 16-bit CRC, as
            // WrapCommand writes it; every other mode checks the 8-bit XOR and two hex digits.
            if (ChecksumModeUsed == ChecksumMode.Crc16)
            {
                var starIndex = packet.IndexOf('*');
                ushort crcFromPacket;
                return starIndex != -1 && packet.Length >= starIndex + 5
                    && ushort.TryParse(packet.Substring(starIndex + 1, 4), NumberStyles.HexNumber, null, out crcFromPacket)
                    && crcFromPacket == Compute16BitCrc(packet);
            }

            return VerifyChecksum(packet);
        }

        /// <summary>
        /// Verifies the 8-bit xx checksum of an ASCII string.
        /// </summary>
        /// <param name="packet">ASCII packet to verify.</param>
        /// <returns>True is returned if the checksum in the ASCII packet string
        /// equals the computed checksum.</returns>
        public bool VerifyChecksum(string packet)
        {
            // points to after the $ in the packet if the message starts with $
            var offset = packet[0] == '$' ? 1 : 0;
            // The XOR runs over the same span as Compute8BitChecksum, so "$1234*04" and "1234*04"
            // both verify.
            var computedChecksum = (byte) 0;
            var checksumFromPacket = (byte) 0;
            var checksumPresent = false;

            for (var i = offset; i < packet.Length; i++)
            {
                if (packet[i] == '*')
                {
                    checksumPresent = true;
                    // At least two characters must follow '*'. Anything after those two digits is
                    // ignored, so "1234*04\n" still verifies.
                    if (packet.Length < i + 3)
                        // there is no checksum in the packet...
                        return false;
                    var checksumStr = packet.Substring(i + 1, 2);
                    // The parse is case-insensitive hex, so "*0a" and "*0A" are equal. Non-hex
                    // digits make the packet fail rather than throw.
                    var success = byte.TryParse(checksumStr, NumberStyles.HexNumber,
                        null, out checksumFromPacket);
                    if (!success)
                        return false;
                    break;
                }
                computedChecksum ^= (byte) packet[i];
            }

            // A packet with no '*' never verifies, even if it happens to end in valid hex.
            if (!checksumPresent)
                return false;

            return checksumFromPacket == computedChecksum;
        }

        /// <summary>
        /// Splits an ASCII packet into its parts delimited by a $, a *, and
        /// commas.
        /// </summary>
        /// <param name="packet">ASCII packet to split.</param>
        /// <returns>List of parts as is delimited by $, *, and commas.</returns>
        public static IList<string> SplitPacket(string packet)
        {
            // Only a '*' after the first character is cut. A '*' at index 0 is left in place and
            // ends up in the first part.
            var asteriskLoc = packet.IndexOf('*');
            if (asteriskLoc > 0)
                packet = packet.Substring(0, asteriskLoc);

            // Empty fields are dropped, so "$ABC,,5*1F" yields ["ABC","5"] and later fields shift
            // left by one position. "$ABC,5,9600*1F" yields ["ABC","5","9600"].
            var splitPacket = packet.Split(SplitChars,
                                           StringSplitOptions.RemoveEmptyEntries);
            var returnedParts = new List<string>();

            foreach (var part in splitPacket)
                returnedParts.Add(part);

            return returnedParts;
        }
    }
}
