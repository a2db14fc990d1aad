using System;
using System.Device.Gpio;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using GalmeRia.Driver.Service.Ads1115;
using Xunit;

namespace GalmeRia.Driver.Tests
{
    /// <summary>
    /// The DeviceController's jobs over HTTP, against the host that StandInHost builds.
    /// </summary>
    public class DeviceControllerTests : IDisposable
    {
        private readonly ServiceHost _service = new ServiceHost();

        public void Dispose()
        {
            _service.Dispose();
            File.Delete("ads1115.txt");
        }

        /// <summary>
        /// Uses the host's client, so each request carries the valid ApiKey header.
        /// </summary>
        private Task<HttpResponseMessage> Send(HttpMethod method, string uri) =>
            _service.Client.SendAsync(new HttpRequestMessage(method, uri));

        /// <summary>
        /// Asserts 200 before parsing, so an error response fails here and not as a JSON parse
        /// error.
        /// </summary>
        private async Task<JsonElement> GetJson(string uri)
        {
            var response = await Send(HttpMethod.Get, uri);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        [Fact]
        public async Task HealthAndSwaggerAnswer()
        {
            Assert.Equal("Healthy", await (await Send(HttpMethod.Get, "/health")).Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Get, "/swagger/index.html")).StatusCode);
            // The v2 document must list one path under /api/Device for each action name in the
            // loop below.
            var paths = (await GetJson("/swagger/v2/swagger.json")).GetProperty("paths");
            foreach (var action in new[] { "Ad9833_Write", "Mcp41010_Write", "Mcp4725_Write", "Ads1115_Result", "Ads1115_CalculateResult", "Ads1115_Start", "Ads1115_Stop", "TACS_Write", "TDCS_Write", "TXCS_Stop" })
            {
                Assert.True(paths.TryGetProperty("/api/Device/" + action, out _), action);
            }
        }

        [Fact]
        public async Task DeviceEndpointsRefuseACallerWithoutTheKey()
        {
            // A client with the same base address but without the ApiKey header.
            using var client = new HttpClient { BaseAddress = _service.Client.BaseAddress };
            Assert.Equal(HttpStatusCode.Unauthorized, (await client.PostAsync("/api/Device/Mcp4725_Write?Voltage=2.5", null)).StatusCode);
            client.DefaultRequestHeaders.Add("ApiKey", "other-key");
            // A wrong key is refused just like a missing one.
            Assert.Equal(HttpStatusCode.Unauthorized, (await client.DeleteAsync("/api/Device/TXCS_Stop")).StatusCode);
            // Health answers even with the wrong key, so only the device endpoints check it.
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/health")).StatusCode);
            // No I2C block was written, so the refused Mcp4725 call never reached the device.
            Assert.Empty(_service.Log.I2cWrites);
        }

        [Fact]
        public async Task Ad9833WriteSendsShapeAndFrequencyWordsAndSetsTheShapePin()
        {
            Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Post, "/api/Device/Ad9833_Write?Shape=Triangle&Frequency=500")).StatusCode);

            // The four words go out on enable pin 24, and the frequency word grows with the
            // frequency: 500 gives 5368 here, while 1000 gives 10737 in DeviceFramingTests.
            Assert.Equal(new long[] { 0x2000, 0x4000 | 5368, 0x4000, 0x2002 }, _service.Log.Words(24));
            // Triangle leaves pin 17 high.
            Assert.Equal(PinValue.High, _service.Get<GpioController>().Read(17));
            // 1001 is out of range and must be refused with 400.
            Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Post, "/api/Device/Ad9833_Write?Shape=Triangle&Frequency=1001")).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Post, "/api/Device/Ad9833_Write?Shape=Circle&Frequency=500")).StatusCode);
        }

        [Fact]
        public async Task Mcp41010WriteSendsTheGainWord()
        {
            Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Post, "/api/Device/Mcp41010_Write?Gain=100")).StatusCode);

            // 0x1164 is 0x1100 with the gain 100 (0x64) in its low byte.
            Assert.Equal(new long[] { 0x1164 }, _service.Log.Words(26));
            // 256 does not fit the byte gain, so the request is refused.
            Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Post, "/api/Device/Mcp41010_Write?Gain=256")).StatusCode);
        }

        [Fact]
        public async Task Mcp4725WriteSendsTheDacBytesOverI2c()
        {
            Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Post, "/api/Device/Mcp4725_Write?Voltage=2.5")).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Post, "/api/Device/Mcp4725_Write?Voltage=5.1")).StatusCode);

            // Only one block appears because 5.1 was refused. Decoded as in SessionTests, "4007F0"
            // holds DAC code 0x7F (127) for 2.5 V.
            Assert.Equal(new[] { "4007F0" }, _service.Log.I2cWrites);
        }

        [Fact]
        public async Task Ads1115ResultReadsTheChannelsOrTellsTheError()
        {
            // No ads1115.txt exists yet, so the last read failed and its message names the file.
            var failed = await GetJson("/api/Device/Ads1115_Result");
            Assert.False(failed.GetProperty("lastStatus").GetBoolean());
            Assert.Contains("ads1115.txt", failed.GetProperty("lastErrorMessage").GetString());

            File.WriteAllText("ads1115.txt", "32767 16384 0 -32767");
            // Gives the reading time to pick up the file that was just written.
            await Task.Delay(500);
            var result = await GetJson("/api/Device/Ads1115_Result");
            Assert.True(result.GetProperty("lastStatus").GetBoolean());
            // 32767 maps to 4096 and -32767 to -4096, while 16384 gives about 2048.06.
            Assert.Equal(new[] { 4096, 16384 * 4096 / 32767.0, 0, -4096 }, new[] { "channel0", "channel1", "channel2", "channel3" }.Select(p => result.GetProperty(p).GetDouble()));
        }

        [Fact]
        public async Task Ads1115StartAndStopTheReading()
        {
            File.WriteAllText("ads1115.txt", "1 2 3 4");
            var device = _service.Get<IAds1115Device>();
            Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Post, "/api/Device/Ads1115_Start")).StatusCode);
            await Task.Delay(500);
            // Reads succeed within 500 ms of Ads1115_Start.
            Assert.True(device.IsValidRead());

            Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Delete, "/api/Device/Ads1115_Stop")).StatusCode);
            var last = device.Result.LastReadTime;
            await Task.Delay(300);
            // LastReadTime stays frozen for 300 ms after Ads1115_Stop, so the reading has really
            // ended.
            Assert.Equal(last, device.Result.LastReadTime);
        }

        [Fact]
        public async Task Ads1115CalculateResultIsZeroBeforeAnySession()
        {
            File.WriteAllText("ads1115.txt", "100 200 300 400");
            var result = await GetJson("/api/Device/Ads1115_CalculateResult");

            Assert.True(result.GetProperty("lastStatus").GetBoolean());
            // Reads succeed, but strength and resistance stay 0 while no session has run.
            Assert.Equal(0, result.GetProperty("strength").GetDouble());
            Assert.Equal(0, result.GetProperty("resistance").GetDouble());
        }
    }
}
