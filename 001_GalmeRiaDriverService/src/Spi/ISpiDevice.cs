/*
 * Waveform output device: one chip sets gain and another sets shape and frequency. Write does
 * both, gain first. Each call reports failure through its return value and the message.
 */
using GalmeRia.Driver.Settings.Spi;

namespace GalmeRia.Driver.Service.Spi
{
    public interface ISpiDevice:IOperationDevice
    {
        /// <summary>
        /// Value 0-255
        /// </summary>
        bool WriteGain(byte gain, out string errorMessage);

        bool WriteShapeAndFrequency(Shape shape, int frequency,bool setTacsShapeSettings, out string errorMessage);

        /// <summary>
        /// Value 0-255
        /// </summary>
        bool Write(byte gain, Shape shape, int frequency, bool setTacsShapeSettings, out string errorMessage);
    }
}
