/*
 * Holds the step sleep and step increment shared by the Mcp4725 and SPI settings interfaces.
 */
namespace GalmeRia.Driver.Settings
{
    public interface IOperationDeviceSettings
    {
        int StepIncrementSleep { get; set; }
        double StepIncrementValue { get; set; }
    }
}
