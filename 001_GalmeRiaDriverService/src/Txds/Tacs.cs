/*
 * Drives an ISpiDevice for a byte-valued Tacs run by filling in the hooks of the Txcs state
 * machine. WriteModelSpecific copies shape, frequency and gain from a request. CalculateSteps
 * builds the ramp lists once the base reaches its init step. RunStep writes each ramp value and
 * RunModule holds the full gain, and all of them read and update the one shared operation model.
 */
using GalmeRia.Driver.Service.Spi;
using GalmeRia.Driver.Service.Txds.Model;
using GalmeRia.Driver.Service.Utilities;
using GalmeRia.Driver.Settings;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Linq;

namespace GalmeRia.Driver.Service.Txds
{
    public class Tacs : Txcs<byte, ITacsOperationModel, ISpiDevice>, ITacs
    {
        public Tacs(
            ILogger<Tacs> logger,
            IOptions<DeviceSettings> deviceSettings,
            ISpiDevice device,
            IStepCalculator stepCalculator,
            IMediaPlayer mediaPlayer,
            ITaskSchedular taskSchedular, 
            ITacsOperationModel operationModel) :
            base(logger, deviceSettings, deviceSettings.Value.SpiSettings, device, stepCalculator, mediaPlayer, taskSchedular, operationModel)
        {
        }

        protected override void CalculateSteps(IStepCalculator stepCalculator, ITacsOperationModel operationModel)
        {
            operationModel.StartSteps = _stepCalculator.Calculate<byte>(0, operationModel.Gain, _deviceSettings.Value.SpiSettings.StepIncrementValue, operationModel.StartType, operationModel.ExponantialPower, false);
            operationModel.StopSteps = _stepCalculator.Calculate<byte>(0, operationModel.Gain, _deviceSettings.Value.SpiSettings.StepIncrementValue, operationModel.StopType, operationModel.ExponantialPower, true);
            // The ramp-down lead time is one sleep per stop step, e.g. 5 steps at 100 ms give 500
            // ms, so the base switches to Stopping that long before EndTime.
            operationModel.TimespanToStopping = TimeSpan.FromMilliseconds(operationModel.StopSteps.Count * _deviceSettings.Value.SpiSettings.StepIncrementSleep);
        }
        protected override void RunModule(ISpiDevice device, byte desiredValue)
        {
            if (!_device.Write(desiredValue, _operationModel.Shape, _operationModel.Frequency, _operationModel.SetTacsShapeSettings, out var message))
            {
                _logger.LogError(message);
            }
            else
            {
                // Only a successful write clears the flag, so after a failed write the shape
                // settings are sent again on the next tick.
                _operationModel.SetTacsShapeSettings = false;
                _operationModel.CurrentValue = desiredValue;
            }
        }
        protected override byte RunStep(ISpiDevice device, byte step)
        {
            // Ramp values never exceed the gain. On a failed write the last confirmed value is
            // returned, so the base leaves CurrentValue unchanged.
            var value = Math.Min(step, _operationModel.Gain);
            if (!device.Write(value, _operationModel.Shape, _operationModel.Frequency, _operationModel.SetTacsShapeSettings, out var message))
            {
                _logger.LogError(message);
                return _operationModel.CurrentValue;
            }

            return value;
        }

        protected override void WriteModelSpecific(ITacsOperationModel operationModel, ITacsOperationModel newModel)
        {
            operationModel.Shape = newModel.Shape;
            operationModel.Frequency = newModel.Frequency;
            operationModel.Gain = newModel.Gain;
            // Forces the next device writes to carry the new shape settings.
            operationModel.SetTacsShapeSettings = true;
        }
    }
}
