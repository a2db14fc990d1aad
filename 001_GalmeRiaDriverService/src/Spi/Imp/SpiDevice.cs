/*
 * Bit-bangs 16-bit words over GPIO to two chips that share the clock and data lines, each chip
 * with its own enable pin. SetChipPin picks the target and readies the lines. SendData frames one
 * word by holding that chip's enable low. TransferData shifts the bits out most significant first,
 * pulsing the clock for each. SetFrequency sends the four-word frequency sequence to the
 * generator, and SetGain sends one command word to the gain chip. Both hold the static LockObject,
 * so the two sequences never interleave across instances. The public Write methods wrap these and
 * turn exceptions into false plus a message.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Device.Gpio;
using GalmeRia.Driver.Settings;
using GalmeRia.Driver.Settings.Spi;

namespace GalmeRia.Driver.Service.Spi.Imp
{
    public class SpiDevice : ISpiDevice
    {
        /// <summary>
        /// Static, so every instance sharing the pins is serialized, not just this object.
        /// </summary>
        internal static object LockObject = new object();
        /// <summary>
        /// Reference clock used in the frequency-word formula.
        /// </summary>
        internal static double ClockFrequency = 25000000.0;
        internal static double OutputFrequency = 1000;
        /// <summary>
        /// 2^28: the frequency word is frequency times 2^28 divided by ClockFrequency.
        /// </summary>
        internal static long Scale = 268435456;
        /// <summary>
        /// Sent alone before the two frequency halves.
        /// </summary>
        internal static long FlagB28 = 0x2000;
        /// <summary>
        /// Ored into each 14-bit frequency half (bit 14).
        /// </summary>
        internal static long FlagFrequency = 0x4000;

        internal GpioController _device;
        internal readonly ILogger<SpiDevice> _logger;
        internal readonly IOptions<DeviceSettings> _settings;

        public SpiDevice(ILogger<SpiDevice> logger, IOptions<DeviceSettings> settings, GpioController gpioController)
        {
            _logger = logger;
            _settings = settings;
            _device = gpioController;
        }

        internal void SetPinMode(int pin, PinMode mode)
        {
            try
            {
                if (!_device.IsPinOpen(pin))
                {
                    _device.OpenPin(pin, mode);
                }
                else
                {
                    _device.SetPinMode(pin, mode);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(String.Format("SetPinMode Error({0}) : {1}", pin, e.Message));
            }
        }

        internal void PulsePinValueHigh(int pin)
        {
            SetPinValueHigh(pin);
            SetPinValueLow(pin);
        }

        /// <summary>
        /// Drives the pin low, then back high. TransferData uses this as the clock pulse for each
        /// bit.
        /// </summary>
        internal void PulsePinValueLow(int pin)
        {
            SetPinValueLow(pin);
            SetPinValueHigh(pin);
        }

        internal void SetPinValueHigh(int pin)
        {
            SetPinValue(pin, true);
        }

        internal void SetPinValueLow(int pin)
        {
            SetPinValue(pin, false);
        }

        internal void SetPinValue(int pin, bool value)
        {
            if (value)
            {
                _device.Write(pin, PinValue.High);
            }
            else
            {
                _device.Write(pin, PinValue.Low);
            }
        }

        /// <summary>
        /// Sends bit 15 first and bit 0 last. The data line is set before each clock pulse. For
        /// 0x2000, only the third bit sent (i = 2) is a 1.
        /// </summary>
        internal void TransferData(long data)
        {
            for (int i = 0; i < 16; i++)
            {
                SetPinValue(_settings.Value.SpiSettings.SerialDataPin, Convert.ToBoolean((data >> (15 - i)) & 0x1));
                PulsePinValueLow(_settings.Value.SpiSettings.SerialClockPin);
            }
        }

        /// <summary>
        /// Lowering the enable pin starts the word and raising it ends the word. EnablePin must
        /// already be set by SetChipPin.
        /// </summary>
        internal void SendData(long input)
        {
            SetPinValueLow(EnablePin);
            TransferData(input);
            SetPinValueHigh(EnablePin);
        }

        private int EnablePin;
        private int DisablePin;
        /// <summary>
        /// Readies one chip by leaving its enable high (idle) and holding the other chip's active-low
        /// enable high, so that only the first takes the words; clock and data start low. Must run
        /// before SendData, which uses EnablePin.
        /// </summary>
        internal void SetChipPin(int enablePin, int disablePin)
        {
            EnablePin = enablePin;
            DisablePin = disablePin;

            SetPinMode(_settings.Value.SpiSettings.SerialClockPin, PinMode.Output);
            SetPinMode(EnablePin, PinMode.Output);
            SetPinMode(DisablePin, PinMode.Output);
            SetPinMode(_settings.Value.SpiSettings.SerialDataPin, PinMode.Output);

            SetPinValue(_settings.Value.SpiSettings.SerialClockPin, false);
            SetPinValue(DisablePin, true);
            SetPinValue(EnablePin, true);
            SetPinValue(_settings.Value.SpiSettings.SerialDataPin, false);
        }

        private void SetTacsShapeSettings(Shape shape)
        {
            SetPinMode(_settings.Value.RasPiSettings.TacsSettings.GpIOpin, PinMode.Output);
            SetPinValue(_settings.Value.RasPiSettings.TacsSettings.GpIOpin, _settings.Value.RasPiSettings.TacsSettings.ShapeSettings[shape]);
        }

        internal void SetFrequency(Shape shape, long frequency, bool setTacsShapeSettings)
        {
            lock (LockObject)
            {
                // For 1000 Hz: 1000*268435456/25000000 = 10737.4, truncated to 10737.
                long buffer = (int)((frequency * Scale) / ClockFrequency);
                // The word is split into two 14-bit halves. For 10737 the low half is 10737
                // (0x29F1) and the high half is 0, giving words 0x69F1 and 0x4000.
                long freqlow = buffer & 0x3fff;
                long freqhigh = (buffer >> 14) & 0x3fff;

                // The shape-select pin is set before any word goes to the chip.
                if (setTacsShapeSettings)
                {
                    SetTacsShapeSettings(shape);
                }

                // The generator is enabled and the gain chip's enable is held high.
                SetChipPin(_settings.Value.SpiSettings.Ad9833EnablePin, _settings.Value.SpiSettings.Mcp41010EnablePin);
                SendData(FlagB28);
                SendData(FlagFrequency | freqlow);
                SendData(FlagFrequency | freqhigh);
                // The Shape enum's numeric value is sent unchanged as the final word.
                SendData((int)shape);
            }
        }

        internal void SetGain(byte gain)
        {
            lock (LockObject)
            {
                // The same setup with the roles swapped: the gain chip is enabled and the
                // generator is held high.
                SetChipPin(_settings.Value.SpiSettings.Mcp41010EnablePin, _settings.Value.SpiSettings.Ad9833EnablePin);
                // The command sits in the high byte and the gain in the low byte. Gain 128 gives
                // 0x1180, and a byte can never carry into the command.
                SendData(0x1100 + gain);
            }
        }

        public bool WriteGain(byte gain, out string errorMessage)
        {
            errorMessage = "";
            try
            {
                SetGain(gain);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "MCP 41010  Gain: {gain} was error for setting gain.");
                errorMessage = e.Message;
                return false;
            }

            return true;
        }

        public bool WriteShapeAndFrequency(Shape shape, int frequency, bool setTacsShapeSettings, out string errorMessage)
        {
            errorMessage = "";
            try
            {
                SetFrequency(shape, frequency, setTacsShapeSettings);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Ad 9833 Freq: {frequency}, Shape: {shape} was error for setting shape & frequency.");
                errorMessage = e.Message;
                return false;
            }

            return true;
        }

        public bool Write(byte gain, Shape shape, int frequency, bool setTacsShapeSettings, out string errorMessage)
        {
            errorMessage = "";
            if (!WriteGain(gain, out errorMessage))
            {
                return false;
            }

            // The frequency step runs only if the gain write succeeded, after a 100 ms pause. Its
            // message replaces the gain's message.
            System.Threading.Thread.Sleep(100);

            if (!WriteShapeAndFrequency(shape, frequency, setTacsShapeSettings,out errorMessage))
            {
                return false;
            }

            return true;
        }

        public void EnableModule()
        {
            // Same select pin as Mcp4725Device.EnableModule, driven to the TacsModule level.
            SetPinMode(_settings.Value.RasPiSettings.TdcsTacsPinSettings.GpIOpin, PinMode.Output);
            SetPinValue(_settings.Value.RasPiSettings.TdcsTacsPinSettings.GpIOpin, _settings.Value.RasPiSettings.TdcsTacsPinSettings.TacsModule);
        }

        public void SetDisableAllElectrods()
        {
            foreach (var electrod in _settings.Value.RasPiSettings.ElectrodPins)
            {
                SetPinMode(electrod.Value, PinMode.Output);
                SetPinValue(electrod.Value, false);
            }
        }

        public void SetEnableElectrods(System.Collections.Generic.List<string> electrods)
        {
            // As in Mcp4725Device: only the named pins are raised, and all others keep their
            // levels.
            foreach (var electrod in _settings.Value.RasPiSettings.ElectrodPins)
            {
                if (electrods.Contains(electrod.Key))
                {
                    SetPinMode(electrod.Value, PinMode.Output);
                    SetPinValue(electrod.Value, true);
                }
            }
        }
    }
}
