using System;

namespace TorteDex.Maths
{
    /// <summary>
    /// Unit conversions applied to the values the sensor reports.
    /// </summary>
    public static class MConv
    {
        /// <summary>
        /// Converts an angle from degrees to radians.
        /// </summary>
        /// <param name="degrees">The angle in degrees.</param>
        /// <returns>The angle in radians.</returns>
        public static double DegsToRads(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        /// <summary>
        /// Converts a temperature from degrees Celsius to Kelvin.
        /// </summary>
        /// <param name="celsius">The temperature in degrees Celsius.</param>
        /// <returns>The temperature in Kelvin.</returns>
        public static double CelsiusToKelvin(double celsius)
        {
            return celsius + 273.15;
        }
    }
}
