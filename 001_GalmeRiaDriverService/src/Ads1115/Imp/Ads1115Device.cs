/*
 * Samples up to four analog channels on a timer and keeps the converted voltages in one shared
 * result object. Start creates a System.Threading.Timer that calls ReadChannels every
 * ReadPeriodMilliSecond, and Stop disposes that timer. Each tick reads the channels chosen by the
 * ReadChannel flags, converts the raw counts to volts, and stamps either a success time or an
 * error time. Result hands out clones, so later ticks do not change a copy a caller already holds.
 * IsValidRead judges freshness from those timestamps.
 */
using System;
using System.Threading;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Unosquare.RaspberryIO.Peripherals;
using GalmeRia.Driver.Settings;
using GalmeRia.Driver.Settings.Ads1115;
using GalmeRia.Driver.Service.Utilities;

namespace GalmeRia.Driver.Service.Ads1115.Imp
{
    public class Ads1115Device : IAds1115Device
    {
        private ADS1115 _device;
        private Ads1115DeviceResult _result = new Ads1115DeviceResult();
        private Timer Timer;
        /// <summary>
        /// Set while a tick is reading, so that an overlapping tick returns at once. It is cleared
        /// at the end of each read and by Stop.
        /// </summary>
        private bool IsReading;

        private readonly ILogger<Ads1115Device> _logger;
        private readonly IOptions<DeviceSettings> _settings;
        private readonly ITaskSchedular _taskSchedular;
        public Ads1115Device(ILogger<Ads1115Device> logger, IOptions<DeviceSettings> settings, ADS1115 device, ITaskSchedular taskSchedular)
        {
            _logger = logger;
            _settings = settings;
            _device = device;
            _taskSchedular = taskSchedular;
        }

        public Ads1115DeviceResult Result
        {
            get
            {
                return (Ads1115DeviceResult)_result.Clone();
            }
        }

        public bool IsValidRead()
        {
            try
            {
                // A read or an error counts as fresh if it is newer than the period plus one
                // second. With a 500 ms period, any timestamp from the last 1.5 s returns true. A
                // recent failed read also returns true. Both timestamps start at
                // DateTime.MinValue, so the result is false before the first tick. Any exception,
                // such as in settings access, returns false.
                if (_result.LastReadTime > DateTime.Now.Subtract(TimeSpan.FromMilliseconds(_settings.Value.Ads1115Settings.ReadPeriodMilliSecond + 1000)) || _result.LastErrorTime > DateTime.Now.Subtract(TimeSpan.FromMilliseconds(_settings.Value.Ads1115Settings.ReadPeriodMilliSecond + 1000)))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        public void Start()
        {
            _logger.LogInformation("ADS 1115 is starting to read channel.");
            try
            {
                // Stopping an existing timer first keeps a repeated Start from leaving two timers
                // driving ReadChannels.
                if (Timer != null)
                {
                    Stop();
                }

                // The due time and the period are the same value, so the first read comes one full
                // period after Start.
                Timer = new Timer(ReadChannels, null, _settings.Value.Ads1115Settings.ReadPeriodMilliSecond, _settings.Value.Ads1115Settings.ReadPeriodMilliSecond);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "ADS 1115 was error for starting to read channel.");
            }
        }

        public void Stop()
        {
            _logger.LogInformation("ADS 1115 is stopping to read channel.");
            try
            {
                if (Timer != null)
                {
                    try
                    {
                        Timer.Dispose();
                    }
                    catch
                    {
                    }
                    // Timer.Dispose does not wait for a callback that is already running. The
                    // pause gives that callback time before IsReading is cleared.
                    Thread.Sleep(100);
                    Timer = null;
                    IsReading = false;
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "ADS 1115 was error for stopping to read channel.");
            }
        }

        private void ReadChannels(Object state)
        {
            if (IsReading)
            {
                return;
            }

            IsReading = true;
            try
            {
                // Channels is tested as a set of flags. Channels that are not selected keep
                // whatever value they had before.
                if (_settings.Value.Ads1115Settings.ReadChannel.HasFlag(Channels.Channel0))
                {
                    _result.Channel0 = ToVoltage(_device.ReadChannel(0));
                }
                if (_settings.Value.Ads1115Settings.ReadChannel.HasFlag(Channels.Channel1))
                {
                    _result.Channel1 = ToVoltage(_device.ReadChannel(1));
                }
                if (_settings.Value.Ads1115Settings.ReadChannel.HasFlag(Channels.Channel2))
                {
                    _result.Channel2 = ToVoltage(_device.ReadChannel(2));
                }
                if (_settings.Value.Ads1115Settings.ReadChannel.HasFlag(Channels.Channel3))
                {
                    _result.Channel3 = ToVoltage(_device.ReadChannel(3));
                }

                // The timestamp and status change only if every selected channel read without an
                // exception. If a later channel fails, channels read before the failure keep their
                // new values.
                _result.LastReadTime = DateTime.Now;
                _result.LastStatus = true;
            }
            catch (Exception e)
            {
                _result.LastStatus = false;
                _result.LastErrorTime = DateTime.Now;
                _result.LastErrorMessage = e.Message;
                _logger.LogError(e, "ADS 1115 was error for reading to channels.");
            }
            finally
            {
                // Runs whether the read succeeded or failed. It is false when no scheduler was
                // injected.
                _result.ProcessStatus = _taskSchedular?.IsStart ?? false;
                IsReading = false;
            }
        }

        private double ToVoltage(double value)
        {
            // Scales a signed 16-bit count against the full-scale setting. With MaxValue 4.096, a
            // raw value of 16383 gives 4.096*16383/32767 ≈ 2.048 V.
            return _settings.Value.Ads1115Settings.MaxValue * value / short.MaxValue;
        }
    }
}
