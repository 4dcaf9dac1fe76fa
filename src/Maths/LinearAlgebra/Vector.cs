using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TorteDex.Maths.LinearAlgebra
{
    /// <summary>
    /// A vector of double values of any dimension.
    /// </summary>
    [Serializable]
    public class Vector : IEquatable<Vector>
    {
        private readonly double[] _values;

        /// <summary>
        /// Creates a vector holding the given values in order.
        /// </summary>
        /// <param name="values">The components of the vector.</param>
        public Vector(IEnumerable<double> values)
        {
            _values = values.ToArray();
        }

        /// <summary>
        /// Gets the component at the given index.
        /// </summary>
        /// <param name="index">The zero-based index of the component.</param>
        public double this[int index]
        {
            get { return _values[index]; }
        }

        /// <summary>
        /// Two vectors are equal when they have the same components in the same order.
        /// </summary>
        public bool Equals(Vector other)
        {
            return other != null && _values.SequenceEqual(other._values);
        }

        /// <summary>
        /// Compares by value with another vector.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as Vector);
        }

        /// <summary>
        /// Combines the hash codes of the components.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new HashCode();
            foreach (var value in _values)
                hash.Add(value);
            return hash.ToHashCode();
        }

        /// <summary>
        /// Lists the components, for example "(1, 2, 3)".
        /// </summary>
        public override string ToString()
        {
            return "(" + string.Join(", ", _values.Select(v => v.ToString(CultureInfo.InvariantCulture))) + ")";
        }
    }
}
