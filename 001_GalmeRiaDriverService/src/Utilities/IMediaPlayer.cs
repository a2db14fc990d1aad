/*
 * Plays sound files, with dedicated calls for the start, stop and process sounds.
 */
namespace GalmeRia.Driver.Service.Utilities
{
    public interface IMediaPlayer
    {
        void RunMusic(string fileName, bool restart = false);

        void RunStartMusic();

        void RunStopMusic();

        void RunProcessMusic();
    }
}
