// Replacement for the NetCoreAudio package (no registry serves it): plays a sound file with Debian's aplay.
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace NetCoreAudio.Interfaces
{
    public interface IPlayer
    {
        event EventHandler PlaybackFinished;

        bool Playing { get; }

        Task Play(string fileName);

        Task Stop();
    }
}

namespace NetCoreAudio
{
    public class Player : Interfaces.IPlayer
    {
        private Process _process;

        public event EventHandler PlaybackFinished;

        public bool Playing => _process?.HasExited == false;

        /// <summary>
        /// Starts aplay on the file and returns once it has started.
        /// </summary>
        public Task Play(string fileName)
        {
            var process = new Process
            {
                StartInfo = new ProcessStartInfo("aplay", new[] { "-q", fileName }),
                EnableRaisingEvents = true
            };
            process.Exited += (sender, e) =>
            {
                if (_process == process)
                {
                    _process = null;
                    PlaybackFinished?.Invoke(this, EventArgs.Empty);
                }
            };
            _process = process;
            try
            {
                process.Start();
            }
            catch
            {
                _process = null;
                throw;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Ends the playback without raising PlaybackFinished.
        /// </summary>
        public Task Stop()
        {
            var process = _process;
            _process = null;
            if (process != null && !process.HasExited)
            {
                process.Kill();
                process.WaitForExit();
            }
            return Task.CompletedTask;
        }
    }
}
