/*
 * Query parameters for Ad9833_Write: the shape, given by name, and a frequency that
 * [ApiController] validation keeps within 0 to 1000.
 */
using GalmeRia.Driver.Settings.Spi;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;

namespace GalmeRia.Driver.WebApi.Models.Requests
{
    public class Ad9833WriteRequest
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public Shape Shape { get; set; }

        [Range(0, 1000)]
        public int Frequency { get; set; }
    }
}
