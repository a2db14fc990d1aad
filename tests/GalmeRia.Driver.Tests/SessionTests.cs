/*
 * Runs whole TDCS and TACS sessions on the StandInHost host, with cue files in a temporary folder,
 * a recording player, and a TCP listener of its own standing in for the StopUrl server. Tests
 * start a session either through ITdcs/ITacs or through the HTTP endpoints, answer the service's
 * DELETE to the StopUrl, and then check the DAC codes, gain words, electrode pins, played cues and
 * computed strength and resistance. ads1115.txt is written once up front so that reads succeed
 * during every session.
 */
using System;
using System.Collections.Concurrent;
using System.Device.Gpio;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using GalmeRia.Driver.Service.Txds;
using GalmeRia.Driver.Service.Txds.Model;
using GalmeRia.Driver.Service.Utilities;
using GalmeRia.Driver.Settings;
using GalmeRia.Driver.Settings.Spi;
using Microsoft.Extensions.DependencyInjection;
using NetCoreAudio.Interfaces;
using Xunit;

namespace GalmeRia.Driver.Tests
{
    /// <summary>
    /// Whole sessions through Tdcs and Tacs as Startup joins them, on the host that StandInHost builds,
    /// with a listener of the test's own at the StopUrl and a recording player for the cues.
    /// </summary>
    public class SessionTests : IDisposable
    {
        private readonly RecordingPlayer _player = new RecordingPlayer();
        /// <summary>
        /// Port 0 lets the system choose a free port, which StopUrl reads back.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string _cues = Directory.CreateTempSubdirectory().FullName;
        private ServiceHost _service;

        public SessionTests()
        {
            _listener.Start();
            // Scaled, these counts are about 1024.03, 2048.06, 512.02 and 4096 for channels 0 to
            // 3.
            File.WriteAllText("ads1115.txt", "8192 16384 4096 32767");
        }

        public void Dispose()
        {
            _listener.Stop();
            _service?.Dispose();
            Directory.Delete(_cues, true);
            File.Delete("ads1115.txt");
        }

        private string StopUrl => $"http://127.0.0.1:{((IPEndPoint)_listener.LocalEndpoint).Port}/sessions/7";

        /// <summary>
        /// Creates empty Start, Process and Stop cue files and points the MusicSettings at them.
        /// stepSleep sets StepIncrementSleep for both the Mcp4725 and the SPI device, and any extra
        /// settings come last.
        /// </summary>
        private ServiceHost Start(int stepSleep, params string[] settings)
        {
            var args = new[] { "Start", "Process", "Stop" }.Select(cue =>
            {
                File.WriteAllText(Path.Combine(_cues, cue), "");
                return $"--DeviceSettings:MusicSettings:{cue}={Path.Combine(_cues, cue)}";
            }).Concat(new[]
            {
                $"--DeviceSettings:Mcp4725Settings:StepIncrementSleep={stepSleep}",
                $"--DeviceSettings:SpiSettings:StepIncrementSleep={stepSleep}"
            }).Concat(settings);
            // The recording player is registered after the host's own registrations, so it
            // replaces aplay for the cues.
            return _service = new ServiceHost(services => services.AddSingleton<IPlayer>(_player), args.ToArray());
        }

        /// <summary>
        /// Answers the next request at the StopUrl and gives back its head.
        /// </summary>
        private async Task<string> StopRequest()
        {
            // The 30 s timeout makes a missing stop request fail the test instead of hanging it.
            using var client = await _listener.AcceptTcpClientAsync().WaitAsync(TimeSpan.FromSeconds(30));
            var stream = client.GetStream();
            var buffer = new byte[4096];
            var head = "";
            int read;
            // Reads only until the blank line that ends the head; any body is ignored.
            while (!head.Contains("\r\n\r\n") && (read = await stream.ReadAsync(buffer)) > 0)
            {
                head += Encoding.ASCII.GetString(buffer, 0, read);
            }
            // A 200 reply with an empty body and a closed connection lets the service's request
            // finish.
            await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
            return head;
        }

        private void AssertStopRequest(string head, int session = 7)
        {
            // Requires the DELETE to target the session's path and to carry a DeviceId header of
            // device-1.
            Assert.StartsWith($"DELETE /sessions/{session} ", head);
            Assert.Contains("DeviceId: device-1\r\n", head);
        }

        private async Task<(double Strength, double Resistance)> CalculateResult()
        {
            var json = JsonDocument.Parse(await _service.Client.GetStringAsync("/api/Device/Ads1115_CalculateResult")).RootElement;
            return (json.GetProperty("strength").GetDouble(), json.GetProperty("resistance").GetDouble());
        }

        [Fact]
        public async Task TdcsSessionRampsUpHoldsRampsDownAndCallsTheStopUrl()
        {
            // TimeMinute 0 is accepted through ITdcs here, while the controller refuses it (see
            // SessionRequestsOutOfRangeAnswer400). Electrodes "1,3" are expected to raise pins 5
            // and 26 but not pin 6.
            Start(10).Get<ITdcs>().Write(new TdcsOperationModel { Voltage = 1, ElectrodNumber = "1,3", TimeMinute = 0, StartType = TransmissionType.Linear, StopType = TransmissionType.Linear, StopUrl = StopUrl });

            AssertStopRequest(await StopRequest());
            // Each block "40hhhh" is decoded to its code with >> 4 & 0xFFF, so "4007F0" gives 0x7F
            // (127).
            var codes = _service.Log.I2cWrites.Select(p => Convert.ToInt32(p, 16) >> 4 & 0xFFF).ToList();
            // The first 15 codes ramp up from 0 to 51 in steps of 1 to 4; 1 V gives 51, at the
            // same rate as 2.5 V giving 127.
            var up = codes.Take(15).ToList();
            Assert.Equal(30, codes.Count);
            Assert.Equal(0, up.First());
            Assert.Equal(51, up.Last());
            Assert.All(up.Zip(up.Skip(1)), p => Assert.InRange(p.Second - p.First, 1, 4));
            // The 15 codes that ramp down are the ramp up in reverse.
            Assert.Equal(Enumerable.Reverse(up), codes.Skip(15));

            var pins = _service.Log.PinWrites;
            Assert.Contains((24, PinValue.High), pins);
            Assert.Contains((5, PinValue.High), pins);
            Assert.Contains((26, PinValue.High), pins);
            Assert.DoesNotContain((6, PinValue.High), pins);
            var gpio = _service.Get<GpioController>();
            // Both electrode pins are low again after the session.
            Assert.Equal(new[] { PinValue.Low, PinValue.Low }, new[] { gpio.Read(5), gpio.Read(26) });
            Assert.Equal(TransmissionStep.Disposed, _service.Get<ITaskSchedular>().OperationModel.TransmissionStep);
            // The cues play in order: Start, then Process, then Stop.
            Assert.Equal(new[] { "Start", "Process", "Stop" }, _player.Played);
            // Strength equals channel 1's scaled value, about 2048.06.
            Assert.Equal((4096 * 16384 / 32767.0, 0.5), await CalculateResult());
        }

        [Fact]
        public async Task TacsSessionRampsTheGainWithShapeAndFrequencyWords()
        {
            Start(10).Get<ITacs>().Write(new TacsOperationModel { Gain = 2, Shape = Shape.Triangle, Frequency = 500, ElectrodNumber = "2", TimeMinute = 0, StartType = TransmissionType.Linear, StopType = TransmissionType.Linear, StopUrl = StopUrl });

            AssertStopRequest(await StopRequest());
            var writes = _service.Log.Words(24).Chunk(4).ToList();
            // The gain words on pin 26 are 0x1100 plus the gain, which ramps 0, 1, 2 and back down
            // to 0.
            Assert.Equal(new long[] { 0, 1, 2, 2, 1, 0 }, _service.Log.Words(26).Select(p => p - 0x1100));
            Assert.Equal(6, writes.Count);
            // Each of the six gain steps is followed by the same four Triangle 500 words on pin
            // 24.
            Assert.All(writes, p => Assert.Equal(new long[] { 0x2000, 0x4000 | 5368, 0x4000, 0x2002 }, p));

            Assert.Contains((6, PinValue.High), _service.Log.PinWrites);
            var gpio = _service.Get<GpioController>();
            // Electrode 2's pin 6 falls back to low, while pin 17 stays high for Triangle.
            Assert.Equal(new[] { PinValue.Low, PinValue.High }, new[] { gpio.Read(6), gpio.Read(17) });
            // Here strength equals channel 3's scaled value, 4096.
            Assert.Equal((4096.0, 4096 / 32767.0), await CalculateResult());
        }

        [Fact]
        public async Task TacsWriteScalesTheGainByTheShapesMultiplier()
        {
            var service = Start(10, "--DeviceSettings:CalculateSettings:Tacs:Triangle:StrengthRequestMultiplier=1.5");
            Assert.Equal(HttpStatusCode.OK, (await service.Client.PostAsync($"/api/Device/TACS_Write?Gain=2&Shape=Triangle&Frequency=500&StopUrl={StopUrl}", null)).StatusCode);

            // A gain of 2 times the Triangle multiplier of 1.5 is stored as 3.
            Assert.Equal(3, ((ITacsOperationModel)service.Get<ITaskSchedular>().OperationModel).Gain);
            // StopRequest starts before the stop call, so the service's request to the StopUrl
            // gets its answer even if TXCS_Stop waits for it.
            var stopRequest = StopRequest();
            await service.Client.DeleteAsync("/api/Device/TXCS_Stop");
            AssertStopRequest(await stopRequest);
        }

        [Fact]
        public async Task TxcsStopEndsARampEarly()
        {
            // A 100 ms step sleep slows the ramp to 4 V, so the stop one second in lands while it
            // is still rising.
            var service = Start(100);
            Assert.Equal(HttpStatusCode.OK, (await service.Client.PostAsync($"/api/Device/TDCS_Write?Voltage=4&ElectrodNumber=1,3&TimeMinute=1&StopUrl={StopUrl}", null)).StatusCode);
            await Task.Delay(1000);
            var stopRequest = StopRequest();

            Assert.Equal(HttpStatusCode.OK, (await service.Client.DeleteAsync("/api/Device/TXCS_Stop")).StatusCode);

            AssertStopRequest(await stopRequest);
            var written = service.Log.I2cWrites.Count;
            // Some steps were written, but not a full ramp up and down.
            Assert.InRange(written, 2, 40);
            var gpio = service.Get<GpioController>();
            Assert.Equal(new[] { PinValue.Low, PinValue.Low }, new[] { gpio.Read(5), gpio.Read(26) });
            Assert.Equal("Stop", _player.Played.Last());
            await Task.Delay(500);
            // No blocks arrive 500 ms after the stop, so the ramp really ended.
            Assert.Equal(written, service.Log.I2cWrites.Count);
        }

        [Fact]
        public async Task WriteDuringASessionEndsItThenRunsTheNewOne()
        {
            var tdcs = Start(10).Get<ITdcs>();
            tdcs.Write(new TdcsOperationModel { Voltage = 1, ElectrodNumber = "1", TimeMinute = 1, StartType = TransmissionType.Linear, StopType = TransmissionType.Linear, StopUrl = StopUrl });
            await Task.Delay(500);
            var firstStop = StopRequest();

            // The second session goes to /sessions/8, so the two stop requests can be told apart.
            await Task.Run(() => tdcs.Write(new TdcsOperationModel { Voltage = 2, ElectrodNumber = "2", TimeMinute = 1, StartType = TransmissionType.Linear, StopType = TransmissionType.Linear, StopUrl = StopUrl.Replace("/sessions/7", "/sessions/8") }));

            // The new Write ends the first session, which sends its own stop request.
            AssertStopRequest(await firstStop);
            await Task.Delay(1000);
            Assert.Equal(TransmissionStep.Running, _service.Get<ITaskSchedular>().OperationModel.TransmissionStep);
            var gpio = _service.Get<GpioController>();
            // Electrode 1's pin 5 is low and electrode 2's pin 6 is high, so the new session owns
            // the outputs.
            Assert.Equal(new[] { PinValue.Low, PinValue.High }, new[] { gpio.Read(5), gpio.Read(6) });
            var secondStop = StopRequest();
            await _service.Client.DeleteAsync("/api/Device/TXCS_Stop");
            AssertStopRequest(await secondStop, 8);
        }

        [Fact]
        public async Task SessionRequestsOutOfRangeAnswer400()
        {
            var client = Start(10).Client;
            // Refused requests: voltage 4.4, TimeMinute 0 or 61, and gain 4.2 with Sinus.
            foreach (var uri in new[] { "TDCS_Write?Voltage=4.4", "TDCS_Write?Voltage=1&TimeMinute=0", "TACS_Write?Gain=1&TimeMinute=61", "TACS_Write?Gain=4.2&Shape=Sinus" })
            {
                Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync("/api/Device/" + uri, null)).StatusCode);
            }
            // None of the refused requests reached the DAC.
            Assert.Empty(_service.Log.I2cWrites);
        }

        /// <summary>
        /// Records each cue's file name without playing anything. It never raises PlaybackFinished,
        /// and Playing is always false.
        /// </summary>
        private sealed class RecordingPlayer : IPlayer
        {
            public ConcurrentQueue<string> Played { get; } = new ConcurrentQueue<string>();

            public event EventHandler PlaybackFinished
            {
                add { }
                remove { }
            }

            public bool Playing => false;

            public Task Play(string fileName)
            {
                Played.Enqueue(Path.GetFileName(fileName));
                return Task.CompletedTask;
            }

            public Task Stop() => Task.CompletedTask;
        }
    }
}
