/*
 * Supplies Mcp4725 defaults: maximum 255, maximum voltage 5, bus 1, address 0x60, and steps of
 * 0.075 with a sleep of 100.
 */
namespace GalmeRia.Driver.Settings.Mcp4725.Imp
{
    public class Mcp4725Settings : IMcp4725Settings
    {
        public double MaxValue { get; set; } = 255;
        public double MaxVoltage { get; set; } = 5;
        public int BusId { get; set; } = 1;
        public int DeviceAddress { get; set; } = 0x60;
        public int StepIncrementSleep { get; set; } = 100;
        public double StepIncrementValue { get; set; } = 0.075;
    }
}
