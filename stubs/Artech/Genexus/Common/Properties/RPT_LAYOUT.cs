// Stand-in for the host IDE SDK: property values of report layouts (paper size and orientation).
using System;

namespace Artech.Genexus.Common.Properties
{
    public static class RPT_LAYOUT
    {
        public enum PaperSize_Enum
        {
            Letter = 1,
            Legal = 5,
            A4 = 9,
        }

        public enum PaperOrientation_Enum
        {
            Portrait = 1,
            Landscape = 2,
        }
    }
}
