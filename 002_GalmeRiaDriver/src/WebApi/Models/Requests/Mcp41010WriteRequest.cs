/*
 * Gain for Mcp41010_Write, one byte from 0 to 255.
 */
using System.ComponentModel.DataAnnotations;

namespace GalmeRia.Driver.WebApi.Models.Requests
{
    public class Mcp41010WriteRequest
    {
        [Range(0, 255)]
        public byte Gain { get; set; }
    }
}
