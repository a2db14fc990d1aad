/*
 * Builds stepped values from minimum to maximum, shaped by transmission type, power and the
 * reverse flag.
 */
using GalmeRia.Driver.Settings;
using System.Collections.Generic;

namespace GalmeRia.Driver.Service.Utilities
{
    public interface IStepCalculator
    {
        List<T> Calculate<T>(T minimum, T maximum, double step, TransmissionType type, double power, bool reverse) where T : struct;
    }
}
