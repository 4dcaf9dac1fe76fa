using System;
using TorteDex.Maths.LinearAlgebra;

namespace TorteDex.Maths.Navigation
{
    /// <summary>
    /// A position on or near the earth, readable both as latitude, longitude and altitude and as
    /// earth-centered, earth-fixed coordinates on the WGS-84 ellipsoid.
    /// </summary>
    [Serializable]
    public class Location
    {
        private const double SemiMajorAxis = 6378137.0;
        private const double Flattening = 1 / 298.257223563;
        private const double EccentricitySquared = Flattening * (2 - Flattening);

        private Location(Vector3 lla, Vector3 ecef)
        {
            Lla = lla;
            Ecef = ecef;
        }

        /// <summary>
        /// Gets the latitude and longitude in degrees and the altitude above the ellipsoid in meters.
        /// </summary>
        public Vector3 Lla { get; private set; }

        /// <summary>
        /// Gets the earth-centered, earth-fixed X, Y and Z in meters.
        /// </summary>
        public Vector3 Ecef { get; private set; }

        /// <summary>
        /// Creates a location from latitude and longitude in degrees and altitude in meters.
        /// </summary>
        public static Location CreateFromLla(double latitude, double longitude, double altitude)
        {
            var lat = MConv.DegsToRads(latitude);
            var lon = MConv.DegsToRads(longitude);
            var n = PrimeVerticalRadius(lat);
            var ecef = new Vector3(
                (n + altitude) * Math.Cos(lat) * Math.Cos(lon),
                (n + altitude) * Math.Cos(lat) * Math.Sin(lon),
                (n * (1 - EccentricitySquared) + altitude) * Math.Sin(lat));
            return new Location(new Vector3(latitude, longitude, altitude), ecef);
        }

        /// <summary>
        /// Creates a location from earth-centered, earth-fixed coordinates in meters.
        /// </summary>
        public static Location CreateFromEcef(double x, double y, double z)
        {
            var p = Math.Sqrt(x * x + y * y);
            var lon = Math.Atan2(y, x);
            var lat = Math.Atan2(z, p * (1 - EccentricitySquared));
            var alt = 0.0;
            // Fixed-point iteration on the latitude; it settles to well below a millimeter.
            for (var i = 0; i < 10; i++)
            {
                var n = PrimeVerticalRadius(lat);
                alt = p * Math.Cos(lat) + z * Math.Sin(lat) - SemiMajorAxis * SemiMajorAxis / n;
                lat = Math.Atan2(z, p * (1 - EccentricitySquared * n / (n + alt)));
            }
            return new Location(new Vector3(lat * 180.0 / Math.PI, lon * 180.0 / Math.PI, alt), new Vector3(x, y, z));
        }

        private static double PrimeVerticalRadius(double latitude)
        {
            var s = Math.Sin(latitude);
            return SemiMajorAxis / Math.Sqrt(1 - EccentricitySquared * s * s);
        }
    }
}
