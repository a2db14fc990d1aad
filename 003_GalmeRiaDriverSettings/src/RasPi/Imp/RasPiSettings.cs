/*
 * Fills the Pi settings with defaults. Electrode keys "1" to "5" map to pins 5, 6, 26, 16 and 25.
 * Each instance gets its own dictionary and fresh nested sections that carry their own defaults.
 */
using System.Collections.Generic;

namespace GalmeRia.Driver.Settings.RasPi.Imp
{
    public class RasPiSettings : IRasPiSettings
    {
        /// <summary>
        /// This list has no initializer, so it is null until assigned.
        /// </summary>
        public List<int> GpIOPinList { get; set; }
        public Dictionary<string, int> ElectrodPins { get; set; } = new Dictionary<string, int>()
        {
            {"1", 5 },
            {"2", 6 },
            {"3", 26 },
            {"4", 16 },
            {"5", 25 }
        };
        public TdcsTacsPinSettings TdcsTacsPinSettings { get; set; } = new TdcsTacsPinSettings();
        public TacsSettings TacsSettings { get; set; } = new TacsSettings();

    }
}
