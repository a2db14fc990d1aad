/*
 * Declares three strings named for the start, process and stop stages.
 */
namespace GalmeRia.Driver.Settings.Music
{
    public interface IMusicSettings
    {
        string Start { get; set; }
        string Process { get; set; }
        string Stop { get; set; }
    }
}
