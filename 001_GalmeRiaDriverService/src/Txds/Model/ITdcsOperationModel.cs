/*
 * Operation model with double steps and one output voltage.
 */
using GalmeRia.Driver.Settings.Spi;

namespace GalmeRia.Driver.Service.Txds.Model
{
    public interface ITdcsOperationModel : ITxcsOperationModelBase<double>
    {
        double Voltage { get; set; }
    }
}
