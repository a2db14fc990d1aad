/*
 * Runs an operation through two timer callbacks with a period, exposing its run state and active
 * model. Ads1115Device copies IsStart into each result's ProcessStatus.
 */
using GalmeRia.Driver.Service.Txds.Model;
using System.Threading;

namespace GalmeRia.Driver.Service.Utilities
{
    public interface ITaskSchedular
    {
        bool IsRunning { get; }

        bool IsStart { get; }

        bool IsCancellationRequested { get; }

        ITxcsOperationModelBase OperationModel { get; }

        void Start(TimerCallback runCallback, TimerCallback stopCallback,int period, ITxcsOperationModelBase operationModel);

        void Stop();

        void TokenSourceCancel();
    }
}
