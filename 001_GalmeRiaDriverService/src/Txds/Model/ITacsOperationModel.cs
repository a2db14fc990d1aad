/*
 * Operation model with byte steps, adding the waveform shape, frequency, gain and shape-pin choice
 * that ISpiDevice.Write takes.
 */
using GalmeRia.Driver.Settings.Spi;

namespace GalmeRia.Driver.Service.Txds.Model
{
    public interface ITacsOperationModel : ITxcsOperationModelBase<byte>
    {
        Shape Shape { get; set; }

        int Frequency { get; set; }

        /// <summary>
        /// Value 0-255
        /// </summary>
        byte Gain { get; set; }

        bool SetTacsShapeSettings { get; set; }
    }
}
