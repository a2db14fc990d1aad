/*
 * Gives the ADS1115 settings their defaults: address 0x48, a maximum of 4096, the FsrGaint4096
 * gain, a read period of 100 milliseconds and all four channel bits set.
 */
using GalmeRia.Driver.Settings.Ads1115;
using Unosquare.RaspberryIO.Peripherals.ADS1x15;

namespace GalmeRia.Driver.Settings.Ads1115.Imp
{
    public class Ads1115Settings : IAds1115Settings
    {
        public byte DeviceAddress { get; set; } = 0x48;
        public double MaxValue { get; set; } = 4096f;
        public int ReadPeriodMilliSecond { get; set; } = 100;
        public AdsGaint Gain { get; set; } = AdsGaint.FsrGaint4096;
        public Channels ReadChannel { get; set; } = Channels.All;
    }
}
