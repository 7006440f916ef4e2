
namespace LanviRa.Utils.PropertiesDefinition
{
    /// <summary>
    /// Filter columns per row, shown under LanviRa only for layout procedures.
    /// </summary>
    public class FilterColumnsByRowProperty : FilterColumnsByRowPropertyBase
    {

        public FilterColumnsByRowProperty()
        {
            Category = Categories.LanviRa;
            VisibleResolver = IsLayoutProcedureProperty.VisibleWhenIsLayoutProcedure;
        }

        public static readonly FilterColumnsByRowProperty Instance = new FilterColumnsByRowProperty() ;
    }
}
