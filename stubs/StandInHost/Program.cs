// Starts the service's own host (Startup, controller, devices, settings) off the board: the GPIO pins
// and the I2C bus, which are devices not on this machine, are replaced by the stand-ins beside this file.
using System;
using System.Device.Gpio;
using System.Device.I2c;
using GalmeRia.Driver.Settings;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace StandInHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            CreateHostBuilder(args).Build().Run();
        }

        /// <summary>
        /// The service's host with the output folder as content root; registered after Startup's own,
        /// so that these win.
        /// </summary>
        public static IHostBuilder CreateHostBuilder(string[] args) =>
            GalmeRia.Driver.Management.Program.CreateHostBuilder(args)
                .UseContentRoot(AppContext.BaseDirectory)
                .ConfigureServices(services =>
                {
                    services.AddSingleton(p => new GpioController(new StandInGpioDriver(p.GetRequiredService<ILogger<StandInGpioDriver>>())));
                    services.AddSingleton<I2cDevice>(p =>
                    {
                        var settings = p.GetRequiredService<IOptions<DeviceSettings>>().Value.Mcp4725Settings;
                        return new StandInI2cDevice(new I2cConnectionSettings(settings.BusId, settings.DeviceAddress), p.GetRequiredService<ILogger<StandInI2cDevice>>());
                    });
                });
    }
}
