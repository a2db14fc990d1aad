/*
 * Lists four transmission modes, valued by their order from 0 (Direct) to 3 (HighExponantial).
 */
namespace GalmeRia.Driver.Settings
{
    public enum TransmissionType
    {
        Direct,
        Linear,
        LowExponantial,
        HighExponantial
    }
}
