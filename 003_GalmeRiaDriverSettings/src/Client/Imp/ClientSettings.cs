using GalmeRia.Driver.Settings.Client.Imp;

namespace GalmeRia.Driver.Settings.Client.Imp
{
    /// <summary>
    /// Identity of this device; null unless configured.
    /// </summary>
    public class ClientSettings : IClientSettings
    {
        public string DeviceId { get; set; }
        /// <summary>
        /// Key that callers of the device endpoints send in the ApiKey header; while it is empty,
        /// every device endpoint refuses.
        /// </summary>
        public string ApiKey { get; set; }
    }
}
