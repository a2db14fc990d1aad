/*
 * Runs a timed output session as a timer-driven state machine shared by Tacs and Tdcs. Write
 * resets the shared operation model and starts TaskSchedular, which calls RunCallback every
 * StepIncrementSleep milliseconds. Each tick advances TransmissionStep from Init through Starting,
 * Running, Stopping and Disposing to Disposed. A whole ramp runs inside one tick, while the
 * scheduler skips ticks that overlap. Cancellation jumps to Disposing, and StopCallback runs when
 * the scheduler stops.
 */
using GalmeRia.Driver.Service.Txds.Model;
using GalmeRia.Driver.Service.Utilities;
using GalmeRia.Driver.Settings;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using RestSharp;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GalmeRia.Driver.Service.Txds
{
	public abstract class Txcs<TStep, TOperationModel, TDevice> : ITxcs<TStep, TOperationModel> where TStep : struct where TOperationModel : ITxcsOperationModelBase<TStep> where TDevice : IOperationDevice
	{
		protected readonly ILogger _logger;
		protected readonly IOptions<DeviceSettings> _deviceSettings;
		protected readonly IOperationDeviceSettings _operationDeviceSettings;
		protected readonly IStepCalculator _stepCalculator;
		protected readonly IMediaPlayer _mediaPlayer;
		protected readonly ITaskSchedular _taskSchedular;
		protected readonly TOperationModel _operationModel;
		protected readonly TDevice _device;
		
		public Txcs(
			ILogger logger,
			IOptions<DeviceSettings> deviceSettings,
			IOperationDeviceSettings operationDeviceSettings,
			TDevice device,
			IStepCalculator stepCalculator,
			IMediaPlayer mediaPlayer,
			ITaskSchedular taskSchedular,
			TOperationModel operationModel)
		{
			_logger = logger;
			_deviceSettings = deviceSettings;
			_operationDeviceSettings = operationDeviceSettings;
			_device = device;
			_stepCalculator = stepCalculator;
			_mediaPlayer = mediaPlayer;
			_taskSchedular = taskSchedular;
			_operationModel = operationModel;
		}

		public void Write(TOperationModel newModel)
		{
			// Stopping an active schedule first makes the scheduler run the previous StopCallback,
			// so electrodes are disabled before the model is overwritten.
			if (_taskSchedular.IsStart)
			{
				_taskSchedular.Stop();
			}

			_operationModel.TimespanToStopping = TimeSpan.Zero;
			_operationModel.StartTime = DateTime.Now;
			_operationModel.EndTime = DateTime.Now.AddMinutes(newModel.TimeMinute);
			_operationModel.CurrentValue = default;
			_operationModel.ElectrodNumber = newModel.ElectrodNumber;
			_operationModel.TimeMinute = newModel.TimeMinute;
			_operationModel.StartType = newModel.StartType;
			_operationModel.StopType = newModel.StopType;
			_operationModel.ExponantialPower = newModel.ExponantialPower;
			_operationModel.StopUrl = newModel.StopUrl;
			_operationModel.TransmissionStep = TransmissionStep.Init;

			WriteModelSpecific(_operationModel, newModel);

			_taskSchedular.Start(RunCallback, StopCallback, _operationDeviceSettings.StepIncrementSleep, _operationModel);
		}
		public void Stop()
		{
			_logger.LogInformation("TXCS is stopping to timer.");
			try
			{
				if (!_taskSchedular.IsCancellationRequested)
				{
					// Cancelling first makes any ramp loop return and sends the next tick to
					// Disposing. TaskSchedular.Stop waits for the running callback to finish and
					// then takes the lock that callback holds, so calling it inline from
					// RunCallback would wait on itself; it therefore runs on another task.
					_taskSchedular.TokenSourceCancel();
					Task.Factory.StartNew(() =>
					{
						_taskSchedular.Stop();
					});
				}
			}
			catch (Exception ex)
			{
				_logger.LogInformation("TXCS was error for stopping to timer. [Message]" + ex.Message);
			}
		}

		private void StopCallback(object state)
		{
			// Called by TaskSchedular.Stop under its lock. Electrodes are disabled only if the run
			// has not yet reached Disposed. The DELETE to StopUrl carries the configured DeviceId
			// header, and a failed request is only logged.
			Thread.Sleep(500);
			if (_operationModel.TransmissionStep != TransmissionStep.Disposed)
			{
				InitDisposeModule(false);
			}


			if (!string.IsNullOrEmpty(_operationModel.StopUrl))
			{
				try
				{
					var client = new RestClient(_operationModel.StopUrl);
					var request = new RestRequest(Method.DELETE);
					request.AddHeader("DeviceId", _deviceSettings.Value.ClientSettings.DeviceId);
					client.Execute(request);
				}
				catch (Exception ex)
				{
					_logger.LogInformation("Url callback was error for stopping to process. [Message]" + ex.Message);
				}
			}
			Thread.Sleep(500);
		}
		private void RunCallback(object state)
		{
			try
			{
				// Cancellation overrides the current step, so a stop during Running skips the
				// ramp-down and goes straight to disabling.
				if (_taskSchedular.IsCancellationRequested)
				{
					_operationModel.TransmissionStep = TransmissionStep.Disposing;
				}

				switch (_operationModel.TransmissionStep)
				{
					case TransmissionStep.Init:
						InitDisposeModule(true);
						break;
					case TransmissionStep.Starting:
						StartModule();
						break;
					case TransmissionStep.Running:
						RunModule();
						break;
					case TransmissionStep.Stopping:
						StopModule();
						break;
					case TransmissionStep.Disposing:
						InitDisposeModule(false);
						break;
					case TransmissionStep.Disposed:
						// Reached after a normal ramp-down. Stop cancels the token, so the
						// scheduler skips all later ticks.
						Stop();
						break;
				}
			}
			catch (Exception ex)
			{
				_logger.LogError("TXCS was error for running to timer. [Message]" + ex.Message);
			}
		}
		private void InitDisposeModule(bool init)
		{
			try
			{
				_device.SetDisableAllElectrods();
				if (init)
				{
					_device.EnableModule();
				}

				if (init)
				{
					// ElectrodNumber is comma-separated, e.g. "1,3" passes ["1","3"]. If it is
					// null this throws, and the finally block still moves on to Starting.
					_device.SetEnableElectrods(_operationModel.ElectrodNumber.Split(',').ToList());
				}

				if (init)
				{
					CalculateSteps(_stepCalculator, _operationModel);
				}

				if (init)
				{
					_mediaPlayer.RunStartMusic();
				}
				else
				{
					_mediaPlayer.RunStopMusic();
				}
			}
			finally
			{
				// Runs even when a device call throws, so a failed init still moves to Starting
				// and a failed shutdown still reaches Disposed.
				_operationModel.TransmissionStep = init ? TransmissionStep.Starting : TransmissionStep.Disposed;
			}
		}
		private void StartModule()
		{
			RunStep(_operationModel.StartSteps);
			_operationModel.TransmissionStep = TransmissionStep.Running;
			_mediaPlayer.RunProcessMusic();
		}
		private void StopModule()
		{
			RunStep(_operationModel.StopSteps);
			_operationModel.TransmissionStep = TransmissionStep.Disposing;
		}
		private void RunModule()
		{
			if (_operationModel.BelowDesiredValue)
			{
				RunModule(_device, _operationModel.DesiredValue);
			}

			// Starts the ramp-down once the remaining time drops below its length, e.g. 400 ms
			// left against a 500 ms ramp.
			if (_operationModel.EndTime.Subtract(DateTime.Now) < _operationModel.TimespanToStopping)
			{
				_operationModel.TransmissionStep = TransmissionStep.Stopping;
			}
		}
		private void RunStep(System.Collections.Generic.List<TStep> steps)
		{
			foreach (var step in steps)
			{
				if (_taskSchedular.IsCancellationRequested)
				{
					return;
				}
 
				try
				{
					_operationModel.CurrentValue = RunStep(_device, step);
				}
				catch (Exception ex)
				{
					_logger.LogError("TXCS was error for running to step. [Message]" + ex.Message);
				}
				finally
				{				
					// Sleeps after every step, failed or not, so a ramp of n steps takes at least
					// n times StepIncrementSleep.
					Thread.Sleep(_operationDeviceSettings.StepIncrementSleep);
				}
			}
		}

		protected abstract void WriteModelSpecific(TOperationModel operationModel, TOperationModel newModel);
		protected abstract void CalculateSteps(IStepCalculator stepCalculator, TOperationModel operationModel);
		protected abstract TStep RunStep(TDevice device, TStep step);
		protected abstract void RunModule(TDevice device, TStep desiredValue);
	}
}
