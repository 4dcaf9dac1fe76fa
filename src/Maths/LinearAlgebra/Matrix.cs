using System;
using System.Globalization;
using System.Text;

namespace TorteDex.Maths.LinearAlgebra
{
    /// <summary>
    /// A matrix of double values.
    /// </summary>
    [Serializable]
    public class Matrix : IEquatable<Matrix>
    {
        private readonly double[,] _values;

        /// <summary>
        /// Creates a matrix holding a copy of the given values, indexed [row, column].
        /// </summary>
        /// <param name="values">The elements of the matrix.</param>
        public Matrix(double[,] values)
        {
            _values = (double[,])values.Clone();
        }

        /// <summary>
        /// Creates the identity matrix of the given size.
        /// </summary>
        /// <param name="size">The number of rows and columns.</param>
        public static Matrix CreateIdentity(int size)
        {
            var values = new double[size, size];
            for (var i = 0; i < size; i++)
                values[i, i] = 1;
            return new Matrix(values);
        }

        private int Rows
        {
            get { return _values.GetLength(0); }
        }

        private int Columns
        {
            get { return _values.GetLength(1); }
        }

        /// <summary>
        /// Gets the element at the given row and column.
        /// </summary>
        public double this[int row, int column]
        {
            get { return _values[row, column]; }
        }

        /// <summary>
        /// Returns a copy of the elements with rows and columns swapped.
        /// </summary>
        protected double[,] TransposedValues()
        {
            var result = new double[Columns, Rows];
            for (var r = 0; r < Rows; r++)
                for (var c = 0; c < Columns; c++)
                    result[c, r] = _values[r, c];
            return result;
        }

        /// <summary>
        /// Two matrices are equal when they have the same size and elements.
        /// </summary>
        public bool Equals(Matrix other)
        {
            if (other == null || other.Rows != Rows || other.Columns != Columns)
                return false;
            for (var r = 0; r < Rows; r++)
                for (var c = 0; c < Columns; c++)
                    if (!_values[r, c].Equals(other._values[r, c]))
                        return false;
            return true;
        }

        /// <summary>
        /// Compares by value with another matrix.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as Matrix);
        }

        /// <summary>
        /// Combines the hash codes of the elements.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new HashCode();
            foreach (var value in _values)
                hash.Add(value);
            return hash.ToHashCode();
        }

        /// <summary>
        /// Lists the rows, for example "((1, 0), (0, 1))".
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder("(");
            for (var r = 0; r < Rows; r++)
            {
                sb.Append(r == 0 ? "(" : ", (");
                for (var c = 0; c < Columns; c++)
                    sb.Append((c == 0 ? "" : ", ") + _values[r, c].ToString(CultureInfo.InvariantCulture));
                sb.Append(")");
            }
            return sb.Append(")").ToString();
        }
    }
}
