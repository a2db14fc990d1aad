/*
 * Describes the ADS1115 reader settings through an interface, plus a Channels enum whose members
 * are single bits that combine into All.
 */
using Unosquare.RaspberryIO.Peripherals.ADS1x15;

namespace GalmeRia.Driver.Settings.Ads1115
{
    public enum Channels
    {
        Channel0 = 0x02,
        Channel1 = 0x04,
        Channel2 = 0x08,
        Channel3 = 0x10,
        /// <summary>
        /// All is 0x02 | 0x04 | 0x08 | 0x10 = 0x1E.
        /// </summary>
        All = Channel0 | Channel1 | Channel2 | Channel3
    }
    public interface IAds1115Settings
    {
        byte DeviceAddress { get; set; }
        double MaxValue { get; set; }
        int ReadPeriodMilliSecond { get; set; }
        AdsGaint Gain { get; set; }
        Channels ReadChannel { get; set; }
    }
}
