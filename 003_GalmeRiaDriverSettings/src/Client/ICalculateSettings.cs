/*
 * Declares the calculation settings contract: a single Tdcs item and a Tacs dictionary keyed by
 * Shape.
 */
using GalmeRia.Driver.Settings.Client.Imp;
using GalmeRia.Driver.Settings.Spi;
using System.Collections.Generic;

namespace GalmeRia.Driver.Settings.Client
{
    public interface ICalculateSettings
    {
        CalculateItemSettings Tdcs { get; set; }
        Dictionary<Shape, CalculateItemSettings> Tacs { get; set; }
    }
} 
