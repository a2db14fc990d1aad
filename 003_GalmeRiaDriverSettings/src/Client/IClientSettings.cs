/*
 * Declares the two client strings, a device identifier and an API key.
 */
namespace GalmeRia.Driver.Settings.Client
{
    public interface IClientSettings
    {
        string DeviceId { get; set; }
        string ApiKey { get; set; }
    }
}
