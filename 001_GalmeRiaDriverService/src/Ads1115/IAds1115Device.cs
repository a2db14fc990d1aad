/*
 * Contract for a periodic analog reader that exposes snapshots of its latest result.
 */
namespace GalmeRia.Driver.Service.Ads1115
{
    public interface IAds1115Device
    {
        Ads1115DeviceResult Result { get; }

        bool IsValidRead();

        void Start();

        void Stop();
    }
}
