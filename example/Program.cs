using System;
using TorteDex.Communication;
using TorteDex.Devices;
using TorteDex.Stubs;

namespace TorteDex.Example
{
    /// <summary>
    /// Connects a Vn200 to the sensor stand-in in memory, reads and writes a few registers and prints
    /// the asynchronous output that arrives.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var link = new TwoEndpointMemorySimpleStream();
            var standIn = new SensorStandIn(link.SimpleStream2);

            using (var sensor = new Vn200(link.SimpleStream1))
            {
                sensor.AsyncDataReceived += (s, e) => Console.WriteLine("Measurement: " + e.Data);
                sensor.Connect();

                Console.WriteLine("Model number: " + sensor.GetModelNumber());
                Console.WriteLine("Firmware version: " + sensor.GetFirmwareVersion());

                sensor.SetUserTag("Example");
                Console.WriteLine("User tag: " + sensor.GetUserTag());

                sensor.SetAsyncDataOutputType(VnDevice.AsyncOutputType.YprMagAccelAngular);
                // The sensor's part: a few lines of the output type just set.
                for (var i = 0; i < 3; i++)
                {
                    standIn.SendAsciiOutput(string.Format(
                        "VNYMR,+{0:000.000},+005.000,-002.500,+0.2100,-0.0450,+0.5200,-00.120,+00.340,-09.810,+0.001200,-0.000800,+0.000450",
                        10 + i));
                }

                sensor.Disconnect();
            }
        }
    }
}
