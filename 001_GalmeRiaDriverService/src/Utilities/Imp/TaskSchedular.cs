/*
 * Runs one periodic callback on a System.Threading.Timer and a matching stop callback at shutdown.
 * Start replaces any earlier schedule. Each tick runs the run callback under TimerSync unless the
 * previous tick is still busy or the token is cancelled. Stop cancels, waits for the busy tick to
 * end, then calls the stop callback once under the same lock and discards the timer.
 */
using GalmeRia.Driver.Service.Txds.Model;
using System.Threading;

namespace GalmeRia.Driver.Service.Utilities.Imp
{
    public class TaskSchedular : ITaskSchedular
    {
        private Timer Timer;
        private CancellationTokenSource TokenSource;
        private TimerCallback RunCallback;
        private TimerCallback StopCallback;

        private object TimerSync = new object();
        private bool _isRunning;
        
        public ITxcsOperationModelBase OperationModel { get; private set; }
        public bool IsRunning { get => _isRunning; }
        public bool IsStart { get => Timer != null; }
        public bool IsCancellationRequested { get => TokenSource?.IsCancellationRequested ?? false; }

        public void Start(TimerCallback runCallback, TimerCallback stopCallback, int period, ITxcsOperationModelBase operationModel)
        {
            Stop();

            lock (TimerSync)
            {
                OperationModel = operationModel;

                RunCallback = runCallback;
                StopCallback = stopCallback;

                TokenSource = new CancellationTokenSource();
                Timer?.Dispose();
                // The due time equals the period, so the first tick comes one period after Start.
                Timer = new Timer(Run, null, period, period);
            }
        }
        public void TokenSourceCancel()
        {
            TokenSource?.Cancel();
        }
        public void Stop()
        {
            if (Timer != null)
            {
                TokenSourceCancel();
                // Polls every 200 ms until the in-flight run callback returns, because that
                // callback holds TimerSync, which the block below needs.
                while (_isRunning)
                {
                    Thread.Sleep(200);
                }

                lock (TimerSync)
                {
                    Thread.Sleep(1000);
                    StopCallback?.Invoke(null);

                    TokenSource = null;
                    RunCallback = null;
                    StopCallback = null;

                    Timer?.Dispose();
                    Timer = null;
                }
            }
        }

        private void Run(object state)
        {
            // Timer ticks can arrive on several pool threads at once. This guard makes an
            // overlapping tick return instead of queuing on the lock.
            if (_isRunning || IsCancellationRequested)
            {
                return;
            }

            _isRunning = true;
            try
            {
                lock (TimerSync)
                {
                    RunCallback?.Invoke(state);
                }
            }
            finally
            {
                _isRunning = false;
            }
        }
    }
}
