/*
 * Checks conversions that need no sensor link: model-number text to VnDeviceType and the family
 * tests on that type, the InsStatus word to its fields and to text and back, and the number text
 * exchanged with the sensor under a culture that writes decimals with a comma.
 */
using System.Globalization;
using System.Threading;
using TorteDex.Devices;
using Xunit;

namespace TorteDex.Tests
{
    public class DeviceTypeTests
    {
        /// <summary>
        /// The bare "VN-200" is expected to give Unknown, while the bare "VN-100" gives Vn100.
        /// </summary>
        [Theory]
        [InlineData("VN-100S-CR", VnDeviceType.Vn100StandardRugged)]
        [InlineData("VN-100T-DEV", VnDeviceType.Vn100ThermalDev)]
        [InlineData("VN-100S", VnDeviceType.Vn100Standard)]
        [InlineData("VN-100", VnDeviceType.Vn100)]
        [InlineData("VN-200T-EC34", VnDeviceType.Vn200ThermalExpressCard)]
        [InlineData("VN-200T-CR", VnDeviceType.Vn200ThermalRugged)]
        [InlineData("VN-300T-CR", VnDeviceType.Vn300ThermalRugged)]
        [InlineData("VN-200", VnDeviceType.Unknown)]
        public void ModelNumberGivesDeviceType(string model, VnDeviceType expected)
        {
            Assert.Equal(expected, VnDevice.DetermineDeviceType(model));
        }

        [Fact]
        public void DeviceTypeFamilies()
        {
            Assert.True(VnDevice.IsDeviceTypeVn100(VnDeviceType.Vn100ThermalExpressCard));
            Assert.True(VnDevice.IsDeviceTypeExpressCard(VnDeviceType.Vn100ThermalExpressCard));
            Assert.False(VnDevice.IsDeviceTypeVn200(VnDeviceType.Vn100ThermalExpressCard));
            Assert.True(VnDevice.IsDeviceTypeVn200(VnDeviceType.Vn200StandardBreakoutBoard));
            Assert.False(VnDevice.IsDeviceTypeExpressCard(VnDeviceType.Vn200StandardBreakoutBoard));
            Assert.True(VnDevice.IsDeviceTypeVn300(VnDeviceType.Vn300ThermalDev));
            Assert.False(VnDevice.IsDeviceTypeVn300(VnDeviceType.Unknown));
        }
    }

    public class InsStatusTests
    {
        [Fact]
        public void ParsesTheStatusWord()
        {
            // The word uses the layout that Fields.Of packs back: mode below bit 2, GpsFix at 4,
            // error from bit 3, GpsHeadingIns at 0x100 and GpsCompass at 0x200. So 0x0306 is 0x300
            // for both GPS flags plus 6, which is mode 2 with the fix bit.
            var status = InsStatus.Parse((ushort)0x0306);
            Assert.Equal(InsStatus.InsMode.Tracking, status.Mode);
            Assert.True(status.GpsFix);
            Assert.Equal(InsStatus.InsError.NoError, status.Error);
            Assert.True(status.GpsHeadingIns);
            Assert.True(status.GpsCompass);

            // 0x0021 is mode 1 with error 0x21 >> 3 = 4, and 0x0040 gives error 8, so each error
            // here has its own bit.
            status = InsStatus.Parse((ushort)0x0021);
            Assert.Equal(InsStatus.InsMode.SomeTracking, status.Mode);
            Assert.False(status.GpsFix);
            Assert.Equal(InsStatus.InsError.MagPresError, status.Error);
            Assert.False(status.GpsCompass);
            Assert.Equal(InsStatus.InsError.GpsError, InsStatus.Parse((ushort)0x0040).Error);
        }

        [Fact]
        public void RoundTripsThroughItsText()
        {
            // 0x0016 is mode 2, the fix bit and error 0x16 >> 3 = 2. ToString writes these as
            // "mode | fix | error", and Parse reads that text back.
            var text = InsStatus.Parse((ushort)0x0016).ToString();
            Assert.Equal("2 | True | 2", text);

            var back = InsStatus.Parse(text);
            Assert.Equal(InsStatus.InsMode.Tracking, back.Mode);
            Assert.True(back.GpsFix);
            Assert.Equal(InsStatus.InsError.ImuError, back.Error);
        }
    }

    public class DeviceNumberTests
    {
        [Fact]
        public void NumbersAreWrittenAndReadAsTheSensorDoes()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE the text must still use a point. Doubles get ten decimals and floats
            // six, each with a sign and a signed exponent. The finally block restores the thread's
            // culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("+9.7937500000E+00", VnDevice.ToDeviceString(9.79375));
                Assert.Equal("-9.793750E+00", VnDevice.ToDeviceString(-9.79375f));
                Assert.Equal("+0.000000E+00", VnDevice.ToDeviceString(0f));
                Assert.Equal("-5.000000E-01", VnDevice.DoubleToDeviceString(-0.5, "+0.000000E+00;-0.000000E+00"));

                uint value;
                // TryParse accepts uint.MaxValue but refuses a negative value and one past the
                // top, rather than wrapping.
                Assert.True(VnDevice.TryParse("4294967295", out value));
                Assert.Equal(4294967295u, value);
                Assert.False(VnDevice.TryParse("-1", out value));
                Assert.False(VnDevice.TryParse("4294967296", out value));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
