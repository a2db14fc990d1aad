/*
 * Voltage for Mcp4725_Write, validated to 0 to 5.
 */
using System.ComponentModel.DataAnnotations;

namespace GalmeRia.Driver.WebApi.Models.Requests
{
    public class Mcp4725WriteRequest
    {
        [Range(0.0, 5.0)]
        public double Voltage { get; set; }
    }
}
