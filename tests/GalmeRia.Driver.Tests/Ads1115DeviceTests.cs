using System;
using System.IO;
using System.Threading;
using GalmeRia.Driver.Service.Ads1115;
using GalmeRia.Driver.Service.Ads1115.Imp;
using GalmeRia.Driver.Settings;
using GalmeRia.Driver.Settings.Ads1115;
using GalmeRia.Driver.Settings.Ads1115.Imp;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Unosquare.RaspberryIO.Peripherals;
using Xunit;

namespace GalmeRia.Driver.Tests
{
    public class Ads1115DeviceTests : IDisposable
    {
        private readonly DeviceSettings _settings = new DeviceSettings
        {
            Ads1115Settings = new Ads1115Settings { ReadPeriodMilliSecond = 10 }
        };
        private readonly Ads1115Device _device;

        public Ads1115DeviceTests()
        {
            _device = new Ads1115Device(NullLogger<Ads1115Device>.Instance, Options.Create(_settings), new ADS1115(0x48), null);
        }

        /// <summary>
        /// Stopping the device before deleting the file keeps a read still in progress from finding
        /// it gone, and deleting the file keeps it out of the next test.
        /// </summary>
        public void Dispose()
        {
            _device.Stop();
            File.Delete("ads1115.txt");
        }

        /// <summary>
        /// Polls every 10 ms until either LastReadTime or LastErrorTime is later than the given
        /// time, giving up after 5 seconds. On a timeout the stale result is still returned, so the
        /// test fails on its assertions instead of hanging.
        /// </summary>
        private Ads1115DeviceResult ReadAfter(DateTime time)
        {
            _device.Start();
            var deadline = DateTime.Now.AddSeconds(5);
            Ads1115DeviceResult result;
            while (((result = _device.Result).LastReadTime <= time && result.LastErrorTime <= time) && DateTime.Now < deadline)
            {
                Thread.Sleep(10);
            }
            _device.Stop();
            return result;
        }

        [Fact]
        public void SelectedChannelsAreScaledAndUnselectedOnesKeepTheirValue()
        {
            File.WriteAllText("ads1115.txt", "32767 -16384 8192 0");
            var first = ReadAfter(DateTime.Now);

            Assert.True(first.LastStatus);
            // Counts scale as count * 4096 / 32767, so 32767 gives exactly 4096, -16384 gives
            // about -2048.06 and 0 stays 0.
            Assert.Equal(new[] { 4096, -16384 * 4096 / 32767.0, 8192 * 4096 / 32767.0, 0 }, new[] { first.Channel0, first.Channel1, first.Channel2, first.Channel3 });

            // From here on only channel 3 is read, so channels 0 to 2 must keep the values from
            // the first read even though the file now holds zeros for them.
            _settings.Ads1115Settings.ReadChannel = Channels.Channel3;
            File.WriteAllText("ads1115.txt", "0 0 0 32767");
            var second = ReadAfter(DateTime.Now);

            Assert.Equal(new[] { 4096, -16384 * 4096 / 32767.0, 8192 * 4096 / 32767.0, 4096 }, new[] { second.Channel0, second.Channel1, second.Channel2, second.Channel3 });
            Assert.True(_device.IsValidRead());
        }

        [Fact]
        public void FailedReadSetsTheErrorStatus()
        {
            File.Delete("ads1115.txt");
            var result = ReadAfter(DateTime.Now);

            Assert.False(result.LastStatus);
            Assert.Contains("ads1115.txt", result.LastErrorMessage);
            Assert.NotEqual(DateTime.MinValue, result.LastErrorTime);
            // No read has succeeded, so LastReadTime keeps its initial DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, result.LastReadTime);
        }
    }
}
