/*
 * Generic runner that takes an operation model with TStep steps and can stop it.
 */
using GalmeRia.Driver.Service.Txds.Model;

namespace GalmeRia.Driver.Service.Txds
{
    public interface ITxcs<TStep, TOperationModel>
        where TStep : struct
        where TOperationModel : ITxcsOperationModelBase<TStep>
    {
        void Write(TOperationModel newModel);

        void Stop();
    }
}
