/*
 * Drives an IMcp4725Device for a Tdcs run by filling in the Txcs hooks with double voltages. A
 * request's voltage is capped at MaxVoltage, and the ramp lists come from the step calculator
 * using Mcp4725Settings. Each ramp value is clamped to the voltage and written. RunModule writes
 * the full voltage whenever the confirmed value is below it.
 */
using GalmeRia.Driver.Service.Mcp4725;
using GalmeRia.Driver.Service.Txds.Model;
using GalmeRia.Driver.Service.Utilities;
using GalmeRia.Driver.Settings;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;

namespace GalmeRia.Driver.Service.Txds
{
    public class Tdcs : Txcs<double, ITdcsOperationModel, IMcp4725Device>, ITdcs
    {
        public Tdcs(
            ILogger<Tdcs> logger,
            IOptions<DeviceSettings> deviceSettings,
            IMcp4725Device device,
            IStepCalculator stepCalculator,
            IMediaPlayer mediaPlayer,
            ITaskSchedular taskSchedular, 
            ITdcsOperationModel operationModel) :
            base(logger, deviceSettings, deviceSettings.Value.Mcp4725Settings, device, stepCalculator, mediaPlayer, taskSchedular, operationModel)
        {
        }

        protected override void CalculateSteps(IStepCalculator stepCalculator, ITdcsOperationModel operationModel)
        {
            operationModel.StartSteps = _stepCalculator.Calculate<double>(0, operationModel.Voltage, _deviceSettings.Value.Mcp4725Settings.StepIncrementValue, operationModel.StartType, operationModel.ExponantialPower, false);
            operationModel.StopSteps = _stepCalculator.Calculate<double>(0, operationModel.Voltage, _deviceSettings.Value.Mcp4725Settings.StepIncrementValue, operationModel.StopType, operationModel.ExponantialPower, true);
            // Tells the base how long before EndTime the ramp-down must begin: the stop-step count
            // times StepIncrementSleep milliseconds.
            operationModel.TimespanToStopping = TimeSpan.FromMilliseconds(operationModel.StopSteps.Count * _deviceSettings.Value.Mcp4725Settings.StepIncrementSleep);
        }
        protected override void RunModule(IMcp4725Device device, double desiredValue)
        {
            if (!_device.Write(desiredValue, out var message))
            {
                _logger.LogError(message);
            }
            else
            {
                _operationModel.CurrentValue = desiredValue;
            }
        }
        protected override double RunStep(IMcp4725Device device, double step)
        {
            // Clamped to the target. A failed write returns the previous CurrentValue, so the base
            // never records a value the device did not accept.
            var value = Math.Min(step, _operationModel.Voltage);
            if (!_device.Write(value, out var message))
            {
                _logger.LogError(message);
                return _operationModel.CurrentValue;
            }

            return value;
        }

        protected override void WriteModelSpecific(ITdcsOperationModel operationModel, ITdcsOperationModel newModel)
        {
            // Caps the request at the configured ceiling, e.g. 3.0 requested with MaxVoltage 2.5
            // stores 2.5, so all later ramp steps and full writes stay within it.
            operationModel.Voltage = Math.Min(newModel.Voltage, _deviceSettings.Value.Mcp4725Settings.MaxVoltage);
        }
    }
}
