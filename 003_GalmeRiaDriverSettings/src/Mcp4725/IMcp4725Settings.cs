/*
 * Declares the Mcp4725 bus, address and maximum values, on top of the inherited step settings.
 */
namespace GalmeRia.Driver.Settings.Mcp4725
{
    public interface IMcp4725Settings: IOperationDeviceSettings
    {
        double MaxValue { get; set; }
        double MaxVoltage { get; set; }
        int BusId { get; set; }
        int DeviceAddress { get; set; }
    }
}
