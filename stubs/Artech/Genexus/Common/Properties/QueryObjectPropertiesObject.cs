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
            Pivot = 2,
            Table = 3,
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

        public enum ChartType_Enum
        {
            Column = 0,
            Column_3D = 1,
            StackedColumn = 2,
            StackedColumn_3D = 3,
            Bar = 4,
            StackedBar = 5,
            Area = 6,
            StackedArea = 7,
            Line = 8,
            Timeline = 9,
            Pie = 10,
            Pie_3D = 11,
            Doughnut = 12,
            Funnel = 13,
            ColumnAndLine = 14,
            Column_3DAndLine = 15,
        }

        public enum PlotSeries_Enum
        {
            Rows = 0,
        }

        public enum XAxisLabels_Enum
        {
        }

        public enum ShowDataLabelsIn_Enum
        {
            Columns = 0,
            Rows = 1,
        }

        public enum TotalForRows_Enum
        {
            Values = 0,
        }

        public enum TotalForColumns_Enum
        {
            Values = 0,
        }

        public enum Region_Enum
        {
            World = 0,
            Continent = 1,
            Country = 2,
        }

        public enum Continent_Enum
        {
            NorthAmerica = 0,
        }

        public enum Country_Enum
        {
            CountryUnitedStatesofAmerica = 0,
        }

        /// <summary>The code of each country (a constant named as the Country_Enum member, valued "id_" and the code).</summary>
        public static class Country_Values
        {
            public const string CountryUnitedStatesofAmerica = "id_US";
        }
    }
}
