using System;

namespace TorteDex.Maths.LinearAlgebra
{
    /// <summary>
    /// A three-dimensional vector.
    /// </summary>
    [Serializable]
    public class Vector3 : Vector
    {
        /// <summary>
        /// Creates a vector from its three components.
        /// </summary>
        public Vector3(double x, double y, double z) : base(new[] { x, y, z })
        {
        }

        /// <summary>
        /// Creates a vector with the same value on all three axes.
        /// </summary>
        public Vector3(double v) : this(v, v, v)
        {
        }

        /// <summary>
        /// Gets a vector of zeros.
        /// </summary>
        public static Vector3 Zero
        {
            get { return new Vector3(0); }
        }

        /// <summary>
        /// Gets the first component.
        /// </summary>
        public double X
        {
            get { return this[0]; }
        }

        /// <summary>
        /// Gets the second component.
        /// </summary>
        public double Y
        {
            get { return this[1]; }
        }

        /// <summary>
        /// Gets the third component.
        /// </summary>
        public double Z
        {
            get { return this[2]; }
        }
    }
}
