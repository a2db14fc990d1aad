/*
 * TACS request: a gain of 0 to 4 before the controller scales it and caps it at 255, a shape given
 * by name, and a frequency of 0 to 1000.
 */
using GalmeRia.Driver.Settings.Spi;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace GalmeRia.Driver.WebApi.Models.Requests
{
    public class TacsWriteRequest: BaseRequest
    {
        [Range(0.0, 4.0)]
        public double Gain { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public Shape Shape { get; set; }

        [Range(0, 1000)]
        public int Frequency { get; set; }
    }
}
