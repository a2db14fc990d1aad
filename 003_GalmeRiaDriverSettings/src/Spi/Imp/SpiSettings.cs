namespace GalmeRia.Driver.Settings.Spi.Imp
{
    /// <summary>
    /// Pin numbers for the serial lines and the two chip selects. Both chips share clock and data,
    /// so only the enable pin tells them apart.
    /// </summary>
    public class SpiSettings : ISpiSettings
    {
        /// <summary>
        /// saat hattı
        /// </summary>
        public int SerialClockPin { get; set; } = 23;
        /// <summary>
        /// data chip select pin
        /// </summary>
        public int Mcp41010EnablePin { get; set; } = 26;
        /// <summary>
        /// dalga üreteci chip select pin
        /// </summary>
        public int Ad9833EnablePin { get; set; } = 24;
        /// <summary>
        /// data hattı
        /// </summary>
        public int SerialDataPin { get; set; } = 19;
        /// <summary>
        /// aralıkla gruplar arası uyku
        /// </summary>
        public int StepIncrementSleep { get; set; } = 100;
        /// <summary>
        /// her aralıkla artım 
        /// </summary>
        public double StepIncrementValue { get; set; } = 1;
    }
}
