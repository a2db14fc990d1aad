/*
 * Declares the Raspberry Pi pin settings: a pin list, a name-to-pin map for electrodes, the
 * Tdcs/Tacs pin section and the Tacs shape section.
 */
using GalmeRia.Driver.Settings.Spi.Imp;
using System.Collections.Generic;

namespace GalmeRia.Driver.Settings.RasPi
{
    public interface IRasPiSettings
    {
        List<int> GpIOPinList { get; set; }
        Dictionary<string, int> ElectrodPins { get; set; } 
        TdcsTacsPinSettings TdcsTacsPinSettings { get; set; }
        TacsSettings TacsSettings { get; set; }
    }
}
