using System;
using TorteDex.Maths.LinearAlgebra;

namespace TorteDex.Maths.Kinematics
{
    /// <summary>
    /// A 3x3 direction cosine matrix that turns reference-frame vectors into body-frame ones.
    /// </summary>
    [Serializable]
    public class Dcm : Matrix
    {
        /// <summary>
        /// Creates the matrix from its elements, indexed [row, column].
        /// </summary>
        public Dcm(double[,] values) : base(values)
        {
        }

        /// <summary>
        /// Creates the matrix from its nine elements given row by row.
        /// </summary>
        public Dcm(double c00, double c01, double c02, double c10, double c11, double c12, double c20, double c21, double c22)
            : this(new[,] { { c00, c01, c02 }, { c10, c11, c12 }, { c20, c21, c22 } })
        {
        }

        /// <summary>
        /// Returns the transpose, which is the rotation the other way.
        /// </summary>
        public Dcm Transpose()
        {
            return new Dcm(TransposedValues());
        }
    }
}
