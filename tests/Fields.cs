using System;
using System.Collections.Generic;
using System.Linq;
using TorteDex.Devices;
using TorteDex.Maths.Kinematics;
using TorteDex.Maths.LinearAlgebra;
using Xunit;

namespace TorteDex.Tests
{
    /// <summary>
    /// Flattens parsed values back into the numbers the sensor sent, in wire order, so that a test
    /// can send the numbers 1, 2, 3, ... and check that each one landed in its own place.
    /// </summary>
    internal static class Fields
    {
        public static List<double> Of(params object[] parts)
        {
            var values = new List<double>();
            foreach (var part in parts)
            {
                switch (part)
                {
                    case null:
                        values.Add(double.NaN);
                        break;
                    case Vector v:
                        values.AddRange(new[] { v[0], v[1], v[2] });
                        break;
                    case Quaternion q:
                        values.AddRange(new[] { q.X, q.Y, q.Z, q.W });
                        break;
                    case YawPitchRoll ypr:
                        values.AddRange(new[] { ypr.Yaw, ypr.Pitch, ypr.Roll }.Select(r => r * 180 / Math.PI));
                        break;
                    case Matrix m:
                        for (var r = 0; r < 3; r++)
                            for (var c = 0; c < 3; c++)
                                values.Add(m[r, c]);
                        break;
                    case InsStatus s:
                        values.Add((int)s.Mode | (s.GpsFix ? 4 : 0) | (int)s.Error << 3 | (s.GpsHeadingIns ? 0x100 : 0) | (s.GpsCompass ? 0x200 : 0));
                        break;
                    case Enum e:
                        values.Add(Convert.ToInt64(e));
                        break;
                    default:
                        values.Add(Convert.ToDouble(part));
                        break;
                }
            }
            return values;
        }

        /// <summary>
        /// The numbers from <paramref name="first"/> up, as text fields.
        /// </summary>
        public static string Numbers(int count, int first = 1)
        {
            return string.Join(",", Enumerable.Range(first, count));
        }

        /// <summary>
        /// Asserts that the values are the numbers from <paramref name="first"/> up, in order.
        /// </summary>
        public static void AssertNumbered(IList<double> values, int first = 1)
        {
            for (var i = 0; i < values.Count; i++)
                Assert.True(Math.Abs(values[i] - (first + i)) < 1e-6, string.Format("field {0} is {1}", i + 1, values[i]));
        }
    }
}
