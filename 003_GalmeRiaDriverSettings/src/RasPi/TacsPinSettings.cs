/*
 * Defines two pin sections. Tacs uses pin 17 and a per-Shape on/off map that enables Sinus and
 * Triangle but not Square. Tdcs/Tacs uses pin 24, with the Tdcs flag on and the Tacs flag off by
 * default.
 */
using GalmeRia.Driver.Settings.Spi;
using System.Collections.Generic;

namespace GalmeRia.Driver.Settings.RasPi
{
    public class TacsSettings
    {
        public int GpIOpin { get; set; } = 17;
        public Dictionary<Shape, bool> ShapeSettings { get; set; } = new Dictionary<Shape, bool>
        {
            {Shape.Sinus, true},
            {Shape.Triangle, true},
            {Shape.Square,  false},
        };
    }
    public class TdcsTacsPinSettings
    {
        public bool TacsModule { get; set; }
        public int GpIOpin { get; set; } = 24;
        public bool TdcsModule { get; set; } = true;

    }
}
