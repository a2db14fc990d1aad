// Stand-in for the board's GPIO pins (a System.Device.Gpio driver): keeps each pin's mode and level in
// memory, gives back the last level written, and logs each level write at Debug.
using System;
using System.Collections.Concurrent;
using System.Device.Gpio;
using System.Threading;
using Microsoft.Extensions.Logging;

namespace StandInHost
{
    public class StandInGpioDriver : GpioDriver
    {
        private readonly ConcurrentDictionary<int, PinMode> _modes = new ConcurrentDictionary<int, PinMode>();
        private readonly ConcurrentDictionary<int, PinValue> _levels = new ConcurrentDictionary<int, PinValue>();
        private readonly ILogger _logger;

        public StandInGpioDriver(ILogger logger)
        {
            _logger = logger;
        }

        protected override int PinCount => 28;

        protected override void OpenPin(int pinNumber)
        {
        }

        protected override void ClosePin(int pinNumber)
        {
            _modes.TryRemove(pinNumber, out _);
        }

        protected override void SetPinMode(int pinNumber, PinMode mode)
        {
            _modes[pinNumber] = mode;
        }

        protected override PinMode GetPinMode(int pinNumber)
        {
            return _modes.TryGetValue(pinNumber, out var mode) ? mode : PinMode.Input;
        }

        protected override bool IsPinModeSupported(int pinNumber, PinMode mode)
        {
            return true;
        }

        /// <summary>
        /// A read gives back the last level written to the pin, or Low if none was written, not a
        /// level sensed on a physical pin as a real board driver would.
        /// </summary>
        protected override PinValue Read(int pinNumber)
        {
            return _levels.TryGetValue(pinNumber, out var level) ? level : PinValue.Low;
        }

        protected override void Write(int pinNumber, PinValue value)
        {
            _levels[pinNumber] = value;
            _logger.LogDebug("GPIO pin {Pin} set {Level}", pinNumber, value);
        }

        /// <summary>
        /// Pin events throw NotSupportedException in this stub, unlike a real board driver, which
        /// can wait for edges and call back on them.
        /// </summary>
        protected override WaitForEventResult WaitForEvent(int pinNumber, PinEventTypes eventTypes, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        protected override void AddCallbackForPinValueChangedEvent(int pinNumber, PinEventTypes eventTypes, PinChangeEventHandler callback)
        {
            throw new NotSupportedException();
        }

        protected override void RemoveCallbackForPinValueChangedEvent(int pinNumber, PinChangeEventHandler callback)
        {
            throw new NotSupportedException();
        }
    }
}
