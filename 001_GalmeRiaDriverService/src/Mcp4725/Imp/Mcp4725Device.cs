/*
 * Drives a DAC over I2C for a steady output voltage and switches GPIO pins for module selection
 * and the electrodes. Write clamps the requested voltage to MaxVoltage. SetVoltage turns it into a
 * code and writes three bytes. Any exception becomes false plus a message. EnableModule drives the
 * shared select pin to the TdcsModule level. The electrode methods work from the ElectrodPins map
 * of names to pin numbers.
 */
using System;
using System.Device.Gpio;
using System.Device.I2c;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using GalmeRia.Driver.Settings;

namespace GalmeRia.Driver.Service.Mcp4725.Imp
{
    public class Mcp4725Device : IMcp4725Device
    {
        private readonly I2cDevice _device;
        private readonly GpioController _gpioController;
        private readonly ILogger<Mcp4725Device> _logger;
        private readonly IOptions<DeviceSettings> _settings;

        public Mcp4725Device(ILogger<Mcp4725Device> logger, IOptions<DeviceSettings> settings, I2cDevice device, GpioController gpioController)
        {
            _logger = logger;
            _settings = settings;
            _device = device;
            _gpioController = gpioController;
        }

        private void SetVoltage(double voltage)
        {
            // The code is the voltage divided by volts per step, truncated toward zero. With
            // MaxVoltage 5 and MaxValue 4095, 2.5 V gives 2.5/(5/4095) = 2047.
            int avalue = (int)(voltage / (_settings.Value.Mcp4725Settings.MaxVoltage / _settings.Value.Mcp4725Settings.MaxValue));

            // The write DAC register command (0x40), then the 12-bit code in two bytes: the high 8
            // bits first, then the low 4 bits in the upper nibble.
            byte[] buffer = new byte[] { 0x40, (byte)((avalue >> 4) & 0xFF), (byte)((avalue << 4) & 0xFF) };

            _device.Write(buffer);
        }

        internal void SetPinMode(int pin, PinMode mode)
        {
            try
            {
                // Opening an already open pin throws in System.Device.Gpio, so an open pin only
                // has its mode changed. Errors are printed to the console and swallowed, and the
                // caller carries on.
                if (!_gpioController.IsPinOpen(pin))
                {
                    _gpioController.OpenPin(pin, mode);
                }
                else
                {
                    _gpioController.SetPinMode(pin, mode);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(String.Format("SetPinMode Error({0}) : {1}", pin, e.Message));
            }
        }

        internal void SetPinValue(int pin, bool value)
        {
            if (value)
            {
                _gpioController.Write(pin, PinValue.High);
            }
            else
            {
                _gpioController.Write(pin, PinValue.Low);
            }
        }

        public bool Write(double voltage, out string errorMessage)
        {
            errorMessage = "";
            // Only the upper bound is clamped before conversion.
            voltage = Math.Min(voltage, _settings.Value.Mcp4725Settings.MaxVoltage);

            try
            {
                SetVoltage(voltage);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Mcp 4725 was error for setting voltage.");
                errorMessage = e.Message;
                return false;
            }

            return true;
        }

        public void EnableModule()
        {
            // SpiDevice.EnableModule drives this same pin to the TacsModule level, so whichever
            // runs last decides which module is selected.
            SetPinMode(_settings.Value.RasPiSettings.TdcsTacsPinSettings.GpIOpin, PinMode.Output);
            SetPinValue(_settings.Value.RasPiSettings.TdcsTacsPinSettings.GpIOpin, _settings.Value.RasPiSettings.TdcsTacsPinSettings.TdcsModule);
        }

        public void SetDisableAllElectrods()
        {
            // Every mapped pin is made an output and driven low. Call this before
            // SetEnableElectrods to get an exact set of electrodes.
            foreach (var electrod in _settings.Value.RasPiSettings.ElectrodPins)
            {
                SetPinMode(electrod.Value, PinMode.Output);
                SetPinValue(electrod.Value, false);
            }
        }

        public void SetEnableElectrods(System.Collections.Generic.List<string> electrods)
        {
            // Only pins whose names appear in the list, by exact case-sensitive match, are raised.
            // Every other pin keeps its current level, and names not in the map are ignored.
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
