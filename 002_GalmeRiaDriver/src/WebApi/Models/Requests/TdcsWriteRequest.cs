/*
 * TDCS request, adding a voltage of 0 to 4 before scaling.
 */
using System.ComponentModel.DataAnnotations;

namespace GalmeRia.Driver.WebApi.Models.Requests
{
    public class TdcsWriteRequest: BaseRequest
    {
        [Range(0.0, 4.0)]
        public double Voltage { get; set; }
    }
}
