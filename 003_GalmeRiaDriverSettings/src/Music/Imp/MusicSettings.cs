/*
 * Implements the three music strings with no defaults, so each is null until set.
 */
namespace GalmeRia.Driver.Settings.Music.Imp
{
    public class MusicSettings : IMusicSettings
    {
        public string Start { get; set; }
        public string Process { get; set; }
        public string Stop { get; set; }
    }
}
