/*
 * Lists the lifecycle stages in order, valued 0 (Init) to 5 (Disposed).
 */
namespace GalmeRia.Driver.Settings
{
    public enum TransmissionStep
    {
        Init,
        Starting,
        Running,
        Stopping,
        Disposing,
        Disposed
    }
}
