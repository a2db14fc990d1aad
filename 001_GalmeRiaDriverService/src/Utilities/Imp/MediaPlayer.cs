/*
 * Plays the configured start, process and stop sounds through an IPlayer, looping only the process
 * sound. RunMusic is the single path: it drops any loop handler, stops current playback, resolves
 * the file and plays it. It subscribes PlaybackFinished only when restart is set, so the handler
 * replays the same file.
 */
using GalmeRia.Driver.Settings;
using Microsoft.Extensions.Options;
using NetCoreAudio.Interfaces;
using System;
using System.IO;

namespace GalmeRia.Driver.Service.Utilities.Imp
{
    public class MediaPlayer : IMediaPlayer
    {
        private readonly IPlayer _player;
        private readonly IOptions<DeviceSettings> _deviceSettings;

        private string currentFile;
        public MediaPlayer(IPlayer player, IOptions<DeviceSettings> deviceSettings)
        {
            _player = player;
            _deviceSettings = deviceSettings;
        }

        private void FirstStop()
        {
            if (_player.Playing)
            {
                _player.Stop().Wait();
            }
        }
        private void player_PlaybackFinished(object sender, EventArgs e)
        {
            RunMusic(currentFile, true);
        }
        public void RunMusic(string fileName, bool restart = false)
        {
            try
            {
                // Removing the handler first keeps at most one loop subscription and stops an
                // earlier loop from restarting after the stop below.
                _player.PlaybackFinished -= player_PlaybackFinished;
            }
            catch { }
            FirstStop();

            if (!string.IsNullOrEmpty(fileName))
            {
                if (File.Exists(fileName))
                {
                    currentFile = fileName;
                }
                else
                {
                    // A name not found as given is tried under the application base directory. If
                    // that also fails, the call returns with playback already stopped.
                    currentFile = Path.Combine(AppContext.BaseDirectory, fileName);
                    if (!File.Exists(currentFile))
                    {
                        return;
                    }
                }

                _player.Play(currentFile).Wait();
                if (restart)
                {
                    _player.PlaybackFinished += player_PlaybackFinished;
                }
            }
        }

        public void RunProcessMusic()
        {
            RunMusic(_deviceSettings.Value.MusicSettings.Process, true);
        }
        public void RunStartMusic()
        {
            RunMusic(_deviceSettings.Value.MusicSettings.Start);
        }
        public void RunStopMusic()
        {
            RunMusic(_deviceSettings.Value.MusicSettings.Stop);
        }
    }
}
