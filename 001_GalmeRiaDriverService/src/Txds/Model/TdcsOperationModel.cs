/*
 * Holds one Tdcs run's request settings and live progress as a mutable object shared by Txcs, Tdcs
 * and TaskSchedular, with double values and Voltage as the target that DesiredValue mirrors.
 */
using GalmeRia.Driver.Settings;
using System;
using System.Collections.Generic;

namespace GalmeRia.Driver.Service.Txds.Model
{
    public class TdcsOperationModel : ITdcsOperationModel
    {
        public double Voltage { get; set; }
        public List<double> StartSteps { get; set; }
        public List<double> StopSteps { get; set; }
        public double CurrentValue { get; set; }
        public double DesiredValue { get => Voltage; }
        public TimeSpan TimespanToStopping { get; set; }
        public TransmissionStep TransmissionStep { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string ElectrodNumber { get; set; }
        public int TimeMinute { get; set; }
        public TransmissionType StartType { get; set; }
        public TransmissionType StopType { get; set; }
        public double ExponantialPower { get; set; }
        public string StopUrl { get; set; }
        /// <summary>
        /// True while the last confirmed output is under Voltage, for example 1.2 against 2.0, so
        /// the next running tick writes the full voltage.
        /// </summary>
        public bool BelowDesiredValue { get => CurrentValue < DesiredValue; }
    }
}
