// Stand-in for Unosquare.RaspberryIO's Pi and Unosquare.WiringPi's bootstrap (no registry serves them):
// the board's bootstrap, which does nothing here.
namespace Unosquare.RaspberryIO
{
    public static class Pi
    {
        public static void Init<TBootstrap>() where TBootstrap : new()
        {
        }
    }
}

namespace Unosquare.WiringPi
{
    public class BootstrapWiringPi
    {
    }
}
