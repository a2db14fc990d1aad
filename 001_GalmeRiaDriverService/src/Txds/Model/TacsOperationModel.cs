/*
 * Holds one Tacs run's request settings and live progress as a mutable object shared by Txcs, Tacs
 * and TaskSchedular. Gain is the target, so DesiredValue mirrors it, and BelowDesiredValue tells
 * the running step whether the full level still has to be written.
 */
using GalmeRia.Driver.Settings;
using GalmeRia.Driver.Settings.Spi;
using System;
using System.Collections.Generic;

namespace GalmeRia.Driver.Service.Txds.Model
{
    public class TacsOperationModel : ITacsOperationModel
    {
        public Shape Shape { get; set; }
        public int Frequency { get; set; }
        public byte Gain { get; set; }
        /// <summary>
        /// Set to true by Tacs.WriteModelSpecific and cleared only by a successful full-level write
        /// in Tacs.RunModule; every device write passes it along.
        /// </summary>
        public bool SetTacsShapeSettings { get; set; }
        public List<byte> StartSteps { get; set; }
        public List<byte> StopSteps { get; set; }
        public byte CurrentValue { get; set; }
        public byte DesiredValue { get => Gain; }
        public TimeSpan TimespanToStopping { get; set; }
        public TransmissionStep TransmissionStep { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string ElectrodNumber { get; set; }
        public int TimeMinute{ get; set; }
        public TransmissionType StartType { get; set; }
        public TransmissionType StopType { get; set; }
        public double ExponantialPower { get; set; }
        public string StopUrl { get; set; }
        public bool BelowDesiredValue { get => CurrentValue < DesiredValue; }
    }
}
