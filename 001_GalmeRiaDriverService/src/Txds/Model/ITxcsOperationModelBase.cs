/*
 * Describes an operation's timing, electrode, ramp settings, stop URL and step lists. The generic
 * form fixes the step and value type, so double voltages and byte gains share one shape.
 */
using GalmeRia.Driver.Settings;
using System;
using System.Collections.Generic;

namespace GalmeRia.Driver.Service.Txds.Model
{
    public interface ITxcsOperationModelBase
    {
        TimeSpan TimespanToStopping { get; set; }

        TransmissionStep TransmissionStep { get; set; }

        DateTime StartTime { get; set; }

        DateTime EndTime { get; set; }

        string ElectrodNumber { get; set; }

        int TimeMinute { get; set; }

        TransmissionType StartType { get; set; }

        TransmissionType StopType { get; set; }

        double ExponantialPower { get; set; }

        string StopUrl { get; set; }

        bool BelowDesiredValue { get; }
    }

    /// <summary>
    /// The non-generic base lets callers hold any model without knowing T, as
    /// ITaskSchedular.OperationModel does.
    /// </summary>
    public interface ITxcsOperationModelBase<T> : ITxcsOperationModelBase
    {
        List<T> StartSteps { get; set; }

        List<T> StopSteps { get; set; }

        T CurrentValue { get; set; }

        T DesiredValue { get; }
    }
}
