using GalmeRia.Driver.Service.Txds.Model;

namespace GalmeRia.Driver.Service.Txds
{
    /// <summary>
    /// Direct current session: voltage steps of type double.
    /// </summary>
    public interface ITdcs : ITxcs<double, ITdcsOperationModel>
    {
    }
}
