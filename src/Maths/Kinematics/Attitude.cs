using System;

namespace TorteDex.Maths.Kinematics
{
    /// <summary>
    /// An orientation given in one form and readable in any of the others.
    /// </summary>
    [Serializable]
    public class Attitude
    {
        private readonly YawPitchRoll _yawPitchRoll;
        private readonly Quaternion _quaternion;
        private readonly Dcm _dcm;

        /// <summary>
        /// Creates the attitude from yaw, pitch and roll angles.
        /// </summary>
        public Attitude(YawPitchRoll yawPitchRoll)
        {
            _yawPitchRoll = yawPitchRoll;
        }

        /// <summary>
        /// Creates the attitude from a quaternion.
        /// </summary>
        public Attitude(Quaternion quaternion)
        {
            _quaternion = quaternion;
        }

        /// <summary>
        /// Creates the attitude from a direction cosine matrix.
        /// </summary>
        public Attitude(Dcm dcm)
        {
            _dcm = dcm;
        }

        /// <summary>
        /// Gets the attitude as yaw, pitch and roll in the 3-2-1 order.
        /// </summary>
        public YawPitchRoll YawPitchRoll
        {
            get
            {
                if (_yawPitchRoll != null)
                    return _yawPitchRoll;

                var c = Dcm;
                return new YawPitchRoll(new[]
                {
                    Math.Atan2(c[0, 1], c[0, 0]),
                    -Math.Asin(Math.Max(-1.0, Math.Min(1.0, c[0, 2]))),
                    Math.Atan2(c[1, 2], c[2, 2])
                });
            }
        }

        /// <summary>
        /// Gets the attitude as a quaternion.
        /// </summary>
        public Quaternion Quaternion
        {
            get
            {
                if (_quaternion != null)
                    return _quaternion;

                var ypr = YawPitchRoll;
                double cy = Math.Cos(ypr.Yaw / 2), sy = Math.Sin(ypr.Yaw / 2);
                double cp = Math.Cos(ypr.Pitch / 2), sp = Math.Sin(ypr.Pitch / 2);
                double cr = Math.Cos(ypr.Roll / 2), sr = Math.Sin(ypr.Roll / 2);
                return new Quaternion(
                    sr * cp * cy - cr * sp * sy,
                    cr * sp * cy + sr * cp * sy,
                    cr * cp * sy - sr * sp * cy,
                    cr * cp * cy + sr * sp * sy);
            }
        }

        /// <summary>
        /// Gets the attitude as the direction cosine matrix that turns reference-frame vectors into
        /// body-frame ones.
        /// </summary>
        public Dcm Dcm
        {
            get
            {
                if (_dcm != null)
                    return _dcm;

                if (_quaternion != null)
                {
                    double x = _quaternion.X, y = _quaternion.Y, z = _quaternion.Z, w = _quaternion.W;
                    return new Dcm(
                        1 - 2 * (y * y + z * z), 2 * (x * y + z * w), 2 * (x * z - y * w),
                        2 * (x * y - z * w), 1 - 2 * (x * x + z * z), 2 * (y * z + x * w),
                        2 * (x * z + y * w), 2 * (y * z - x * w), 1 - 2 * (x * x + y * y));
                }

                double cY = Math.Cos(_yawPitchRoll.Yaw), sY = Math.Sin(_yawPitchRoll.Yaw);
                double cP = Math.Cos(_yawPitchRoll.Pitch), sP = Math.Sin(_yawPitchRoll.Pitch);
                double cR = Math.Cos(_yawPitchRoll.Roll), sR = Math.Sin(_yawPitchRoll.Roll);
                return new Dcm(
                    cP * cY, cP * sY, -sP,
                    sR * sP * cY - cR * sY, sR * sP * sY + cR * cY, sR * cP,
                    cR * sP * cY + sR * sY, cR * sP * sY - sR * cY, cR * cP);
            }
        }
    }
}
