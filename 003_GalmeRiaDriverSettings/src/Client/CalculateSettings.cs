/*
 * Holds the calculation values: one item for Tdcs and one item per Shape for Tacs. Both stay null
 * until they are assigned.
 */
using GalmeRia.Driver.Settings.Client.Imp;
using GalmeRia.Driver.Settings.Spi;
using System.Collections.Generic;

namespace GalmeRia.Driver.Settings.Client
{
    public class CalculateSettings : ICalculateSettings
    {
        public CalculateItemSettings Tdcs { get; set; }
        public Dictionary<Shape, CalculateItemSettings> Tacs { get; set; }
    }
}
