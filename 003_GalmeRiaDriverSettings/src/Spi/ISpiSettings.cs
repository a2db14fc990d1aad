/*
 * Declares four SPI pin numbers, for clock, data and two chip enables, on top of the shared step
 * settings.
 */
namespace GalmeRia.Driver.Settings.Spi
{
    public interface ISpiSettings : IOperationDeviceSettings
    {
        int SerialClockPin { get; set; }
        int Mcp41010EnablePin { get; set; }
        int Ad9833EnablePin { get; set; }
        int SerialDataPin { get; set; }
    }
}
