/*
 * Groups three doubles for one calculation item; each is 0 until set.
 */
namespace GalmeRia.Driver.Settings.Client.Imp
{
    public class CalculateItemSettings
    {
        public double Strength { get; set; }
        public double Resistance { get; set; }
        public double StrengthRequestMultiplier { get; set; }

    }
}
