using System;
using System.Globalization;

namespace TorteDex.Maths.Kinematics
{
    /// <summary>
    /// An orientation as yaw, pitch and roll angles in radians, applied in the 3-2-1 order.
    /// </summary>
    [Serializable]
    public class YawPitchRoll : IEquatable<YawPitchRoll>
    {
        /// <summary>
        /// Creates the orientation from the angles {yaw, pitch, roll} in radians.
        /// </summary>
        /// <param name="yawPitchRoll">The three angles in radians.</param>
        public YawPitchRoll(double[] yawPitchRoll)
        {
            Yaw = yawPitchRoll[0];
            Pitch = yawPitchRoll[1];
            Roll = yawPitchRoll[2];
        }

        /// <summary>
        /// Creates the orientation from angles given in degrees.
        /// </summary>
        public static YawPitchRoll CreateFromDegs(double yaw, double pitch, double roll)
        {
            return new YawPitchRoll(new[] { MConv.DegsToRads(yaw), MConv.DegsToRads(pitch), MConv.DegsToRads(roll) });
        }

        /// <summary>
        /// Gets the yaw angle in radians.
        /// </summary>
        public double Yaw { get; private set; }

        /// <summary>
        /// Gets the pitch angle in radians.
        /// </summary>
        public double Pitch { get; private set; }

        /// <summary>
        /// Gets the roll angle in radians.
        /// </summary>
        public double Roll { get; private set; }

        /// <summary>
        /// Two orientations are equal when all three angles are equal.
        /// </summary>
        public bool Equals(YawPitchRoll other)
        {
            return other != null && Yaw.Equals(other.Yaw) && Pitch.Equals(other.Pitch) && Roll.Equals(other.Roll);
        }

        /// <summary>
        /// Compares by value with another orientation.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as YawPitchRoll);
        }

        /// <summary>
        /// Combines the hash codes of the three angles.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(Yaw, Pitch, Roll);
        }

        /// <summary>
        /// Lists the angles in radians, for example "(0.1, 0.2, 0.3)".
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", Yaw, Pitch, Roll);
        }
    }
}
