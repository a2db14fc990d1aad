/*
 * Holds the latest analog readings with their success and error timestamps. The device reader
 * updates it in place, and callers receive copies of it.
 */
using System;

namespace GalmeRia.Driver.Service.Ads1115
{
    public class Ads1115DeviceResult: ICloneable
    {
        public bool LastStatus { get; internal set; }

        public DateTime LastReadTime { get; internal set; } = DateTime.MinValue;

        public DateTime LastErrorTime { get; internal set; } = DateTime.MinValue;

        public string LastErrorMessage { get; internal set; } = "";

        public double Channel0 { get; internal set; }

        public double Channel1 { get; internal set; }

        public double Channel2 { get; internal set; }

        public double Channel3 { get; internal set; }

        public bool ProcessStatus { get; set; } = true;

        public object Clone()
        {
            // A memberwise copy is enough because every member is a value type or an immutable
            // string.
            return MemberwiseClone();
        }
    }
}
