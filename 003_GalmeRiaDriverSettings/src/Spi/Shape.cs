/*
 * Lists the waveform shapes with fixed numeric values. The Description and EnumMember text of each
 * member equals its name, so serializers that honor EnumMember write the name, not the number.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace GalmeRia.Driver.Settings.Spi
{
    public enum Shape
    {
        [Description("Sinus")]
        [EnumMember(Value = "Sinus")]
        Sinus = 0x2000,

        [Description("Triangle")]
        [EnumMember(Value = "Triangle")]
        Triangle = 0x2002,

        [Description("Square")]
        [EnumMember(Value = "Square")]
        Square = 0x2068
    }
}
