using GalmeRia.Driver.Settings.Client.Imp;

namespace GalmeRia.Driver.Settings.Client.Imp
{
    /// <summary>
    /// Identity of this device; null unless configured.
    /// </summary>
    public class ClientSettings : IClientSettings
    {
        public string DeviceId { get; set; }
    }
}
