using GalmeRia.Driver.Service.Txds.Model;

namespace GalmeRia.Driver.Service.Txds
{
    /// <summary>
    /// Alternating current session: gain steps of type byte.
    /// </summary>
    public interface ITacs : ITxcs<byte, ITacsOperationModel>
    {
    }
}
