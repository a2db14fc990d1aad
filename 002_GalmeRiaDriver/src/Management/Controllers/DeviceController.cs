/*
 * Exposes HTTP actions that drive the hardware behind the injected services: SPI writes that set
 * shape, frequency and gain together, a voltage write to the MCP4725 service, ADS1115 reads, and
 * starting or stopping timed TACS and TDCS sessions. Each SPI write must send all three of gain,
 * shape and frequency. Static fields therefore keep the last accepted values, shared by every
 * request, so that one action can change one setting and resend the others. The calculated read
 * scales raw channel values by settings chosen from whichever operation model the scheduler
 * currently holds.
 */
using GalmeRia.Driver.Service.Ads1115;
using GalmeRia.Driver.Service.Mcp4725;
using GalmeRia.Driver.Service.Spi;
using GalmeRia.Driver.Service.Txds;
using GalmeRia.Driver.Service.Txds.Model;
using GalmeRia.Driver.Service.Utilities;
using GalmeRia.Driver.Settings;
using GalmeRia.Driver.Settings.Spi;
using GalmeRia.Driver.WebApi.Models.Requests;
using GalmeRia.Driver.WebApi.Models.Responses;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Converters;
using System.Net;
using System.Threading;

namespace GalmeRia.Driver.Management.Controllers
{
    [ApiController]
    [Route("api/[controller]/[action]")]
    public class DeviceController : ControllerBase
    {
        private readonly ILogger<DeviceController> _logger;
        private readonly ISpiDevice spiDevice;
        private readonly IAds1115Device ads1115Device;
        private readonly IMcp4725Device mcp4725Device;
        private readonly ITdcs tdcsDevice;
        private readonly ITacs tacsDevice;
        private readonly ITaskSchedular taskSchedular;
        private readonly IOptions<DeviceSettings> deviceSettings;
        /// <summary>
        /// Static, so the values outlive each per-request controller instance and are shared by all
        /// callers. They start at gain 100, sine shape and frequency 1000 until a successful write
        /// replaces them.
        /// </summary>
        private static byte LastGain = 100;
        private static Shape LastShape = Shape.Sinus;
        private static int LastFrequency = 1000;

        public DeviceController(ILogger<DeviceController> logger,
            ISpiDevice spiDevice,
            IAds1115Device ads1115Device,
            IMcp4725Device mcp4725Device,
            ITdcs tdcsDevice,
            ITacs tacsDevice,
            ITaskSchedular taskSchedular,
            IOptions<DeviceSettings> deviceSettings)
        {
            _logger = logger;
            this.spiDevice = spiDevice;
            this.ads1115Device = ads1115Device;
            this.mcp4725Device = mcp4725Device;
            this.tdcsDevice = tdcsDevice;
            this.tacsDevice = tacsDevice;
            this.taskSchedular = taskSchedular;
            this.deviceSettings = deviceSettings;
        }

        [HttpPost(Name = "Ad9833_Write")]
        [ProducesResponseType((int)(HttpStatusCode.OK))]
        [ProducesResponseType((int)(HttpStatusCode.BadRequest))]
        public IActionResult Ad9833_Write([FromQuery] Ad9833WriteRequest request)
        {
            // Sends the stored gain with the new shape and frequency. Example: a first call with
            // Frequency 500 sends gain 100, and only on success do LastFrequency and LastShape
            // become 500 and the requested shape. A failed write leaves the stored values
            // unchanged and returns the error text in the 400 body.
            if (spiDevice.Write(LastGain, request.Shape, request.Frequency, true, out var error))
            {
                LastFrequency = request.Frequency;
                LastShape = request.Shape;
                return Ok();
            }
            return BadRequest(error);
        }
        
        [HttpPost(Name = "Mcp41010_Write")]
        [ProducesResponseType((int)(HttpStatusCode.OK))]
        [ProducesResponseType((int)(HttpStatusCode.BadRequest))]
        public IActionResult Mcp41010_Write([FromQuery] Mcp41010WriteRequest request)
        {
            // Mirrors Ad9833_Write: it sends the new gain with the stored shape and frequency, and
            // updates LastGain only after the device accepts the write.
            if (spiDevice.Write(request.Gain, LastShape, LastFrequency, true, out var error))
            {
                LastGain = request.Gain;
                return Ok();
            }
            return BadRequest(error);
        }
       
        [HttpPost(Name = "Mcp4725_Write")]
        [ProducesResponseType((int)(HttpStatusCode.OK))]
        [ProducesResponseType((int)(HttpStatusCode.BadRequest))]
        public IActionResult Mcp4725_Write([FromQuery] Mcp4725WriteRequest request)
        {
            if (mcp4725Device.Write(request.Voltage, out var error))
            {
                return Ok();
            }
            return BadRequest(error);
        }

        [HttpGet(Name = "Ads1115_Result")]
        [ProducesResponseType((int)(HttpStatusCode.OK))]
        public ActionResult<Ads1115DeviceResult> Ads1115_Result()
        {
            // When no valid reading is available, this starts the ADC service and blocks the
            // request for one second, then returns whatever Result holds. Otherwise the current
            // result is returned at once.
            if (!ads1115Device.IsValidRead())
            {
                ads1115Device.Start();
                Thread.Sleep(1000);
            }
            return Ok(ads1115Device.Result);
}
        [HttpGet(Name = "Ads1115_CalculateResult")]
        [ProducesResponseType((int)(HttpStatusCode.OK))]
        public ActionResult<Ads1115_CalculateResultResponse> Ads1115_CalculateResult()
        {
            // Same start-and-wait step as Ads1115_Result.
            if (!ads1115Device.IsValidRead())
            {
                ads1115Device.Start();
                Thread.Sleep(1000);
            }
            var r = ads1115Device.Result;
            // Status and timestamps are copied as they are. Strength and Resistance stay 0 unless
            // a TDCS or TACS model is active below.
            var response = new Ads1115_CalculateResultResponse()
            {
                LastErrorTime = r.LastErrorTime,
                LastReadTime = r.LastReadTime,
                LastStatus = r.LastStatus,
                ProcessStatus = r.ProcessStatus
            };
            // The scheduler's current model picks the formula. TDCS uses channels 0 and 1 with a
            // single settings entry; TACS uses channels 2 and 3 with the entry for the active
            // shape.
            var tdcsOperationModel = taskSchedular.OperationModel as ITdcsOperationModel;
            if (tdcsOperationModel != null)
            {
                response.Strength = deviceSettings.Value.CalculateSettings.Tdcs.Strength * r.Channel1;
                // Resistance scales the ratio of the two channels. Example: Channel0 4 and
                // Channel1 2 give the Resistance setting times 2. A zero divisor yields 0 instead
                // of dividing.
                response.Resistance = r.Channel1 == 0 ? 0 : deviceSettings.Value.CalculateSettings.Tdcs.Resistance * (r.Channel0 / r.Channel1);
            }
            else
            {
                var tacsOperationModel = taskSchedular.OperationModel as ITacsOperationModel;
                if (tacsOperationModel != null)
                {
                    // The Tacs settings lookup is keyed by the running model's shape, so each
                    // waveform has its own strength and resistance factors.
                    response.Strength = deviceSettings.Value.CalculateSettings.Tacs[tacsOperationModel.Shape].Strength * r.Channel3;
                    response.Resistance = r.Channel3 == 0 ? 0 : deviceSettings.Value.CalculateSettings.Tacs[tacsOperationModel.Shape].Resistance * (r.Channel2 / r.Channel3);
                }
            }
            return Ok(response);
        }
        [HttpPost(Name = "Ads1115_Start")]
        [ProducesResponseType((int)(HttpStatusCode.OK))]
        public IActionResult Ads1115_Start()
        {
            ads1115Device.Start();
            return Ok();
        }
        [HttpDelete(Name = "Ads1115_Stop")]
        [ProducesResponseType((int)(HttpStatusCode.OK))]
        public IActionResult Ads1115_Stop()
        {
            ads1115Device.Stop();
            return Ok();
        }
        /// <summary>
        /// Potansiyel uygulama metodu
        /// </summary>
        [HttpPost(Name = "TACS_Write")]
        public IActionResult TACS_Write([FromQuery] TacsWriteRequest request)
        {
            var operationModel = new TacsOperationModel()
            {
                Shape = request.Shape,
                Frequency = request.Frequency,
                Gain = (byte)System.Math.Min(255.000, (int)(deviceSettings.Value.CalculateSettings.Tacs[request.Shape].StrengthRequestMultiplier * request.Gain)),
                ElectrodNumber = request.ElectrodNumber,
                TimeMinute = request.TimeMinute,
                StartType = request.StartType,
                StopType = request.StopType,
                ExponantialPower = request.ExponantialPower,
                StopUrl = request.StopUrl,
            };
            // The action answers 200 whenever Write returns without throwing.
            tacsDevice.Write(operationModel);
            return Ok();
        }
        /// <summary>
        /// Potansiyel uygulama metodu
        /// </summary>
        [HttpPost(Name = "TDCS_Write")]
        public IActionResult TDCS_Write([FromQuery] TdcsWriteRequest request)
        {
            var operationModel = new TdcsOperationModel()
            {
                Voltage = deviceSettings.Value.CalculateSettings.Tdcs.StrengthRequestMultiplier * request.Voltage,
                ElectrodNumber = request.ElectrodNumber,
                TimeMinute = request.TimeMinute,
                StartType = request.StartType,
                StopType = request.StopType,
                ExponantialPower = request.ExponantialPower,
                StopUrl = request.StopUrl,
            };
            tdcsDevice.Write(operationModel);
            return Ok();
        }

        [HttpDelete(Name = "TXCS_Stop")]
        public IActionResult TXCS_Stop()
        {
            // Stops through the shared scheduler rather than through either device service.
            taskSchedular.Stop();
            return Ok();
        }
    }
}
