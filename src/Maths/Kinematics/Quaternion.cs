using System;
using System.Globalization;
using TorteDex.Maths.LinearAlgebra;

namespace TorteDex.Maths.Kinematics
{
    /// <summary>
    /// An orientation as a quaternion, vector part (X, Y, Z) first and scalar part (W) last.
    /// </summary>
    [Serializable]
    public class Quaternion : IEquatable<Quaternion>
    {
        /// <summary>
        /// Creates the quaternion from a four-element vector in the order X, Y, Z, W.
        /// </summary>
        /// <param name="xyzw">The four components.</param>
        public Quaternion(Vector xyzw) : this(xyzw[0], xyzw[1], xyzw[2], xyzw[3])
        {
        }

        /// <summary>
        /// Creates the quaternion from its vector part and its scalar part.
        /// </summary>
        public Quaternion(double x, double y, double z, double w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        /// <summary>
        /// Gets the first component of the vector part.
        /// </summary>
        public double X { get; private set; }

        /// <summary>
        /// Gets the second component of the vector part.
        /// </summary>
        public double Y { get; private set; }

        /// <summary>
        /// Gets the third component of the vector part.
        /// </summary>
        public double Z { get; private set; }

        /// <summary>
        /// Gets the scalar part.
        /// </summary>
        public double W { get; private set; }

        /// <summary>
        /// Two quaternions are equal when all four components are equal.
        /// </summary>
        public bool Equals(Quaternion other)
        {
            return other != null && X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z) && W.Equals(other.W);
        }

        /// <summary>
        /// Compares by value with another quaternion.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as Quaternion);
        }

        /// <summary>
        /// Combines the hash codes of the four components.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y, Z, W);
        }

        /// <summary>
        /// Lists the components in the order X, Y, Z, W.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2}, {3})", X, Y, Z, W);
        }
    }
}
