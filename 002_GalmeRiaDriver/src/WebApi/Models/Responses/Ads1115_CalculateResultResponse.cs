/*
 * Result of Ads1115_CalculateResult: strength and resistance computed from ADC channels, plus
 * copied status fields; both timestamps read DateTime.MinValue until set.
 */
namespace GalmeRia.Driver.WebApi.Models.Responses
{
    public  class Ads1115_CalculateResultResponse
    {
        public double Strength { get;  set; }
        public double Resistance { get;  set; }
        public bool LastStatus { get; internal set; }
        public System.DateTime LastReadTime { get; internal set; } = System.DateTime.MinValue;
        public System.DateTime LastErrorTime { get; internal set; } = System.DateTime.MinValue;

        public bool ProcessStatus { get; set; } = true;
    }
}
