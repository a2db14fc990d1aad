using System.Device.Gpio;
using System.Device.I2c;
using System.Linq;
using GalmeRia.Driver.Service.Mcp4725.Imp;
using GalmeRia.Driver.Service.Spi.Imp;
using GalmeRia.Driver.Settings;
using GalmeRia.Driver.Settings.Mcp4725.Imp;
using GalmeRia.Driver.Settings.RasPi.Imp;
using GalmeRia.Driver.Settings.Spi;
using GalmeRia.Driver.Settings.Spi.Imp;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using StandInHost;
using Xunit;

namespace GalmeRia.Driver.Tests
{
    public class DeviceFramingTests
    {
        private readonly LogCapture _log = new LogCapture();
        private readonly IOptions<DeviceSettings> _settings = Options.Create(new DeviceSettings
        {
            SpiSettings = new SpiSettings(),
            RasPiSettings = new RasPiSettings(),
            Mcp4725Settings = new Mcp4725Settings()
        });

        [Fact]
        public void SpiDeviceFramesTheGainThenTheFrequencyWords()
        {
            var device = new SpiDevice(NullLogger<SpiDevice>.Instance, _settings, new GpioController(new StandInGpioDriver(_log)));

            // Gain 100 goes out on enable pin 26, and the Sinus 1000 words go out on enable pin
            // 24.
            Assert.True(device.Write(100, Shape.Sinus, 1000, false, out _));

            Assert.Equal(new long[] { 0x1164 }, _log.Words(26));
            // The last word is 0x2000 for Sinus, where Triangle gives 0x2002 in
            // DeviceControllerTests, and 1000 yields the frequency word 10737.
            Assert.Equal(new long[] { 0x2000, 0x4000 | 10737, 0x4000, 0x2000 }, _log.Words(24));
        }

        [Fact]
        public void Mcp4725DeviceWritesTheDacCodeCappedAtMaxVoltage()
        {
            var device = new Mcp4725Device(NullLogger<Mcp4725Device>.Instance, _settings, new StandInI2cDevice(new I2cConnectionSettings(1, 0x60), _log), null);

            Assert.True(device.Write(2.5, out _));
            // A voltage of 7 is above the maximum, so it is written as the capped code 0xFF
            // ("400FF0") instead of failing.
            Assert.True(device.Write(7, out _));

            Assert.Equal(new[] { "4007F0", "400FF0" }, _log.I2cWrites);
        }
    }
}
