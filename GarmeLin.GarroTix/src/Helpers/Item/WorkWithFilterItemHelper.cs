/*
 * Maps filter items to theme class names, reading each one from the WorkWith group of the owning
 * GarroTixInstance's theme settings. It mirrors the general tabular helper member for member, and
 * callers share its one object through getInstance. Two members decide based on the item: the
 * description class gains a _Block suffix under the same top-layout and compatibility test, and
 * the attribute class is chosen by the item's database type. The three required-field members
 * throw.
 */
using System;
using System.Collections.Generic;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using Artech.Genexus.Common;

namespace GarmeLin.GarroTix.Helpers.Item
{
    /// <summary>
    /// Implements ITabularSectionThemeHelper, so code that styles tabular sections can use it in
    /// place of the general helper; only the settings group and the date handling differ.
    /// </summary>
    public class WorkWithFilterItemHelper: ITabularSectionThemeHelper
    {
        /// <summary>
        /// Shared helper, null until the first getInstance call and reused on every call after
        /// that.
        /// </summary>
        private static WorkWithFilterItemHelper _itemHelper = null;

        /// <summary>
        /// Private so that every caller gets the object returned by getInstance.
        /// </summary>
        private WorkWithFilterItemHelper()
        {

        }

        public static WorkWithFilterItemHelper getInstance()
        {
            if (_itemHelper == null)
            {
                _itemHelper = new WorkWithFilterItemHelper();
            }

            return _itemHelper;
        }

        /// <summary>
        /// Uses the same WebFormDefaults test as the general helper: only the exact text Previous
        /// versions compatible enables the suffix. The parameters dictionary is unused.
        /// </summary>
        public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            bool newWebPanel = ((item as IK2BInstanceElement).Instance as GarroTixInstance).WebFormDefaults == "Previous versions compatible";

            // With FilterAttributeDescription set to Filt, an item that implements
            // IElementRelativePositionItem and has a Top layout in a compatible instance gets
            // Filt_Block. Any other case, including an item without relative positioning, gets
            // Filt.
            if (item is IElementRelativePositionItem && (item as IElementRelativePositionItem).DescriptionLayout() == Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue.Top && newWebPanel)
            {
                // This file reads the instance through Instance with a cast, whereas the other
                // members use GetInstance; both must resolve to the same GarroTixInstance
                // for results to match.
                return ((item as IK2BInstanceElement).Instance as GarroTixInstance).Settings.Theme.WorkWith.FilterAttributeDescription + "_Block";
            }

            return ((item as IK2BInstanceElement).Instance as GarroTixInstance).Settings.Theme.WorkWith.FilterAttributeDescription;
        }

        /// <summary>
        /// Chooses by the item's database type: DATE gives DateAttributeInFilter, DATETIME gives
        /// DateTimeAttributeInFilter, and every other type falls through to AttributeInFilter.
        /// GetTypeInfo is called again for each comparison, so a DATETIME item is looked up twice
        /// before it matches; parameters are not read.
        /// </summary>
        public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            if (item.GetTypeInfo().Type == eDBType.DATE)
            {
                return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.DateAttributeInFilter;
            }
            else if (item.GetTypeInfo().Type == eDBType.DATETIME)
            {
                return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.DateTimeAttributeInFilter;
            }
            else
            {
                return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributeInFilter;
            }
        }

        /// <summary>
        /// Every member from here on returns one WorkWith setting without branching; the container
        /// class comes from TableFilterNoSkipItems rather than a general table entry.
        /// </summary>
        public string StandardTableContainerThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.TableFilterNoSkipItems;
        }

        public string StandardLeftTextThemeClass(IBaseItem item)
        {
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.WorkWith.FilterAttributeLeftText;
        }

        public string StandardRightTextThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.FilterAttributeRightText;
        }

        /// <summary>
        /// Group and separator classes come straight from the element's instance, with no cast from
        /// an item interface.
        /// </summary>
        public string GroupThemeClass(IK2BInstanceElement intanceElement)
        {
            return intanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.FilterGroup;
        }

        public string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorFilterSection;
        }

        public string StandardLineSeparatorTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorFilterTitle;
        }

        public string StandardSectionTabularSectionComponent(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.SectionFilterTabularSectionComponent;
        }

        /// <summary>
        /// The collapsible title, content and section each have their own open and close settings,
        /// so each state can be styled independently.
        /// </summary>
        public string StandardLineSeparatorColapseOpenTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseOpenFilterTitle;
        }

        public string StandardLineSeparatorColapseCloseTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseCloseFilterTitle;
        }

        public string StandardLineSeparatorColapseContentOpenThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseContentOpenFilter;
        }

        public string StandardLineSeparatorColapseContentCloseThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseContentCloseFilter;
        }

        public string StandardLineSeparatorColapseOpenSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseOpenFilterSection;
        }

        public string StandardLineSeparatorColapseCloseSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseCloseFilterSection;
        }

        #region ITabularSectionThemeHelper Members - Not Need It

        /// <summary>
        /// Each of these throws a PatternApplicationException with the invalid-invocation message,
        /// so required-field classes cannot be obtained from the filter helper.
        /// </summary>
        public string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            throw new Artech.Packages.Patterns.PatternApplicationException(Messages.InvalidInvocationExceptionMessage); // No capaz de invocarse 
        }

        public string RequiredThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            throw new Artech.Packages.Patterns.PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        public string RequiredSymbolThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            throw new Artech.Packages.Patterns.PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        #endregion


    }
}
