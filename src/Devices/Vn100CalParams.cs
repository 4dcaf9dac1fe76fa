/*
 * Holds a model name, a hardware version and calibration values; a new instance starts with an
 * empty name and 230 zeroed values.
 */
using System;

namespace TorteDex.Devices
{
    public class Vn100CalParams
    {
        public const int NumberOfCalibrationParameters = 230;

        public String Model { get; set; }

        public int HardwareVersion { get; set; }

        public double[] CalibrationParameters { get; set; }


        public Vn100CalParams()
        {
            Model = "";

            // The array length comes from the constant above, so changing that constant resizes
            // the array of every new instance.
            CalibrationParameters = new double[NumberOfCalibrationParameters];
        }
    }

}
