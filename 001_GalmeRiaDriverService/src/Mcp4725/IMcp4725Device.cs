/*
 * Voltage output device. Write reports failure through its return value and the message.
 */
namespace GalmeRia.Driver.Service.Mcp4725
{
    public interface IMcp4725Device: IOperationDevice
    {
        bool Write(double voltage, out string errorMessage);
    }
}
