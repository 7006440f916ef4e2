/*
 * Defines an integer report setting under the LanviRa category, defaulting to 8 and shown only
 * when the shared layout-procedure visibility rule allows.
 */
using Artech.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    /// <summary>
    /// Report column gap, 8 by default, shown only for layout procedures.
    /// </summary>
    public class SpaceBetweenColumnsProperty : Property<int>
    {
        public const string Name = "K2BT_ReportSpaceBetweenColumns";

        public SpaceBetweenColumnsProperty() : base(Name, DisplayName: "Report space between columns")
        {
            Category = Categories.LanviRa;
            DefaultValue = 8;
            // FilterColumnsByRowProperty uses the same rule, so both report settings appear and
            // hide together.
            VisibleResolver = IsLayoutProcedureProperty.VisibleWhenIsLayoutProcedure;
        }

        public static readonly SpaceBetweenColumnsProperty Instance = new SpaceBetweenColumnsProperty();
    }
}
