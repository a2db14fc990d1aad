// Stand-in for the ADS1115 converter chip of Unosquare.RaspberryIO.Peripherals (no registry serves it).
// Each read takes the raw counts of channels 0 to 3 from ads1115.txt in the current directory
// (four numbers separated by white space, channel 0 first); a missing or unreadable file throws,
// as a chip that doesn't answer would.
using System;
using System.IO;
using Unosquare.RaspberryIO.Peripherals.ADS1x15;

namespace Unosquare.RaspberryIO.Peripherals
{
    public class ADS1115
    {
        public ADS1115(byte address)
        {
        }

        public AdsGaint Gain { get; set; }

        public short ReadChannel(int channel)
        {
            var counts = File.ReadAllText("ads1115.txt").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            return short.Parse(counts[channel]);
        }
    }
}

namespace Unosquare.RaspberryIO.Peripherals.ADS1x15
{
    public enum AdsGaint
    {
        FsrGaint4096
    }
}
