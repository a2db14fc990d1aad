using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Device.Gpio;
using System.Linq;
using System.Net.Http;
using GalmeRia.Driver.Service.Ads1115;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GalmeRia.Driver.Tests
{
    /// <summary>
    /// The host that StandInHost builds, on a free port of 127.0.0.1, with every log entry captured.
    /// </summary>
    public sealed class ServiceHost : IDisposable
    {
        public LogCapture Log { get; } = new LogCapture();
        public IHost Host { get; }
        public HttpClient Client { get; }

        public ServiceHost(Action<IServiceCollection> configureServices, params string[] args)
        {
            Host = StandInHost.Program.CreateHostBuilder(args.Append("--urls=http://127.0.0.1:0").Append("--DeviceSettings:ClientSettings:ApiKey=test-key").ToArray())
                .ConfigureLogging(logging => logging.AddProvider(Log).AddFilter<LogCapture>(null, LogLevel.Debug))
                .ConfigureServices(configureServices)
                .Build();
            // The real port is known only once the server has started, so the host is started
            // before its addresses are read.
            Host.Start();
            var address = Host.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            Client = new HttpClient { BaseAddress = new Uri(address) };
            // The header value matches the ApiKey set in the arguments above.
            Client.DefaultRequestHeaders.Add("ApiKey", "test-key");
        }

        public ServiceHost(params string[] args) : this(_ => { }, args)
        {
        }

        public T Get<T>() => Host.Services.GetRequiredService<T>();

        public void Dispose()
        {
            // Stops the ADS1115 reading before the host and its services are disposed.
            Get<IAds1115Device>().Stop();
            Client.Dispose();
            Host.Dispose();
        }
    }

    /// <summary>
    /// Keeps every log entry; the stand-ins' entries give the pin levels and I2C blocks written, in order.
    /// </summary>
    public sealed class LogCapture : ILoggerProvider, ILogger
    {
        public ConcurrentQueue<IReadOnlyList<KeyValuePair<string, object>>> Entries { get; } = new ConcurrentQueue<IReadOnlyList<KeyValuePair<string, object>>>();

        /// <summary>
        /// Every category gets this same instance, so all entries land in one queue in the order
        /// they were logged.
        /// </summary>
        public ILogger CreateLogger(string categoryName) => this;

        public IDisposable BeginScope<TState>(TState state) => null;

        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // Only entries whose state is a list of key-value pairs (message-template arguments)
            // are kept; any other state is dropped.
            if (state is IReadOnlyList<KeyValuePair<string, object>> values)
            {
                Entries.Enqueue(values.ToList());
            }
        }

        public void Dispose()
        {
        }

        private IEnumerable<Dictionary<string, object>> With(string key) =>
            Entries.Select(p => p.ToDictionary(q => q.Key, q => q.Value)).Where(p => p.ContainsKey(key));

        public List<(int Pin, PinValue Level)> PinWrites => With("Pin").Select(p => ((int)p["Pin"], (PinValue)p["Level"])).ToList();

        /// <summary>
        /// The I2C blocks written, as hex.
        /// </summary>
        public List<string> I2cWrites => With("Data").Select(p => (string)p["Data"]).ToList();

        /// <summary>
        /// The serial words clocked in (on rising clock edges) while the enable pin is low, one per
        /// low period of the enable pin. Writes that leave a pin's level as it was are no edges.
        /// </summary>
        public List<long> Words(int enablePin, int clockPin = 23, int dataPin = 19)
        {
            // Example with enable 24, clock 23, data 19: enable Low, data High, clock High, clock
            // Low, data Low, clock High, enable High yields one word, 0b10 = 2.
            var words = new List<long>();
            var levels = new Dictionary<int, PinValue>();
            var (word, bits) = (0L, 0);
            foreach (var (pin, level) in PinWrites)
            {
                // A pin's first write always counts as a change.
                var changed = !levels.TryGetValue(pin, out var last) || last != level;
                levels[pin] = level;
                if (pin == enablePin && changed)
                {
                    // When enable rises, the bits gathered so far close a word. A fall, or a rise
                    // with no bits, only clears the word and its bit count.
                    if (level == PinValue.High && bits > 0)
                    {
                        // A rising clock edge while enable is low shifts the current data level
                        // into the word's low bit.
                        words.Add(word);
                    }
                    (word, bits) = (0, 0);
                }
                else if (pin == clockPin && changed && level == PinValue.High && levels.GetValueOrDefault(enablePin) == PinValue.Low)
                {
                    (word, bits) = ((word << 1) | (levels.GetValueOrDefault(dataPin) == PinValue.High ? 1L : 0L), bits + 1);
                }
            }
            return words;
        }
    }
}
