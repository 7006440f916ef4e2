/*
 * Works out, for a filter item, which control shows its selected-condition caption, the caption
 * expression built on that control, and the names of its pills user control and pill variables.
 * CaptionControlName picks the control through a fixed order of checks. CaptionExpression passes
 * that choice to FilterHelper along with the control type, the description value, the advanced
 * flag and the visibility. Every pill-related name is built from GetName(), so renaming the item
 * renames all of them together, and each Id property returns the same string as its variable name.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public abstract partial class CommonFilterAttribute : BaseVariableElement,  IComparable<CommonFilterAttribute>, IElementRelativePositionItem, IBaseItem, IDataItemWithControlInfo, IFilterAttribute, IVariableInWebForm, IDataItemWithPills
    {
        /// <summary>
        /// Name of the control that shows the selected condition of the filter:
        /// none for filters in the filter bar and for advanced filters,
        /// the description text block when a separate description is needed,
        /// the range variable for date and numeric ranges without manual option,
        /// and the field name otherwise.
        /// </summary>
        public string CaptionControlName
        {
            get
            {
                // Filter-bar and advanced filters return null before any other check, so a range
                // filter shown in the filter bar still gets no caption control.
                if (DisplayIn == FilterDisplayIn_Enum.FilterBar || IsAdvancedFilter)
                {
                    return null;
                }
                // This check comes before the range cases, so a date or numeric range that needs a
                // separate description gets the description text block rather than its range
                // variable.
                if (TabularWebFormHelper.SimpleItemNeedsSeparateDescription(this, CellElements))
                {
                    return TabularWebFormHelper.GetDescriptionTextBlockControlId(GetName());
                }
                if (GetFilterType() == FilterType.DateRange && !GetIncludeManualOption())
                {
                    // The leading ampersand makes this a variable reference, so the caption points
                    // at the range variable rather than at the field.
                    return $"&{GetDateRangeVariableName()}";
                }
                if (GetFilterType() == FilterType.NumericRange && !GetNumericRangeIncludeManualOption())
                {
                    return $"&{GetNumericRangeVariableName()}";
                }
                // This is the fallback for every remaining case, including ranges that offer a
                // manual option.
                return GetFieldName();
            }
        }

        /// <summary>
        /// Text displayed for the selected value of the filter.
        /// </summary>
        public string CaptionExpression
        {
            get
            {
                // For filter-bar and advanced filters the control name passed here is null.
                return FilterHelper.CaptionExpression(
                     this.GetControlType(),
                     FilterHelper.GetDescriptionValue(this),
                     CaptionControlName,
                     IsAdvancedFilter,
                     GetVisible()
                    );
            }
        }
        /// <summary>
        /// This is an explicit implementation, so it is reachable only through an
        /// IVariableInWebForm reference, and it returns whatever GetControlInfo returns.
        /// </summary>
        IControlInfoProperties IVariableInWebForm.GetControlInfoProperties()
        {
            return GetControlInfo();
        }
        string IVariableInWebForm.CollectionUserControlName => K2BItemName;
        string IVariableInWebForm.Class => GetEffectiveThemeClass();
        /// <summary>
        /// For an item named Country this gives Country_var_Pills. The load subroutine below gives
        /// 'Country_LoadPills' wrapped as "'&amp;Country_LoadPills'", including the single quotes.
        /// </summary>
        public string UserControlControlName => $"{GetName()}_var_Pills";
        public string LoadCollectionSubroutineName => $"'&{GetName()}_LoadPills'";
        /// <summary>
        /// This is constant: the pills of a filter are never treated as being inside a standard
        /// grid.
        /// </summary>
        public bool IsInStandardGridContext => false;
        public string PillsColumnVariableName => $"PillColumn_var_{GetName()}";
        public string PillVariableName => $"Pill_var_{GetName()}";
        public string PillCollectionVariableName => $"PillCollection_var_{GetName()}";
        /// <summary>
        /// The three Id properties deliberately return the variable names unchanged, so an Id and
        /// its variable name always match.
        /// </summary>
        public string PillVariableId => PillVariableName;
        public string PillCollectionVariableId => PillCollectionVariableName;
        public string PillColumnVariableId => PillsColumnVariableName;
        public string DataItemControlName => $"&{GetName()}";
    }
}
