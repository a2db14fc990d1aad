/*
 * Gathers the settings sections into one root object, typed by the concrete classes rather than by
 * their interfaces. No property has an initializer, so each section stays null unless the caller
 * or a deserializer fills it. A section's own defaults apply only once an instance of that section
 * is created.
 */
using GalmeRia.Driver.Settings.Ads1115.Imp;
using GalmeRia.Driver.Settings.Client;
using GalmeRia.Driver.Settings.Client.Imp;
using GalmeRia.Driver.Settings.Mcp4725.Imp;
using GalmeRia.Driver.Settings.Music.Imp;
using GalmeRia.Driver.Settings.RasPi.Imp;
using GalmeRia.Driver.Settings.Spi.Imp;

namespace GalmeRia.Driver.Settings
{
    public class DeviceSettings
    {
        /// <summary>
        /// Blok iletişim
        /// </summary>
        public SpiSettings SpiSettings { get; set; }
        public Ads1115Settings Ads1115Settings { get; set; }
        /// <summary>
        /// Voltaj
        /// </summary>
        public Mcp4725Settings Mcp4725Settings { get; set; }
        /// <summary>
        /// gpio pinler
        /// </summary>
        public RasPiSettings RasPiSettings { get; set; }
        /// <summary>
        /// müzik yolları
        /// </summary>
        public MusicSettings MusicSettings { get; set; }
        public ClientSettings ClientSettings { get; set; }
        public CalculateSettings CalculateSettings { get; set; }
    }
}
