/*
 * Shared session parameters for TACS and TDCS requests. Defaults apply when a query omits a value:
 * electrode "1", one minute within 1 to 60, power 4, and linear start and stop types.
 */
using GalmeRia.Driver.Settings;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace GalmeRia.Driver.WebApi.Models.Requests
{
    public class BaseRequest
    {
        public string ElectrodNumber { get; set; } = "1";

        [Range(1, 60)]
        public int TimeMinute { get; set; } = 1;

        [Range(0.1, 100)]
        public double ExponantialPower { get; set; } = 4;

        public TransmissionType StartType { get; set; } = TransmissionType.Linear;

        public TransmissionType StopType { get; set; } = TransmissionType.Linear;

        public string StopUrl { get; set; }
    }
}
