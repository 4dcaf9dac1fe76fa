/*
 * Tests the communication layer: ASCII checksums and packet splitting, line framing over a byte
 * stream, the command reader-writer, binary packet framing, and the in-memory two-ended link used
 * by all of them. Each test wires its objects to one end of a TwoEndpointMemorySimpleStream and
 * sends from the other end. Assertions come right after Send returns, so the tests depend on
 * delivery finishing inside that call. The reader-writer tests run a fake device on the far end
 * that records each command and answers with the lines from _answer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using TorteDex.Communication;
using TorteDex.Devices;
using TorteDex.Stubs;
using Xunit;

namespace TorteDex.Tests
{
    public class VnAsciiPacketTests
    {
        [Fact]
        public void ChecksumsFrameAndVerifyPackets()
        {
            var packet = new VnAsciiPacket();
            // The default two-digit checksum is the XOR of the characters between "$" and "*":
            // 0x31 ^ 0x32 ^ 0x33 ^ 0x34 = 0x04.
            Assert.Equal("04", packet.ComputeChecksumString("$1234*"));
            // WrapCommand adds the leading "$" itself, while AppendChecksum takes text that
            // already has it. Both give the same packet.
            Assert.Equal("$VNRRG,01*72", packet.WrapCommand("VNRRG,01"));
            Assert.Equal("$VNRRG,01*72", packet.AppendChecksum("$VNRRG,01"));

            packet.ChecksumModeUsed = VnAsciiPacket.ChecksumMode.Crc16;
            // 31C3 is the standard CRC-16 check value for "123456789". The result has four hex
            // digits.
            Assert.Equal("31C3", packet.ComputeChecksumString("123456789"));
            Assert.Equal("$VNRRG,01*E15F", packet.WrapCommand("VNRRG,01"));
            Assert.True(packet.VerifyPacket("$VNRRG,01*E15F"));
            Assert.False(packet.VerifyPacket("$VNRRG,01*E15E"));

            packet.ChecksumModeUsed = VnAsciiPacket.ChecksumMode.None;
            // With no checksum mode there is nothing to compute, so the call throws instead of
            // returning text.
            Assert.Throws<InvalidOperationException>(() => packet.ComputeChecksumString("1234"));
        }

        [Fact]
        public void VerifyAcceptsOnlyAMatchingTwoDigitChecksum()
        {
            var packet = new VnAsciiPacket();
            Assert.True(packet.VerifyPacket("$VNRRG,01*72"));
            // The leading "$" is optional for verification.
            Assert.True(packet.VerifyPacket("VNRRG,01*72"));
            Assert.False(packet.VerifyPacket("$VNRRG,01*73"));
            // A one-digit checksum, a missing checksum and a bare "$" all fail. None of them
            // throws.
            Assert.False(packet.VerifyPacket("$VNRRG,01*7"));
            Assert.False(packet.VerifyPacket("$VNRRG,01"));
            Assert.False(packet.VerifyPacket("$"));
            // A checksum that is not hex fails instead of throwing.
            Assert.False(packet.VerifyChecksum("$VNRRG,01*ZZ"));
        }

        [Fact]
        public void SplitDropsTheChecksumAndEmptyFields()
        {
            // The leading "$" and the "*" checksum are removed, and the empty field between the
            // two commas is dropped.
            Assert.Equal(new[] { "ABC", "5" }, VnAsciiPacket.SplitPacket("$ABC,,5*1F"));
            Assert.Equal(new[] { "VNRRG", "05", "9600" }, VnAsciiPacket.SplitPacket("$VNRRG,05,9600"));
        }
    }

    public class DeliminatedStreamTests
    {
        /// <summary>
        /// Returns a list that is filled by later events, so the lines can be read after sending.
        /// </summary>
        private static List<string> Lines(DeliminatedStream stream)
        {
            var lines = new List<string>();
            stream.DataReceived += (s, e) => lines.Add(Encoding.UTF8.GetString(e.Data));
            return lines;
        }

        private static void Send(ISimpleStream end, string text)
        {
            end.Send(Encoding.UTF8.GetBytes(text), DateTime.Now);
        }

        [Fact]
        public void EachLineHoldsOnlyItsOwnText()
        {
            var link = new TwoEndpointMemorySimpleStream();
            var lines = Lines(new DeliminatedStream(link.SimpleStream1));

            // Each CR LF pair ends a line, even when it is split across two sends.
            Send(link.SimpleStream2, "AB\r\nCD\r");
            Send(link.SimpleStream2, "\nEF");
            Send(link.SimpleStream2, "\r\n");

            Assert.Equal(new[] { "AB", "CD", "EF" }, lines);
        }

        [Fact]
        public void StartDelimiterSkipsJunkAndUnfinishedLines()
        {
            var link = new TwoEndpointMemorySimpleStream();
            var lines = Lines(new DeliminatedStream(link.SimpleStream1) { StartDelimination = "$" });

            // Text before the first "$" is dropped. A second "$" before the line ends starts
            // again, so "LO" is never raised.
            Send(link.SimpleStream2, "junk\r\n$LO$ONE\r\n$TWO\r\n");

            Assert.Equal(new[] { "ONE", "TWO" }, lines);
        }

        [Fact]
        public void SendAddsTheDelimiters()
        {
            var link = new TwoEndpointMemorySimpleStream();
            string sent = null;
            link.SimpleStream2.DataReceived += (s, e) => sent = Encoding.UTF8.GetString(e.Data);

            // The start delimiter is put in front and CR LF is put after.
            new DeliminatedStream(link.SimpleStream1) { StartDelimination = "$" }.Send(Encoding.UTF8.GetBytes("CMD"), DateTime.Now);

            Assert.Equal("$CMD\r\n", sent);
        }
    }

    public class CommandReaderWriterTests
    {
        private readonly TwoEndpointMemorySimpleStream _link = new TwoEndpointMemorySimpleStream();
        private readonly VnAsciiPacket _packet = new VnAsciiPacket();
        private readonly List<string> _commands = new List<string>();
        private readonly CommandReaderWriter _rw;

        /// <summary>
        /// Answers each command it sees on the other end with the lines this returns.
        /// </summary>
        private Func<string, string[]> _answer = cmd => new string[0];

        public CommandReaderWriterTests()
        {
            // Lines that start with a header in this list are treated as async output, not as
            // replies. ResponseTimeout is in milliseconds.
            _rw = new CommandReaderWriter(_link.SimpleStream1, new[] { "VNYPR" })
            {
                VerifyPacketProvider = _packet.VerifyPacket,
                ResponseTimeout = 2000
            };
            // The fake device strips framing from each command it receives. What is left must be
            // the bare command, since Transaction sends no checksum.
            _link.SimpleStream2.DataReceived += (s, e) =>
            {
                var cmd = Encoding.UTF8.GetString(e.Data).Trim('$', '\r', '\n');
                _commands.Add(cmd);
                foreach (var line in _answer(cmd))
                    Reply(line);
            };
        }

        private void Reply(string body)
        {
            // Replies carry a valid checksum and CR LF so that VerifyPacketProvider accepts them.
            _link.SimpleStream2.Send(Encoding.UTF8.GetBytes(_packet.WrapCommand(body) + "\r\n"), DateTime.Now);
        }

        [Fact]
        public void TransactionReturnsTheReplyThatStartsAsExpected()
        {
            // The first reply does not start with "VNRRG,01", so Transaction passes over it and
            // returns the second one.
            _answer = cmd => new[] { "VNRRG,05,9600", "VNRRG,01,VN-200T-CR" };
            _rw.Start();

            Assert.Equal("VNRRG,01,VN-200T-CR", _rw.Transaction("VNRRG,01", "VNRRG,01"));
            Assert.Equal(new[] { "VNRRG,01" }, _commands);
            // Start on a reader-writer that is already running throws.
            Assert.Throws<InvalidOperationException>(() => _rw.Start());
        }

        [Fact]
        public void TimeoutWithoutRetransmitsSendsOnce()
        {
            _rw.ResponseTimeout = 100;
            _rw.Start();

            // Without retransmits, the command is sent once and the call throws after the timeout.
            Assert.Throws<TimeoutException>(() => _rw.Transaction("VNRRG,01", "VNRRG,01"));
            Assert.Single(_commands);
        }

        [Fact]
        public void RetransmitsUntilAnsweredOrTimedOut()
        {
            _rw.RetransmitsEnabled = true;
            _rw.RetransmitDelay = 50;
            // The device answers only the second send, so the first send must be repeated after
            // the retransmit delay.
            _answer = cmd => _commands.Count == 2 ? new[] { "VNWNV" } : new string[0];
            _rw.Start();

            Assert.Equal("VNWNV", _rw.Transaction("VNWNV", "VNWNV"));
            Assert.Equal(2, _commands.Count);

            _rw.ResponseTimeout = 150;
            // With a 150 ms timeout and a 50 ms retransmit delay, VNRST is sent several times
            // before the call gives up. That brings the total above three.
            Assert.Throws<TimeoutException>(() => _rw.Transaction("VNRST", "VNRST"));
            Assert.True(_commands.Count > 3);
        }

        [Fact]
        public void AsyncOutputIsRaisedAndNotTakenAsAReply()
        {
            var outputs = new List<string>();
            _rw.AsyncOutputReceived += (s, e) => outputs.Add(e.AsyncOutput);
            _rw.ResponseTimeout = 100;
            _answer = cmd => new[] { "VNYPR,+010.000,+000.000,+000.000" };
            _rw.Start();

            // The VNYPR line matches an async header, so it is raised as output and the
            // transaction still times out.
            Assert.Throws<TimeoutException>(() => _rw.Transaction("VNRRG,08"));
            Assert.Equal(new[] { "VNYPR,+010.000,+000.000,+000.000" }, outputs);
        }

        [Fact]
        public void ErrorIsRaisedAndThrownFromTheWaitingCall()
        {
            var codes = new List<int>();
            _rw.AsyncErrorReceived += (s, e) => codes.Add(e.ErrorCode);
            // Error code 8 maps to InvalidRegister. It is raised as an event and is also thrown
            // from the waiting Transaction.
            _answer = cmd => cmd.Contains("VNRRG,99") ? new[] { "VNERR,08" } : new[] { "VNRRG,01,X" };
            _rw.Start();

            var ex = Assert.Throws<VnDeviceException>(() => _rw.Transaction("VNRRG,99", "VNRRG,99"));
            Assert.Equal(VnDevice.ErrorCode.InvalidRegister, ex.ErrorCode);
            Assert.Equal(new[] { 8 }, codes);
            Assert.Equal("VNRRG,01,X", _rw.Transaction("VNRRG,01", "VNRRG,01"));

            // An error that came with no command waiting is not the answer to the next one.
            Reply("VNERR,08");
            _rw.RetransmitsEnabled = true;
            Assert.Equal("VNRRG,01,X", _rw.Transaction("VNRRG,01", "VNRRG,01"));

            // After Stop, both Transaction and a second Stop throw.
            _rw.Stop();
            Assert.Throws<InvalidOperationException>(() => _rw.Transaction("VNRRG,01"));
            Assert.Throws<InvalidOperationException>(() => _rw.Stop());
        }

        [Fact]
        public void ErrorWakesACallThatIsWaiting()
        {
            var caller = Thread.CurrentThread;
            _answer = cmd =>
            {
                // The error comes once the caller waits for its reply.
                new Thread(() =>
                {
                    // Waits until the calling thread is blocked in its wait, so the error arrives
                    // while Transaction waits and not before it.
                    while ((caller.ThreadState & System.Threading.ThreadState.WaitSleepJoin) == 0)
                        Thread.Yield();
                    Reply("VNERR,08");
                }).Start();
                return new string[0];
            };
            _rw.ResponseTimeout = 10000;
            _rw.Start();

            var watch = Stopwatch.StartNew();
            Assert.Throws<VnDeviceException>(() => _rw.Transaction("VNRRG,99", "VNRRG,99"));
            // Returning well before the 10-second timeout shows that the error woke the waiting
            // call instead of letting it run to the timeout.
            Assert.True(watch.ElapsedMilliseconds < _rw.ResponseTimeout);
        }
    }

    public class BinaryReaderWriterTests
    {
        private static byte[] Packet(params byte[] body)
        {
            // Two running byte sums over the body wrap at 256. For body 01 02 02 00 AA BB they end
            // at 0x6A and 0x27, and the packet is framed by 0xB5 0x62 in front.
            byte ck0 = 0, ck1 = 0;
            foreach (var b in body)
            {
                ck0 += b;
                ck1 += ck0;
            }
            return new byte[] { 0xB5, 0x62 }.Concat(body).Concat(new[] { ck0, ck1 }).ToArray();
        }

        [Fact]
        public void RaisesEachPacketWhoseChecksumHolds()
        {
            var link = new TwoEndpointMemorySimpleStream();
            var packets = new List<byte[]>();
            new BinaryReaderWriter(link.SimpleStream1).DataReceived += (s, e) => packets.Add(e.Data);

            var good = Packet(0x01, 0x02, 0x02, 0x00, 0xAA, 0xBB);
            var bad = Packet(0x01, 0x03, 0x01, 0x00, 0xCC);
            // Flips the second checksum byte, so this packet must be rejected.
            bad[bad.Length - 1] ^= 0xFF;
            // A stray 0x00 and a lone 0xB5 come first, as junk the reader must skip.
            var stream = new byte[] { 0x00, 0xB5 }.Concat(bad).Concat(good).ToArray();
            // Sends the first ten bytes, then the rest, so a packet is split across two receives.
            link.SimpleStream2.Send(stream, 10, DateTime.Now);
            link.SimpleStream2.Send(stream.Skip(10).ToArray(), DateTime.Now);

            var only = Assert.Single(packets);
            // Only the good packet is raised, as its body without the sync bytes and checksum.
            Assert.Equal(new byte[] { 0x01, 0x02, 0x02, 0x00, 0xAA, 0xBB }, only);
        }
    }

    public class TwoEndpointMemorySimpleStreamTests
    {
        [Fact]
        public void EachEndReceivesItsOwnCopyOfWhatTheOtherSends()
        {
            var link = new TwoEndpointMemorySimpleStream();
            byte[] atTwo = null, atOne = null;
            link.SimpleStream2.DataReceived += (s, e) => atTwo = e.Data;
            link.SimpleStream1.DataReceived += (s, e) => atOne = e.Data;

            var buffer = new byte[] { 1, 2, 3, 4 };
            link.SimpleStream1.Send(buffer, 3, DateTime.Now);
            // Changing the buffer after the first send must not affect what was delivered.
            buffer[0] = 9;
            link.SimpleStream2.Send(buffer, DateTime.Now);

            // Only the first three bytes were sent, and they were copied.
            Assert.Equal(new byte[] { 1, 2, 3 }, atTwo);
            Assert.Equal(new byte[] { 9, 2, 3, 4 }, atOne);
        }
    }

    public class BinaryOutputStreamTests
    {
        [Fact]
        public void PutsSplitPacketsTogetherAndDropsJunkAndBadCrc()
        {
            var deviceLink = new TwoEndpointMemorySimpleStream();
            var sent = new List<byte[]>();
            deviceLink.SimpleStream1.DataReceived += (s, e) => sent.Add(e.Data);
            var standIn = new SensorStandIn(deviceLink.SimpleStream2);
            var ypr = BitConverter.GetBytes(10f).Concat(BitConverter.GetBytes(20f)).Concat(BitConverter.GetBytes(30f)).ToArray();
            standIn.SendBinaryOutput(0x01, new ushort[] { 0x0008 }, ypr);
            standIn.SendBinaryOutput(0x01, new ushort[] { 0x0008 }, ypr, spoilCrc: true);
            var good = sent[0];

            var link = new TwoEndpointMemorySimpleStream();
            var packets = new List<byte[]>();
            new BinaryOutputStream(link.SimpleStream1).DataReceived += (s, e) => packets.Add(e.Data);
            var junk = Encoding.ASCII.GetBytes("$VNRRG,01,VN-200T-CR*5A\r\n");
            // ASCII text first, then the bad packet, then the good one. All of it is split seven
            // bytes before the end.
            var stream = junk.Concat(sent[1]).Concat(good).ToArray();
            link.SimpleStream2.Send(stream, stream.Length - 7, DateTime.Now);
            link.SimpleStream2.Send(stream.Skip(stream.Length - 7).ToArray(), DateTime.Now);

            var only = Assert.Single(packets);
            Assert.Equal(good, only);
            // The yaw of 10 degrees that was sent is read back as 0.1745, which is the same angle
            // in radians.
            Assert.Equal(0.1745, CompositeData.ParseBinaryMessage(only).YawPitchRoll.Yaw, 4);
        }
    }
}
