// Stand-in for the host IDE SDK: property values of query objects and query viewers (output type, map, card options).
using System;

namespace Artech.Genexus.Common.Properties
{
    public static class QueryObjectPropertiesObject
    {
        public enum OutputType_Enum
        {
            Chart = 0,
            Map = 1,
        }

        public enum MapType_Enum
        {
            WorldMap = 0,
        }

        public enum Orientation_Enum
        {
        }

        public enum ShowDataAs_Enum
        {
            Value = 0,
        }

        public enum TrendPeriod_Enum
        {
            Year = 0,
        }
    }
}
