/*
 * Renders a set of columns as one table row, either as HTML or as an abstract layout whose table
 * kind is chosen by the content distribution read from the pattern element. Each output wraps the
 * columns' own rendering in begin and end table and row markup. Subclasses supply the columns,
 * control name, theme class and responsive sizes. A table with no control name gets a generated
 * name from a static counter shared by all instances, which ResetTableIndex sets back to zero.
 * Item and line separator queries are flattened across every column.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Item;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.SELDAZO.Common.ElementInterfaces.IItem;
using ColumnsContentDistributionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.ColumnsContentDistributionProperty;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public abstract class CommonColumns : IItemContainer, ILayoutGenerator, ITabularSectionComponent, IK2BInstanceElementContainer
    {
        /// <summary>
        /// Shared by all subclasses and instances; it grows once per unnamed table rendered, so
        /// generated names depend on the order of rendering calls.
        /// </summary>
        private static int _tableIndex;

        #region Abstract Methods

        public abstract string GetControlName();
        public abstract string GetThemeClass();
        public abstract LanviRaResponsiveSizes GetLanviRaResponsiveSizes();

        public abstract IBaseCollection<CommonColumn> GetColumns();
        public abstract IBaseCollection<IK2BInstanceElement> IItems { get; }

        public ColumnsContentDistribution ContentDistribution { get; private set; }

        #endregion

        public string GetResponsiveSizesDescription()
        {
            return "Columns";
        }

        protected void LoadPropertiesFromPatternElement(PatternInstanceElement element)
        {
            // Must run before ToAbstractLayout; until then ContentDistribution holds the enum's
            // default value.
            ContentDistribution = ColumnsContentDistributionProperty.Instance.GetValue(element.Attributes);
        }

        public string ToHtml(ItemInForm itemInForm)
        {
            StringBuilder sb = new StringBuilder();
            //we do not need to manage each column differently since it is a simple table
            sb.Append(WebForm.BeginTable(GetGeneratedControlName(), GetThemeClass()));
            sb.Append(WebFormHelper.BeginRow());
            sb.Append(HtmlContent(itemInForm));
            sb.Append(WebFormHelper.EndRow());
            sb.Append(WebForm.EndTable());

            return sb.ToString();
        }

        public string ToAbstractLayout(ItemInForm itemInForm)
        {
            // Only Percentages and Flow are handled; any other value throws with the value in the
            // message.
            switch (ContentDistribution)
            {
                case ColumnsContentDistribution.Percentages:
                    return GetWebFormForColumnsPercentagesDistribution(itemInForm);
                case ColumnsContentDistribution.Flow:
                    return GetWebFormForFlowDistribution(itemInForm);
                default:
                    throw new PatternApplicationException(string.Format("Cannot get web form for content distribution {0}", ContentDistribution));
            }
        }

        private string GetWebFormForFlowDistribution(ItemInForm itemInForm)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(
                WebLayoutHelper.BeginFlexTable(GetGeneratedControlName(), GetThemeClass(), FlexClassThemeStyle.AlignItems_Enum.Center));
            sb.Append(WebLayoutHelper.BeginTableRow());

            foreach (CommonColumn commonColumn in GetColumns())
            {
                sb.Append(commonColumn.ToAbstractLayout(itemInForm));
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            return sb.ToString();

        }

        private string GetWebFormForColumnsPercentagesDistribution(ItemInForm itemInForm)
        {
            //we do not need to manage each column differently since it is a simple table
            LanviRaResponsiveSizes responsiveSizes = GetLanviRaResponsiveSizes();
            StringBuilder sb = new StringBuilder();
            // The subclass's responsive sizes are passed to the table, while each column renders
            // its own cell content.
            sb.Append(WebLayoutHelper.BeginResponsiveTable(responsiveSizes, GetGeneratedControlName(),
                GetThemeClass()));
            sb.Append(WebLayoutHelper.BeginTableRow());


            foreach (CommonColumn commonColumn in GetColumns())
            {
                sb.Append(commonColumn.ToAbstractLayout(itemInForm));
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            return sb.ToString();
        }

        private string GetGeneratedControlName()
        {
            // A null or empty name falls back to the counter; otherwise GetControlName is called
            // again for the result.
            if (string.IsNullOrEmpty(GetControlName()))
                return GetArtificialControlName();
            return GetControlName();
        }

        private static string GetArtificialControlName()
        {
            // Post-increment: after a reset, the first unnamed table is TableColumns0 and the next
            // is TableColumns1.
            int count = _tableIndex++;
            return "TableColumns" + count;
        }

        private string HtmlContent(ItemInForm itemInForm)
        {
            StringBuilder sb = new StringBuilder();

            foreach (CommonColumn commonColumn in GetColumns())
            {
                sb.Append(commonColumn.ToHtml(itemInForm));
            }
            return sb.ToString();
        }

        public IList<IElementRelativePositionItem> GetIItems()
        {
            // Items from each column are concatenated in column order into one new list.
            return GetColumns().SelectMany(c => c.GetIItems()).ToList();
        }

        public IEnumerable<CommonLineSeparator> GetLineSeparators()
        {
            // Deferred query; the columns are read when the result is enumerated, not when this
            // returns.
            return GetColumns().SelectMany(c => c.GetLineSeparators());
        }

        public static void ResetTableIndex()
        {
            // Restarts generated names at TableColumns0 so repeated generations produce the same
            // names.
            _tableIndex = 0;
        }
    }
}
